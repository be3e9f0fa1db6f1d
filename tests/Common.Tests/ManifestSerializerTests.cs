using System;
using System.Collections.ObjectModel;
using System.IO;
using Intel.Alrovel.Server.Manifest;
using Newtonsoft.Json;
using Xunit;

namespace Common.Tests
{
    public class ManifestSerializerTests
    {
        [Fact]
        public void CoreManifestWithItsModulesSurvivesABsonRoundTrip()
        {
            var module = new ModuleManifest
            {
                ModuleId = Guid.NewGuid(),
                Name = new MultiLanguageString("Whiteboard"),
                ModuleVersion = new Version(2, 1, 0, 7),
                ModuleType = ModuleType.Background,
                EntryPoint = "Whiteboard.dll",
                Files = new ManifestOsSet(),
            };
            module.Files.Windows.Add(new ManifestFile { SourcePath = "a.dll", TargetPath = "bin\\a.dll", FileBytes = new byte[] { 1, 2, 3 } });
            var core = new AlrovelCoreManifest
            {
                Id = Guid.NewGuid(),
                Name = new MultiLanguageString("Core"),
                Version = new Version(5, 0),
                ModuleManifests = new Collection<ModuleManifest> { module },
            };
            var serializer = new BsonManifestSerializer();

            var back = serializer.DeserializeAlrovelCoreManifest(new MemoryStream(serializer.SerializeAlrovelCoreManifest(core)));

            Assert.Equal(core.Id, back.Id);
            Assert.Equal("Core", back.Name.Get());
            Assert.Equal(new Version(5, 0), back.Version);
            var backModule = Assert.Single(back.ModuleManifests);
            Assert.Equal(module.ModuleId, backModule.ModuleId);
            Assert.Equal(new Version(2, 1, 0, 7), backModule.ModuleVersion);
            Assert.Equal(ModuleType.Background, backModule.ModuleType);
            var file = Assert.Single(backModule.Files.Windows);
            Assert.Equal(new byte[] { 1, 2, 3 }, file.FileBytes);
            Assert.Equal("bin\\a.dll", file.TargetPath);
        }

        [Fact]
        public void CoreManifestWithoutItsRequiredVersionIsRejected()
        {
            var serializer = new BsonManifestSerializer();
            var bytes = serializer.SerializeModuleManifest(new ModuleManifest { ModuleId = Guid.NewGuid(), Name = new MultiLanguageString("x") });

            Assert.Throws<JsonSerializationException>(() => serializer.DeserializeAlrovelCoreManifest(new MemoryStream(bytes)));
        }
    }
}
