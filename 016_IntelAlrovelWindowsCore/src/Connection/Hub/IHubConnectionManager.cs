using System;
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Windows.Core.Connection.Hub
{
    /// <summary>
    /// Hub connection manager.
    /// </summary>
    public interface IHubConnectionManager
    {
        /// <summary>
        /// True while a session reset is in progress.
        /// </summary>
        bool ResettingSession { get; }

        /// <summary>
        /// Tells whether a session may be reset while it is locked.
        /// </summary>
        bool AllowLockedSessionReset { get; }

        /// <summary>
        /// Occurs when the hub is connected to the client.
        /// </summary>
        event EventHandler<HubInfo> HubConnected;

        /// <summary>
        /// Occurs when the hub is disconnected from the client.
        /// </summary>
        event EventHandler<HubInfo> HubDisconnected;

        /// <summary>
        /// Occurs when user connected.
        /// </summary>
        event EventHandler<UserInfo> UserConnected;

        /// <summary>
        /// Occurs when user disconnected.
        /// </summary>
        event EventHandler<UserInfo> UserDisconnected;
        
        /// <summary>
        /// Occurs when session is started.
        /// </summary>
        event EventHandler StartSession;

        /// <summary>
        /// Occurs when session is ended.
        /// </summary>
        event EventHandler EndSession;

        /// <summary>
        /// Occurs when the connection mudule properties are updated.
        /// </summary>
        event EventHandler<KeyValuePair> ConnectionModulePropertyUpdated;

        /// <summary>
        /// Loads connection modules.
        /// </summary>
        /// <param name="hubCoreConnectionManager">Hub connection core module.</param>
        void LoadConnectionModules(IHubCoreConnectionModule hubCoreConnectionManager);

        /// <summary>
        /// Start connection modules.
        /// </summary>
        void StartConnectionModules();

        /// <summary>
        /// Stops connection modules.
        /// </summary>
        void StopConnectionModules();

        /// <summary>
        /// Disconnects user with the given id.
        /// </summary>
        /// <param name="userId">User Guid.</param>
        /// <returns>True when the user has been disconnected; otherwise, false.</returns>
        bool DisconnectUser(Guid userId);

        /// <summary>
        /// Called on message available.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        void OnMessageAvailable(object sender, EventArgs e);

        /// <summary>
        /// Called on message received.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="messageReceivedArgs">Message received args.</param>
        void OnMessageReceived(object sender, IMessageReceivedArgs messageReceivedArgs);

        /// <summary>
        /// Assign a role to reconnect Id
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="userInfo"></param>
        void AssignRoleToReconnectId(object sender, UserInfo userInfo);

        /// <summary>
        /// Handler shaped for an EventHandler event that ends the session by disconnecting every
        /// user.
        /// </summary>
        void OnDisconnectAllEndSession(object sender, EventArgs e);

        /// <summary>
        /// Triggers when the Configurations are loaded locally 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnConfigurationLoaded(object sender, EventArgs e);
    }
}
