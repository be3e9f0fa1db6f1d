using System;
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Windows.Core.Connection
{
    /// <summary>
    /// Connection manager.
    /// </summary>
    public interface IConnectionManager
    {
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
        void LoadConnectionModules();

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
        void IMessageRouter_OnMessageAvailable(object sender, EventArgs e);

        /// <summary>
        /// Called on message received.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="messageReceivedArgs">Message received args.</param>
        void IConnectionModule_OnMessageReceived(object sender, IMessageReceivedArgs messageReceivedArgs);

        /// <summary>
        /// Assign a role to reconnect Id
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="userInfo"></param>
        void AssignRoleToReconnectId(object sender, UserInfo userInfo);

        /// <summary>
        /// Handler shaped for an EventHandler event that ends the session for every connected user
        /// at once.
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
