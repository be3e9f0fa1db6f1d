using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security.Cryptography;
using Intel.Alrovel.ClientLauncher.Core;
using Intel.Alrovel.Server.Manifest;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Manifest;
using Newtonsoft.Json;
using Xunit;

namespace Core.Tests
{
    /// <summary>The client's cache and context are the process's single instances: these run alone.</summary>
    [CollectionDefinition(nameof(ClientOtaUpdatesDisabledTests), DisableParallelization = true), Collection(nameof(ClientOtaUpdatesDisabledTests))]
    public class ClientOtaUpdatesDisabledTests
    {
        /// <summary>The server: the device's configuration, the only call made.</summary>
        private class Configuration : RealProxy
        {
            private readonly List<ManifestJson> _entries;
            public Configuration(List<ManifestJson> entries) : base(typeof(IRangerService)) { _entries = entries; }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                Assert.Equal(nameof(IRangerService.GetClientVersionManifest), call.MethodName);
                return new ReturnMessage(_entries, null, 0, call.LogicalCallContext, call);
            }
        }

        private static ManifestOsSet Files(string name) => new ManifestOsSet { Windows = new Collection<ManifestFile> { new ManifestFile { TargetPath = name, FileBytes = new byte[] { 1 } } } };

        private static string Write(string file, byte[] package)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, package);
            return BitConverter.ToString(SHA256.Create().ComputeHash(package)).ToLower();
        }

        [Fact]
        public void WithUpdatesOffOnlyTheCachedPackagesOfTheDevicesConfigurationAreInstalled()
        {
            var moduleId = Guid.NewGuid();
            var serializer = new BsonManifestSerializer();
            byte[] Core(string name, int version) => serializer.SerializeAlrovelCoreManifest(new AlrovelCoreManifest
                { Id = Guid.NewGuid(), Name = new MultiLanguageString(name), Version = new Version(version, 0), EntryPoint = "Intel Alrovel Client.exe", ClientFiles = Files(name), HubFiles = Files(name) });
            byte[] Module(string name, int version) => serializer.SerializeModuleManifest(new ModuleManifest
                { ModuleId = moduleId, Name = new MultiLanguageString(name), ModuleType = ModuleType.Feature, ModuleVersion = new Version(version, 0), EntryPoint = name, Files = Files(name) });

            // The client's cache under the test's own folder (Mono's LocalApplicationData is XDG_DATA_HOME).
            var folder = Path.Combine(Path.GetTempPath(), "alrovel-ota-" + Guid.NewGuid());
            var dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            var cache = (CacheManager)Activator.CreateInstance(typeof(CacheManager), true);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            var instance = typeof(CacheManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
            instance.SetValue(null, cache);
            var current = cache.CoreBsonFolder + @"\current";
            var modules = Path.Combine(cache.ModulesCacheFolder, moduleId.ToString());
            var coreHash = Write(Path.Combine(cache.CoreBsonFolder, "configured.bson"), Core("configured", 4));
            Write(Path.Combine(cache.CoreBsonFolder, "newer.bson"), Core("newer", 5));
            var moduleHash = Write(Path.Combine(modules, "configured.bson"), Module("configured", 1));
            Write(Path.Combine(modules, "newer.bson"), Module("newer", 2));
            var context = ClientCoreRuntimeContext.Instance;
            context.LogManager ??= new HubTcpUserConnectionTests.ListLog();
            context.RangerService = (IRangerService)new Configuration(new List<ManifestJson>
            {
                new ManifestJson { IsCore = true, Hash = coreHash },
                new ManifestJson { Hash = moduleHash }
            }).GetTransparentProxy();
            try
            {
                var downloaded = false;
                var installation = new OtaUpdatesDisabledInstallation { VersionDownloaded = (sender, e) => downloaded = true };
                installation.InstallVersion();

                // The newer packages are not in the configuration: the configured ones are installed.
                Assert.True(downloaded);
                Assert.True(File.Exists(Path.Combine(current, "configured")));
                Assert.False(File.Exists(Path.Combine(current, "newer")));
                var entryPoints = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Path.Combine(current, "OtaDisabledModules.json")));
                Assert.Equal($"FeatureModules\\{moduleId}\\configured", entryPoints[moduleId.ToString()]);
            }
            finally
            {
                context.RangerService = null;
                instance.SetValue(null, null);
                Directory.Delete(folder, true);
            }
        }
    }
}
