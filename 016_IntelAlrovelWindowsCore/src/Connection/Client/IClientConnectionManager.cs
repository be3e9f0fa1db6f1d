using System;
using System.Collections.ObjectModel;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Connection.Client.LidDetection;
using Intel.Alrovel.UiControls.Client.Display;

namespace Intel.Alrovel.Windows.Core.Connection.Client
{
    /// <summary>
    /// Disconnected is pinned to 0, so a default-initialized value reads as Disconnected.
    /// </summary>
    public enum ClientTcpRangerConnectionState
    {
        /// <summary>
        /// Zero, the default of the enum, means no connection.
        /// </summary>
        Disconnected = 0,
        Connected,
        Connecting,
        /// <summary>
        /// Kept separate from Connecting so peer-to-peer attempts can be told apart from ordinary
        /// connection attempts.
        /// </summary>
        PeerToPeerConnecting
    }

    /// <summary>
    /// Client connection manager.
    /// </summary>
    public interface IClientConnectionManager
    {
        /// <summary>
        /// Occurs when connection is ready.
        /// </summary>
        event EventHandler<UserInfo> ConnectionReady;

        /// <summary>
        /// Occurs when connection is lost.
        /// </summary>
        event EventHandler<UserInfo> ConnectionLost;

        /// <summary>
        /// True if client is connected to hub; otherwise, false.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Lid Detection module.
        /// </summary>
        ILidDetection LidDetection { get; }

        /// <summary>
        /// Suscribe to close lid event.
        /// </summary>
        /// <param name="lidDetection">Lid detection module.</param>
        void SubscribeToCloseLidEvent(ILidDetection lidDetection);

        /// <summary>
        /// Started connection module.
        /// </summary>
        /// <param name="clientCoreConnectionModule">Client core connection module.</param>
        void SlowInit(IClientCoreConnectionModule clientCoreConnectionModule);

        /// <summary>
        /// Occurs when P2P hub is ready.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="connectionProperties">Tcp connection properties</param>
        void OnPeerToPeerHubReady(object sender, Collection<KeyValuePair> connectionProperties);

        /// <summary>
        /// Loads connection modules.
        /// </summary>
        void LoadConnectionModules();

        /// <summary>
        /// Starts connection modules.
        /// </summary>
        void StartConnectionModules();

        /// <summary>
        /// Stops connection modules.
        /// </summary>
        void StopConnectionModules();

        /// <summary>
        /// Disconnects from current connections.
        /// </summary>
        void DisconnectFromCurrentConnections();

        /// <summary>
        /// Sends connection properties to the modules
        /// </summary>
        /// <param name="connectionProperties">Connection properties</param>
        void SendConnectionProperties(Collection<KeyValuePair> connectionProperties);

        /// <summary>
        /// Called on message available.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="eventArgs">Event args.</param>
        void OnMessageAvailable(object sender, EventArgs eventArgs);
        
        /// <summary>
        /// Triggers when the Configurations are loaded locally 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        void OnConfigurationLoaded(object sender, EventArgs eventArgs);

        /// <summary>
        /// Called when the host wants to close the lid 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        void OnCloseLid(object sender, EventArgs eventArgs);

        /// <summary>
        /// Updates the color of the network indicator icon on the Hub 
        /// </summary>
        /// <param name="heartBeatResponse"></param>
        void UpdateNetworkIndicator(HeartBeatResponse heartBeatResponse);

        /// <summary>
        /// Forward show and hide requests for the peer-to-peer start UI to the default connection
        /// module.
        /// </summary>
        void DefaultConnectionModule_ShowPeerToPeerStartUi();
        void DefaultConnectionModule_HidePeerToPeerStartUi();
        /// <summary>
        /// Handler shaped for an EventHandler event raised once the Alrovel Uri has been loaded.
        /// </summary>
        void OnAlrovelUriLoaded(object sender, EventArgs eventArgs);
        /// <summary>
        /// Passes updated settings on to the connection.
        /// </summary>
        void UserInfoUpdated(SettingsInfo settings);
    }
}
