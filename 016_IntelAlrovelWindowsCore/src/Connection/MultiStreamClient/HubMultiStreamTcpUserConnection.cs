/*
 * Presents several stream connections for one user as a single connection. AddNewHubTcpUser
 * subscribes to each stream's events and stores it. A message from any stream is stamped with the
 * original user's Id and raised again with this object as its connection. SendMessage and
 * Disconnect are passed on to every stored stream. When a stream is lost it is disconnected and
 * removed. ConnectionLost for the whole user is raised only once the last stream is gone.
 */
using Intel.Alrovel.Windows.Core;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Windows.Core.Connection.Hub;

using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context.Hub;

using Intel.Alrovel.Windows.Core.Context;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

using Intel.Alrovel.Windows.Core.Connection.MultiStreamClient;
using Intel.Alrovel.Common.Logging;

#pragma warning disable 162


namespace Intel.Alrovel.Windows.Core.Connection.MultiStreamClient
{
    public class HubMultiStreamTcpUserConnection : TcpUserConnection, IHubTcpUserConnection
    {
        public override event EventHandler<IUserConnectionEventArgs> ConnectionLost;
        public override event EventHandler<IMessageReceivedArgs> MessageReceived;

        /// <summary>
        /// Field-by-field copy made at construction, so later changes to the caller's object do not
        /// reach it; only the seven assigned properties are carried over.
        /// </summary>
        private UserInfo _originalUserInfo = null;

        private List<IUserConnection> Streams { get; set; }

        public HubMultiStreamTcpUserConnection(UserInfo originalUserInfo, ILoggingManager loggingManager)
            : base(loggingManager)
        {
            Streams = new List<IUserConnection>();
            _originalUserInfo = new UserInfo();
            _originalUserInfo.Id = originalUserInfo.Id;
            _originalUserInfo.Token = originalUserInfo.Token;
            _originalUserInfo.Os = originalUserInfo.Os;
            _originalUserInfo.ModeratorRole = originalUserInfo.ModeratorRole;
            _originalUserInfo.ReconnectId = originalUserInfo.ReconnectId;
            _originalUserInfo.IsPresenting = originalUserInfo.IsPresenting;
            _originalUserInfo.Email = originalUserInfo.Email;

            UserInfo = _originalUserInfo;
        }

        public string HostName { set; get; }
        /// <summary>
        /// Always false for this type.
        /// </summary>
        public bool IsResetSession => false;

        public void AddNewHubTcpUser(IUserConnection newConnection)
        {
            newConnection.ConnectionLost += OnConnectionLost;
            newConnection.MessageReceived += OnMessageReceived;

            Streams.Add(newConnection);
        }

        private void OnMessageReceived(object sender, IMessageReceivedArgs e)
        {
            //When we receive a message, this implies all UserConnections are connected. 
            //So we can make this class very thin, and ignore all the other class members.
            //The message can be sent to the listener.
            e.Message.SourceId = _originalUserInfo.Id;
            // Listeners see this aggregate, not the individual stream that received the message.
            e.UserConnection = this;

            MessageReceived?.Invoke(this, e);
        }

        private void OnConnectionLost(object sender, IUserConnectionEventArgs e)
        {
            // Disconnects the lost stream as well before removing it from the list.
            RemoveHubTcpUser(e.UserConnection);

            if (Streams.Count == 0)
            {
                // UserInfo and _originalUserInfo are now the same object, so the next line changes
                // the stored original too.
                UserInfo = _originalUserInfo;
                // Keeps the moderator role from the last stream to be lost.
                UserInfo.ModeratorRole = e.UserConnection.UserInfo.ModeratorRole;
                var ev = new UserConnectionEventArgs(this);
                // The sender passed on is the stream that was lost; the event args carry this
                // aggregate.
                ConnectionLost?.Invoke(sender, ev);
            }
        }

        public override void SendMessage(Message message)
        {
            // It is possible to send to just one stream, send to all.  
            foreach (IUserConnection uc in Streams)
            {
                // Every stream is given the same message object.
                uc.SendMessage(message);
            }
        }

        public void RemoveHubTcpUser(IUserConnection connection)
        {
            // Called before removal, including when the stream itself reported the loss.
            connection.Disconnect();

            Streams.Remove(connection);
        }

        public override void Disconnect()
        {
            foreach (IUserConnection uc in Streams)
            {
                // Streams stay in the list here; they leave it only through RemoveHubTcpUser.
                uc.Disconnect();
            }
        }

        #region Unused Methods
        /// <summary>
        /// Does nothing; incoming data reaches this object only through the streams'
        /// MessageReceived events.
        /// </summary>
        protected override void HeaderReceived(IAsyncResult ar)
        {
            //no-op
        }

        protected override void DataReceived(IAsyncResult ar)
        {
            //no-op
        }
        #endregion
    }
}
