using Intel.Alrovel.Common.Manifest;
using System.IO;

namespace Intel.Alrovel.Windows.Core.Manifest.Serialize
{
    /// <summary>
    /// Interface for manifest serializer.
    /// </summary>
    public interface IManifestSerializer
    {
        /// <summary>
        /// Deserialize the Module Manifest from an stream.
        /// </summary>
        /// <param name="moduleManifestStream">Module Manifest as Stream input.</param>
        /// <returns>The Module Manifest.</returns>
        ModuleManifest DeserializeModuleManifest(Stream moduleManifestStream);

        /// <summary>
        /// Serialize the Module Manifest into an binary format.
        /// </summary>
        /// <param name="moduleManifest">The Module Manifest.</param>
        /// <returns>Module Manifest store into an byte array format.</returns>
        byte[] SerializeModuleManifest(ModuleManifest moduleManifest);

        /// <summary>
        /// Deserialize the Core Manifest from an stream.
        /// </summary>
        /// <param name="coreManifestStream">Core Manifest as Stream input.</param>
        /// <returns>The Core Manifest.</returns>
        AlrovelCoreManifest DeserializeAlrovelCoreManifest(Stream coreManifestStream);

        /// <summary>
        /// Serialize the Core Manifest into an binary format.
        /// </summary>
        /// <param name="coreManifest">The Core Manifest.</param>
        /// <returns>Core Manifest store into an byte array format.</returns>
        byte[] SerializeAlrovelCoreManifest(AlrovelCoreManifest coreManifest);
    }
}
