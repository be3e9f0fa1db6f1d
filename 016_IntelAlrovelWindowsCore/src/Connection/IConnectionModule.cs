using Intel.Alrovel.Common.Core;
using System;
using System.Collections.ObjectModel;


namespace Intel.Alrovel.Windows.Core.Connection
{
    /// <summary>
    /// Connection module.
    /// </summary>
    public interface IConnectionModule
    {
        /// <summary>
        /// Connections to hubs and connections to clients are kept in separate collections; both
        /// are settable, so callers can replace them wholesale.
        /// </summary>
        Collection<IUserConnection> HubConnections { get; set; }
        Collection<IUserConnection> ClientConnections { get; set; }
        /// <summary>
        /// Identifies the module among the loaded connection modules; it is read-only.
        /// </summary>
        Guid Id { get; }
        string Name { get; }
        string Description { get; }
        /// <summary>
        /// Lets the manager tell whether Start succeeded, since Start itself returns nothing.
        /// </summary>
        bool ModuleSuccessfullyStarted { get; }

        /// <summary>
        /// ConnectionReady and ConnectionLost carry the user connection through
        /// IUserConnectionEventArgs.
        /// </summary>
        event EventHandler<IUserConnectionEventArgs> ConnectionReady;
        /// <summary>
        /// Messages arrive paired with the connection they came from, so replies can go back to the
        /// same user.
        /// </summary>
        event EventHandler<IMessageReceivedArgs> MessageReceived;
        event EventHandler<IUserConnectionEventArgs> ConnectionLost;
        /// <summary>
        /// Raised with the key and value when one of the module's properties changes.
        /// </summary>
        event EventHandler<KeyValuePair> PropertyUpdated;

        /// <summary>
        /// Starts connection module.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops connection module.
        /// </summary>
        void Stop();

        /// <summary>
        /// Disconnects all hub and client connections.
        /// </summary>
        void DisconnectConnections();

        /// <summary>
        /// Set properties to enable custom connection
        /// </summary>
        /// <param name="connectionProperties">Custom connection properties</param>
        void ConnectionPropertiesReceived(Collection<KeyValuePair> connectionProperties);

        /// <summary>
        /// When hub session starts
        /// </summary>
        void SessionStarted();

        /// <summary>
        /// When hub session ends
        /// </summary>
        void SessionEnded();

        /// <summary>
        /// When connectionProperties are updated
        /// </summary>
        void UpdateProperties();

        /// <summary>
        /// When the network is very good, network status must be updated.
        /// </summary>
        void NetworkStatusIsGood();

        /// <summary>
        /// When the network is ok, network status must be updated.
        /// </summary>
        void NetworkStatusIsOk();

        /// <summary>
        /// When the network is poor, network status must be updated.
        /// </summary>
        void NetworkStatusIsPoor();

        /// <summary>
        /// Set the name of the Hub on the connections
        /// </summary>
        /// <param name="hubName"></param>
        void SetHubNameConnection(string hubName);

        /// <summary>
        /// Clear the name of the Hub the connections
        /// </summary>
        void ClearHubNameConnection();
    }

    /// <summary>
    /// Event payload that pairs a received message with its connection; both members are settable.
    /// </summary>
    public interface IMessageReceivedArgs
    {
        /// <summary>
        /// Message.
        /// </summary>
        Common.Command.Message Message { get; set; }

        /// <summary>
        /// User connection.
        /// </summary>
        IUserConnection UserConnection { get; set; }
    }

    /// <summary>
    /// Event payload that carries only the affected user connection.
    /// </summary>
    public interface IUserConnectionEventArgs
    {
        /// <summary>
        /// User connection.
        /// </summary>
        IUserConnection UserConnection { get; set; }
    }
}
