namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule.Constants
{
    /// <summary>
    /// The identifiers used by Remote View Feature when communication is done between Hub and Client.
    /// </summary>
    public enum RemoteViewMessageIdentifier
    {
        /// <summary>
        /// Ask for the info of all presentation
        /// </summary>
        RemoteViewGetAllPresentationsRequest = 1,

        /// <summary>
        /// Send all presentation info
        /// </summary>
        RemoteViewGetAllPresentationsResponse,

        /// <summary>
        /// Send info when a presentation has been started
        /// </summary>
        RemoteViewPresentationStarted,

        /// <summary>
        /// Send info when a presentation has been updated
        /// </summary>
        RemoteViewPresentationUpdated,

        /// <summary>
        /// Send info when a presentation has been stopped
        /// </summary>
        RemoteViewPresentationStopped,

        /// <summary>
        /// Ask for a the frame of presentation
        /// </summary>
        RemoteViewGetFrameRequest,

        /// <summary>
        /// Send the frame of presentation
        /// </summary>
        RemoteViewGetFrameResponse,

        /// <summary>
        /// Send annotation
        /// </summary>
        RemoteViewSendAnnotation
    }
}
