using Intel.Alrovel.Windows.Core.Context.Client;

namespace Intel.Alrovel.Windows.Core.Configuration.Client
{
    /// <summary>
    /// Describes all the possible properties for the Client Core being provided by the HUB.
    /// </summary>
    public enum ClientCorePropertiesName
    {
        /// <summary>
        /// Determines if the client should try to connect to the peer-to-peer HUB.
        /// </summary>
        IsPeerToPeerAllowed,

        /// <summary>
        /// Allowed number of messages in the queue.
        /// </summary>
        MessageQueueRatio,

        /// <summary>
        /// Provides info if TLS 1.1 is enabled/disabled on Client
        /// </summary>
        IsTLS11Enabled,

        /// <summary>
        /// Provides info if TLS 1.2 is enabled/disabled on Client
        /// </summary>
        IsTLS12Enabled,

        /// <summary>
        /// Peer to peer listen port.
        /// </summary>
        PeerToPeerListenPort,

        /// <summary>
        /// Allow plugins to open download folder
        /// </summary>
        AllowPluginsToOpenDownloadFolder,

        /// <summary>
        /// Allow plugins to save files
        /// </summary>
        AllowPluginsToSaveFiles,

        /// <summary>
        /// Allow plugins to create files
        /// </summary>
        AllowPluginsToCreateFiles,

        /// <summary>
        /// Blocked file extensions
        /// </summary>
        BlockedFileExtensions,

        /// <summary>
        /// Max file size
        /// </summary>
        MaxFileSize
    }
}
