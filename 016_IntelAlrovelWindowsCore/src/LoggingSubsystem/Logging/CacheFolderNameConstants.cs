using System.IO;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    /// <summary>
    /// Cache folder name constants.
    /// </summary>
    public static class CacheFolderNameConstants
    {
        /// <summary>
        /// Hub folder name.
        /// </summary>
        public static readonly string HubFolderName = Path.Combine("AlrovelRangerLogCache", "Hub");

        /// <summary>
        /// Client folder name.
        /// </summary>
        public static readonly string ClientFolderName = Path.Combine("AlrovelRangerLogCache", "Client");
    }
}
