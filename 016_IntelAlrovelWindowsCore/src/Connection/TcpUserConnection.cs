/*
 * Base for one TLS client connection. It takes the stream and endpoints from the TLS client, then
 * creates and starts a message sender for outgoing traffic. It also begins an asynchronous header
 * read whose callbacks, HeaderReceived and DataReceived, subclasses implement. SendMessage puts
 * outgoing messages into the sender's queue, and sender failures are re-raised as UserSendError.
 * OnMessageReceived stamps each incoming message with this connection's UserInfo.Id before passing
 * it on. Disconnect disposes the connection and raises ConnectionLost only on the call that finds
 * IsConnected true.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Utilities.Extension;
using Intel.Alrovel.Utilities.Wrappers;

namespace Intel.Alrovel.Windows.Core.Connection
{
    public abstract class TcpUserConnection : IUserConnection, IDisposable
    {
        /// <summary>
        /// Shared by SendMessage and Disconnect, so an enqueue cannot interleave with the connected
        /// check and the teardown.
        /// </summary>
        private readonly object _lockSender = new object();
        protected readonly ILoggingManager LoggingManager;

        protected ITcpMessageSender Sender { get; }

        public bool IsConnected { get; set; }

        public ICommandSerializer CommandSerializer { get; set; }

        /// <summary>
        /// Occurs when error occurs in sender.
        /// </summary>
        public event EventHandler<ISendMessageErrorArgs> UserSendError;

        public UserInfo UserInfo { get; set; }

        public HubInfo HubInfo { get; set; }

        public virtual event EventHandler<IUserConnectionEventArgs> ConnectionLost;

        public virtual event EventHandler<IMessageReceivedArgs> MessageReceived;

        public event EventHandler<IUserConnectionEventArgs> ConnectionReady;

        public virtual void SendMessage(Message message)
        {
            lock (_lockSender)
            {
                Sender.Enqueue(message);
            }
        }

        public Version Version { get; set; }

        public IConnectionContext ConnectionContext { get; set; }

        public bool IsPeerToPeer { get; set; }

        public string Pin { get; set; }

        public string MeetingId { get; set; }

        public Collection<Guid> ReconnectIds { get; set; }

        public Guid ReconnectId { get; set; }

        public AuthenticationStatus AuthStatus { get; set; }

        public bool IsEncrypted { get; set; }
        public Stream Stream { get; set; }

        public ISslStreamWrapper SslStreamWrapper { get; set; }

        /// <summary>
        /// These buffers and the remaining-byte counters below carry the progress of a partly
        /// received frame between asynchronous read callbacks.
        /// </summary>
        public byte[] MessageHeader { get; set; }

        public byte[] MessageData { get; set; }

        public int HeaderBytesRemaining { get; set; }

        public int DataBytesRemaining { get; set; }

        public EndPoint RemoteEndPoint { get; set; }

        public EndPoint LocalEndPoint { get; set; }

        public int HighPerformanceMousePort { get; set; }

        protected TcpUserConnection(ILoggingManager loggingManager)
        {
            // Throws ArgumentNullException when no logging manager is given; the TLS constructor
            // chains here first.
            LoggingManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));
        }

        protected TcpUserConnection(AlrovelTlsClient alrovelTlsClient,
                                    ICommandSerializer commandSerializer,
                                    ITcpMessageSenderFactory tcpMessageSenderFactory,
                                    ILoggingManager loggingManager)
            : this(loggingManager)
        {
            if (tcpMessageSenderFactory == null)
            {
                throw new ArgumentNullException(nameof(tcpMessageSenderFactory));
            }
            if (alrovelTlsClient == null)
            {
                throw new ArgumentNullException(nameof(alrovelTlsClient));
            }

            ConnectionContext = new ConnectionContext();

            CommandSerializer = commandSerializer;

            ConnectionContext.Id = Guid.NewGuid();

            SslStreamWrapper = alrovelTlsClient.StreamWrapper;
            Stream = alrovelTlsClient.Stream;
            RemoteEndPoint = alrovelTlsClient.RemoteEndPoint;
            LocalEndPoint = alrovelTlsClient.LocalEndPoint;

            // The sender reads SslStreamWrapper from this connection when it writes, so the stream
            // must be assigned before any message is sent.
            Sender = tcpMessageSenderFactory.Create(this);
            Sender.OnSendError += SenderOnSendError;
            Sender.Start();

            MessageHeader = new byte[MessageConstants.HeaderSize];
            MessageData = new byte[0];
            // With the full header length remaining, the first read starts at offset 0 (length
            // minus remaining) and asks for the whole header.
            HeaderBytesRemaining = MessageHeader.Length;

            // Start receiving messages
            IsConnected = true;

            // Each connection gets a fresh id, which OnMessageReceived writes into every incoming
            // message as its source.
            UserInfo = new UserInfo { Id = Guid.NewGuid() };

            try
            {
                // Logging failures are swallowed, and the finally block makes sure the header read
                // starts regardless.
                try
                {
                    LoggingManager.LogMessage(LogLevel.Info, GetType().Name, "At TcpUserConnection ctor, stream begin read: HeaderReceived");
                }
                catch
                { }
            }
            finally
            {
                SslStreamWrapper.BeginRead(MessageHeader, MessageHeader.Length - HeaderBytesRemaining, HeaderBytesRemaining, HeaderReceived, this);
            }
        }

        protected abstract void HeaderReceived(IAsyncResult ar);

        protected abstract void DataReceived(IAsyncResult ar);

        protected void OnMessageReceived(object sender, MessageReceivedArgs args)
        {
            // Calls without args or without a message are dropped, and MessageReceived is not
            // raised.
            if (args?.Message == null) return;

            args.Message.SourceId = UserInfo.Id; // This module should be the only one to set the message source to the device that sent to it.
            MessageReceived?.Invoke(sender, args);
        }

        protected void OnConnectionReady(object sender, UserConnectionEventArgs args)
        {
            ConnectionReady?.Invoke(sender, args);
        }

        protected void OnConnectionLost(object sender, UserConnectionEventArgs args)
        {
            ConnectionLost?.Invoke(sender, args);
        }

        public virtual void Disconnect()
        {
            var raiseEvent = false;

            lock (_lockSender)
            {
                // Checking and clearing the flag under the lock means concurrent callers dispose
                // and raise the event only once.
                if (IsConnected)
                {
                    IsConnected = false;
                    raiseEvent = true;
                    Dispose();
                }
            }

            // The event is raised outside the lock so handlers cannot hold up SendMessage or
            // another Disconnect; SafeInvoke sends handler exceptions to the logger.
            if (raiseEvent)
            {
                ConnectionLost?.SafeInvoke(this, new UserConnectionEventArgs(this), 
                    exception =>
                    {
                        LoggingManager?.LogException(
                            nameof(TcpUserConnection), 
                            "At " + nameof(Disconnect),
                            exception);
                    });
            }
        }

        public void Dispose()
        {
            // Stopping first makes the worker leave its loop after its current wait instead of
            // sending more.
            Sender.Stop();

            try
            {
                // A failed flush is only logged, so the stream is still closed and disposed below.
                SslStreamWrapper.Flush();
            }
            catch (Exception exception)
            {
                LoggingManager?.LogException(nameof(TcpUserConnection), "At " + nameof(Dispose), exception);
            }
            SslStreamWrapper.Close();
            ((IDisposable)SslStreamWrapper).Dispose();

            Sender.Dispose();
        }

        private void SenderOnSendError(object sender, ISendMessageErrorArgs sendMessageErrorArgs)
        {
            // Re-raises the sender's error with this connection as the event source, passing the
            // original args through.
            UserSendError?.Invoke(this, sendMessageErrorArgs);
        }

    }
}
