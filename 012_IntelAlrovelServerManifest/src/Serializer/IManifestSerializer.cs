/*
 * Contract for turning module and core manifests into bytes and back from a stream;
 * BsonManifestSerializer implements it with BSON.
 */
namespace Intel.Alrovel.Server.Manifest.Serializer
{
    using System.IO;

    public interface IManifestSerializer
    {
        ModuleManifest DeserializeModuleManifest(Stream moduleManifest);
        byte[] SerializeModuleManifest(ModuleManifest moduleManifest);

        AlrovelCoreManifest DeserializeAlrovelCoreManifest(Stream coreManifest);
        byte[] SerializeAlrovelCoreManifest(AlrovelCoreManifest coreManifest);
    }
}
