using Intel.Alrovel.Server.Manifest;

namespace Intel.Alrovel.Windows.Core
{
    /// <summary>
    /// Core module/appdomain interface.
    /// </summary>
    public interface IAlrovelCore
    {
        /// <summary>
        /// Core manifest
        /// </summary>
        AlrovelCoreManifest CoreManifest { get; }
    }
}
