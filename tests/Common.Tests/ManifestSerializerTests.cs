using System;
using System.IO;
using Intel.Alrovel.Server.Manifest;
using Newtonsoft.Json;
using Xunit;

namespace Common.Tests
{
    public class ManifestSerializerTests
    {
        [Fact]
        public void CoreManifestWithItsFilesSurvivesABsonRoundTrip()
        {
            var core = new AlrovelCoreManifest
            {
                Id = Guid.NewGuid(),
                Name = new MultiLanguageString("Core"),
                Version = new Version(5, 0, 1, 7),
                EntryPoint = "Core.exe",
                HubFiles = new ManifestOsSet(),
            };
            core.HubFiles.Windows.Add(new ManifestFile { SourcePath = "a.dll", TargetPath = "bin\\a.dll", FileBytes = new byte[] { 1, 2, 3 } });
            var serializer = new BsonManifestSerializer();

            var back = serializer.DeserializeAlrovelCoreManifest(new MemoryStream(serializer.SerializeAlrovelCoreManifest(core)));

            Assert.Equal(core.Id, back.Id);
            Assert.Equal("Core", back.Name.Get());
            Assert.Equal(new Version(5, 0, 1, 7), back.Version);
            Assert.Equal("Core.exe", back.EntryPoint);
            var file = Assert.Single(back.HubFiles.Windows);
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
