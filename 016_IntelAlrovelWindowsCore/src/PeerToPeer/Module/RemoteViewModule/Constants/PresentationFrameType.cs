namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule.Constants
{
    /// <summary>
    /// Type of frame of a presentation
    /// </summary>
    public enum PresentationFrameType
    {
        /// <summary>
        /// Full frame
        /// </summary>
        Full,

        /// <summary>
        /// Partial frame
        /// </summary>
        Partial,

        /// <summary>
        /// Thumnail frame
        /// </summary>
        Thumbnail
    }
}
