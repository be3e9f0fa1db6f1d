using System;
using System.Collections.ObjectModel;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Windows.Core.Connection.Ranger;

namespace Intel.Alrovel.Windows.Core.Connection
{
    /// <summary>
    /// User connection.
    /// </summary>
    public interface IUserConnection
    {
        /// <summary>
        /// Occurs when connection is lost.
        /// </summary>
        event EventHandler<IUserConnectionEventArgs> ConnectionLost;

        /// <summary>
        /// Occurs when message is received.
        /// </summary>
        event EventHandler<IMessageReceivedArgs> MessageReceived;

        /// <summary>
        /// Occurs when a user has a send error on the connection.
        /// </summary>
        event EventHandler<ISendMessageErrorArgs> UserSendError;

        /// <summary>
        /// Occurs when connection is ready.
        /// </summary>
        event EventHandler<IUserConnectionEventArgs> ConnectionReady;

        /// <summary>
        /// True if the user is connected; otherwise, false.
        /// </summary>
        bool IsConnected { get; set; }

        /// <summary>
        /// User info.
        /// </summary>
        UserInfo UserInfo { get; set; }

        /// <summary>
        /// Host info.
        /// </summary>
        HubInfo HubInfo { get; set; }

        /// <summary>
        /// Sends message to the user.
        /// </summary>
        /// <param name="msg">Message.</param>
        void SendMessage(Message msg);

        /// <summary>
        /// Disconnects user.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Connection context.
        /// </summary>
        IConnectionContext ConnectionContext { get; set; }

        /// <summary>
        /// True when this connection is to a Hub running in peer-to-peer mode.
        /// </summary>
        bool IsPeerToPeer { get; set; }

        /// <summary>
        /// Current reconnect id; ReconnectIds below holds every id tied to this connection.
        /// </summary>
        Guid ReconnectId { get; set; }

        /// <summary>
        /// All of the reconnect IDs associated with this connection.
        /// </summary>
        Collection<Guid> ReconnectIds { get; set; }
    }
}
