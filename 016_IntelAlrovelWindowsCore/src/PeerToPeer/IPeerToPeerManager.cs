using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Windows.Core.Display.Client;

namespace Intel.Alrovel.Windows.Core.PeerToPeer
{
    /// <summary>
    /// Interface for PeerToPeerManager.
    /// </summary>
    public interface IPeerToPeerManager
    {
        /// <summary>
        /// True to state the device is vPro capable. False otherwise.
        /// </summary>
        bool IsVproCapable { get; }

        /// <summary>
        /// True to state peer to peer is slow initialized. False otherwise.
        /// </summary>
        bool IsPeerToPeerSlowInitialized { get; }

        /// <summary>
        /// True to state peer to peer start UI is being shown. False otherwise.
        /// </summary>
        bool IsPeerToPeerStartUiBeingShown { get; }

        /// <summary>
        /// True to state peer to peer is started. False otherwise.
        /// </summary>
        bool IsPeerToPeerStarted { get; }

        /// <summary>
        /// Display manager.
        /// </summary>
        IClientCoreDisplayManager DisplayManager { get; }

        /// <summary>
        /// Meeting Id
        /// </summary>
        string MeetingId { get; }

        /// <summary>
        /// Slow part of initialize.
        /// </summary>
        void SlowInitialize(Common.Logging.ILoggingManager logManager,
            Intel.Alrovel.Windows.Core.Connection.Ranger.IRangerService rangerService,
            Common.Command.Serialize.ICommandSerializer commandSerializer,
            IClientCoreDisplayManager displayManager,
            Common.Telemetry.ITelemetryManager telemetryManager,
            Utilities.Helper.IDispatcherHelper dispatcherHelper,
            Utilities.Helper.ITimerHelperFactory timerHelperFactory);

        /// <summary>
        /// Show Peer UP User Interface.
        /// </summary>
        void ShowPeerToPeerStartUi();

        /// <summary>
        /// Hide Peer UP User Interface.
        /// </summary>
        void HidePeerToPeerStartUi();

        /// <summary>
        /// Start peer to peer.
        /// </summary>
        void StartPeerToPeer(string meetingId);

        /// <summary>
        /// Stop peer to peer.
        /// </summary>
        void StopPeerToPeer();

        /// <summary>
        /// Runs when the connection is lost. Its signature lets it subscribe directly to a
        /// connection-lost event that carries UserInfo.
        /// </summary>
        void OnConnectionLost(object sender, UserInfo userInfo);
    }
}
