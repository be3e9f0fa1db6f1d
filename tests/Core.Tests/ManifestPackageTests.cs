using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Threading;
using Intel.Alrovel.ClientLauncher.Core;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Server.Manifest;
using Intel.Alrovel.Windows.Core;
using Intel.Alrovel.Windows.Core.Manifest;
using Xunit;

namespace Core.Tests
{
    /// <summary>A module of this assembly as the packaging loads it: its manifest names files beside the assembly.</summary>
    internal class PackagedModule : ModuleBase
    {
        public override Dispatcher CurrentUiDispatcher { get; set; }

        public override ModuleManifest ModuleManifest { get; } = new ModuleManifest
        {
            ModuleId = new Guid("0F7D3C52-8E61-4B3A-A1D4-25C9E6B7F801"),
            Name = new MultiLanguageString("Packaged"),
            ModuleType = Intel.Alrovel.Server.Manifest.ModuleType.Feature,
            EntryPoint = "Packaged.dll",
            Files = new ManifestOsSet { Windows = new Collection<ManifestFile> { new ManifestFile { SourcePath = "Core.Tests.SampleModule.dll", TargetPath = "bin\\SampleModule.dll" } } }
        };

        public override ModuleInfo ModuleInfo { get; } = new ModuleInfo { Name = "Packaged" };

        public override bool OkToSleepDisplay() => true;

        public override void Load() { }

        public override void Unload() { }
    }

    /// <summary>The core of this assembly as the packaging loads it: hub and client files, and one module.</summary>
    internal class PackagedCore : IAlrovelCore
    {
        public AlrovelCoreManifest CoreManifest { get; } = new AlrovelCoreManifest
        {
            Id = Guid.NewGuid(),
            Name = new MultiLanguageString("Core"),
            Version = new Version(4, 1),
            EntryPoint = "Intel Alrovel Hub.exe",
            HubFiles = new ManifestOsSet { Windows = new Collection<ManifestFile> { new ManifestFile { SourcePath = "Intel.Alrovel.Common.dll", TargetPath = "Intel.Alrovel.Common.dll" } } },
            ClientFiles = new ManifestOsSet { Windows = new Collection<ManifestFile> { new ManifestFile { SourcePath = "Newtonsoft.Json.dll", TargetPath = "lib\\Newtonsoft.Json.dll" } } },
            ModuleManifests = new Collection<ModuleManifest> { new PackagedModule().ModuleManifest }
        };
    }

    public class ManifestPackageTests : IDisposable
    {
        private readonly string _binaries = Path.GetDirectoryName(typeof(PackagedCore).Assembly.Location);
        private readonly string _output = Path.Combine(Path.GetTempPath(), "alrovel-package-" + Guid.NewGuid());
        private readonly ManifestManager _manager = new ManifestManager(new BsonManifestSerializer());

        public void Dispose()
        {
            if (Directory.Exists(_output)) Directory.Delete(_output, true);
        }

        private byte[] Beside(string name) => File.ReadAllBytes(Path.Combine(_binaries, name));

        [Fact]
        public void CoreAndModuleFilesArePackagedAndUnpackedAgain()
        {
            var assembly = typeof(PackagedCore).Assembly.Location;
            var core = _manager.GenerateCoreManifestFromBinaries(assembly);
            var module = _manager.GenerateModuleManifestFromBinaries(assembly);

            _manager.GenerateBinariesFromCoreManifest(new MemoryStream(core), _output);
            Assert.Equal(Beside("Intel.Alrovel.Common.dll"), File.ReadAllBytes(Path.Combine(_output, "Intel.Alrovel.Common.dll")));
            Assert.Equal(Beside("Newtonsoft.Json.dll"), File.ReadAllBytes(Path.Combine(_output, "lib", "Newtonsoft.Json.dll")));
            Assert.Equal(Beside("Core.Tests.SampleModule.dll"), File.ReadAllBytes(Path.Combine(_output, "FeatureModules", "Packaged", "bin", "SampleModule.dll")));
            Assert.Equal(Path.GetFileName(assembly), new BsonManifestSerializer().DeserializeAlrovelCoreManifest(new MemoryStream(core)).EntryPoint);

            var moduleFolder = Path.Combine(_output, "cache", "Packaged");
            _manager.GenerateBinariesFromModuleManifest(new MemoryStream(module), moduleFolder);
            Assert.Equal(Beside("Core.Tests.SampleModule.dll"), File.ReadAllBytes(Path.Combine(moduleFolder, "bin", "SampleModule.dll")));
        }

