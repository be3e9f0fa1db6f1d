namespace Intel.Alrovel.Windows.Core.PeerToPeer.Connection
{
// ReSharper disable InconsistentNaming
    /// <summary>
    /// Represents the state of the Peer to Peer connection manager
    /// </summary>
    public enum PeerToPeerConnectionModuleState
    {
        /// <summary>
        /// Init is the zero value, so a new instance starts in Init before moving to Start or Stop.
        /// </summary>
        Init = 0, Stop = 1, Start = 2,
    }
// ReSharper restore InconsistentNaming
}