        [Fact]
        public async Task TheClientLauncherTakesACachedPackageOnlyWhenItsHashIsTheConfigurations()
        {
            var assembly = typeof(PackagedCore).Assembly.Location;
            var core = _manager.GenerateCoreManifestFromBinaries(assembly);
            var module = _manager.GenerateModuleManifestFromBinaries(assembly);
            var tampered = (byte[])module.Clone();
            tampered[tampered.Length / 2] ^= 1;
            // The client's cache under the test's own folder (Mono's LocalApplicationData is XDG_DATA_HOME).
            var dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _output);
            var cache = (CacheManager)Activator.CreateInstance(typeof(CacheManager), true);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            var folder = Path.Combine(cache.ModulesCacheFolder, Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "core.bson"), core);
            File.WriteAllBytes(Path.Combine(folder, "module.bson"), tampered);

            // The configuration gives each package's SHA-256 as the server does (BitConverter form); case is ignored.
            Assert.Equal(string.Empty, await cache.SearchModuleCached(BitConverter.ToString(SHA256.Create().ComputeHash(module))));
            var cached = await cache.SearchModuleCached(BitConverter.ToString(SHA256.Create().ComputeHash(core)).ToLower());
            Assert.Equal(core, File.ReadAllBytes(cached));
        }

        [Fact]
        public void APackageThatWritesOutsideItsFolderIsRefusedAndWhatItWroteIsRolledBack()
        {
            var manifest = new PackagedCore().CoreManifest;
            manifest.HubFiles.Windows[0].FileBytes = new byte[] { 1 };
            manifest.ClientFiles.Windows[0].FileBytes = new byte[] { 2 };
            manifest.ModuleManifests[0].Files.Windows[0].FileBytes = new byte[] { 3 };
            manifest.ModuleManifests[0].Files.Windows[0].TargetPath = "..\\..\\..\\escaped.dll";
            var package = new BsonManifestSerializer().SerializeAlrovelCoreManifest(manifest);

            var refused = Assert.Throws<InvalidOperationException>(() => _manager.GenerateBinariesFromCoreManifest(new MemoryStream(package), _output));
            Assert.Contains("is not a sub directory", refused.Message);
            Assert.False(Directory.Exists(_output));

            // A module package without an entry point is not unpacked at all.
            manifest.ModuleManifests[0].EntryPoint = null;
            var module = new BsonManifestSerializer().SerializeModuleManifest(manifest.ModuleManifests[0]);
            Assert.Throws<InvalidOperationException>(() => _manager.GenerateBinariesFromModuleManifest(new MemoryStream(module), _output));
            Assert.False(Directory.Exists(_output));

            // A module package that fails after writing into a subfolder leaves no folder behind either.
            manifest.ModuleManifests[0].EntryPoint = "Packaged.dll";
            manifest.ModuleManifests[0].Files.Windows.Insert(0, new ManifestFile { FileBytes = new byte[] { 4 }, TargetPath = "bin\\first.dll" });
            module = new BsonManifestSerializer().SerializeModuleManifest(manifest.ModuleManifests[0]);
            Assert.Throws<InvalidOperationException>(() => _manager.GenerateBinariesFromModuleManifest(new MemoryStream(module), _output));
            Assert.False(Directory.Exists(_output));
        }
    }
}
