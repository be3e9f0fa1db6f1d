using System;
using System.Linq;
using System.Threading;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.Command;
using Intel.Alrovel.Windows.Core.Command.Connection;
using Intel.Alrovel.Windows.Core.Command.Connection.Commands;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context.Hub;
using CoreKeyValuePair = Intel.Alrovel.Common.Core.KeyValuePair;

namespace Intel.Alrovel.Windows.Core.Connection.Hub
{
    /// <summary>
    /// The hub's side of one participant's TLS connection. It reads the 76-byte frames, runs the
    /// server side of the handshake (AuthorizationRequest, then UserSetupRequest) and only then
    /// raises ConnectionReady; from there every frame is raised as MessageReceived. A connection
    /// that does not finish the handshake within HandshakeTimeout is dropped.
    /// </summary>
    public class HubTcpUserConnection : TcpUserConnection, IHubTcpUserConnection
    {
        private const double HandshakeTimeout = 30000;

        // The base constructor starts reading before this constructor has stored its fields; a
        // message that completes that early is held here until the constructor ends.
        private readonly object _constructionLock = new object();
        private bool _isConstructed;
        private Message _messageBeforeConstruction;

        private readonly IHubCoreRuntimeContext _hubCoreRuntimeContext;
        private readonly IBackOffChecker _backOffChecker;
        private readonly IRangerService _rangerService;
        private readonly ITimerHelper _handshakeTimer;

        private bool _isReady;

        public HubTcpUserConnection(AlrovelTlsClient alrovelTlsClient,
                                    ITcpMessageSenderFactory tcpMessageSenderFactory,
                                    IHubCoreRuntimeContext hubCoreRuntimeContext,
                                    ITimerHelperFactory timerHelperFactory,
                                    IBackOffChecker backOffChecker,
                                    IRangerService rangerService,
                                    ILoggingManager loggingManager)
            : base(alrovelTlsClient,
                   (hubCoreRuntimeContext ?? throw new ArgumentNullException(nameof(hubCoreRuntimeContext))).CommandSerializer,
                   tcpMessageSenderFactory, loggingManager)
        {
            _hubCoreRuntimeContext = hubCoreRuntimeContext;
            _backOffChecker = backOffChecker ?? throw new ArgumentNullException(nameof(backOffChecker));
            _rangerService = rangerService ?? throw new ArgumentNullException(nameof(rangerService));
            ConnectionContext.Type = ConnectionType.Hub;

            _handshakeTimer = (timerHelperFactory ?? throw new ArgumentNullException(nameof(timerHelperFactory))).Create(HandshakeTimeout);
            _handshakeTimer.Elapsed += (sender, args) =>
            {
                if (!_isReady)
                {
                    LoggingManager.LogMessage(LogLevel.Info, GetType().Name, $"Handshake not finished by {RemoteEndPoint}, disconnecting");
                    Disconnect();
                }
            };
            _handshakeTimer.Start();

            Message messageBeforeConstruction;
            lock (_constructionLock)
            {
                _isConstructed = true;
                messageBeforeConstruction = _messageBeforeConstruction;
            }

            // Handled off this thread, so the caller's initializer and event handlers are set first.
            if (messageBeforeConstruction != null)
            {
                ThreadPool.QueueUserWorkItem(state => ProcessAndReadNext(messageBeforeConstruction));
            }
        }

        public string HostName { get; set; }

        public bool IsResetSession { get; private set; }

        public override void Disconnect()
        {
            _handshakeTimer?.Stop();
            base.Disconnect();
        }

        protected override void HeaderReceived(IAsyncResult ar)
        {
            try
            {
                var bytesRead = SslStreamWrapper.EndRead(ar);
                if (bytesRead <= 0)
                {
                    Disconnect();
                    return;
                }

                HeaderBytesRemaining -= bytesRead;
                if (HeaderBytesRemaining > 0)
                {
                    SslStreamWrapper.BeginRead(MessageHeader, MessageHeader.Length - HeaderBytesRemaining, HeaderBytesRemaining, HeaderReceived, this);
                    return;
                }

                // The payload length is the header's last field.
                DataBytesRemaining = BitConverter.ToInt32(MessageHeader, MessageConstants.HeaderSize - sizeof(int));
                MessageData = new byte[DataBytesRemaining];
                if (DataBytesRemaining == 0)
                {
                    MessageComplete();
                }
                else
                {
                    SslStreamWrapper.BeginRead(MessageData, 0, DataBytesRemaining, DataReceived, this);
                }
            }
            catch (Exception ex)
            {
                OnReadError(ex);
            }
        }

        protected override void DataReceived(IAsyncResult ar)
        {
            try
            {
                var bytesRead = SslStreamWrapper.EndRead(ar);
                if (bytesRead <= 0)
                {
                    Disconnect();
                    return;
                }

                DataBytesRemaining -= bytesRead;
                if (DataBytesRemaining > 0)
                {
                    SslStreamWrapper.BeginRead(MessageData, MessageData.Length - DataBytesRemaining, DataBytesRemaining, DataReceived, this);
                    return;
                }

                MessageComplete();
            }
            catch (Exception ex)
            {
                OnReadError(ex);
            }
        }

        /// <summary>
        /// Builds the message from the header and payload just read, hands it on and starts reading
        /// the next header.
        /// </summary>
        private void MessageComplete()
        {
            var message = new Message
            {
                Priority = (MessagePriority)BitConverter.ToInt32(MessageHeader, 0),
                SourceId = ReadGuid(sizeof(int)),
                SourceModuleId = ReadGuid(sizeof(int) + MessageConstants.SizeOfGuid),
                TargetId = ReadGuid(sizeof(int) + 2 * MessageConstants.SizeOfGuid),
                TargetModuleId = ReadGuid(sizeof(int) + 3 * MessageConstants.SizeOfGuid),
                DataType = BitConverter.ToInt32(MessageHeader, sizeof(int) + 4 * MessageConstants.SizeOfGuid),
                Data = MessageData
            };

            lock (_constructionLock)
            {
                if (!_isConstructed)
                {
                    _messageBeforeConstruction = message;
                    return;
                }
            }

            ProcessAndReadNext(message);
        }

        private void ProcessAndReadNext(Message message)
        {
            try
            {
                ProcessMessage(message);
            }
            catch (Exception ex)
            {
                LoggingManager.LogException(GetType().Name, $"At processing a message of type {message.DataType}", ex);
            }

            if (!IsConnected)
            {
                return;
            }

            MessageHeader = new byte[MessageConstants.HeaderSize];
            HeaderBytesRemaining = MessageHeader.Length;
            SslStreamWrapper.BeginRead(MessageHeader, 0, HeaderBytesRemaining, HeaderReceived, this);
        }

        private Guid ReadGuid(int offset)
        {
            var bytes = new byte[MessageConstants.SizeOfGuid];
            Array.Copy(MessageHeader, offset, bytes, 0, bytes.Length);
            return new Guid(bytes);
        }

        private void OnReadError(Exception ex)
        {
            // A read that fails after Disconnect closed the stream is the normal end of the loop.
            if (IsConnected)
            {
                LoggingManager.LogException(GetType().Name, $"At reading from {RemoteEndPoint}", ex);
                Disconnect();
            }
        }

        /// <summary>
        /// Until the handshake is done only its own commands and heartbeats are answered here;
        /// anything else is dropped.
        /// </summary>
        private void ProcessMessage(Message message)
        {
            if (_isReady)
            {
                OnMessageReceived(this, new MessageReceivedArgs(message, this));
                return;
            }

            switch ((MessageIdentificationKeyCore)message.DataType)
            {
                case MessageIdentificationKeyCore.AuthorizationRequest:
                    ProcessAuthorizationRequest(CommandSerializer.Deserialize<AuthorizationRequest>(message.Data));
                    break;
                case MessageIdentificationKeyCore.UserSetupRequest:
                    ProcessUserSetupRequest(CommandSerializer.Deserialize<UserSetupRequest>(message.Data));
                    break;
                case MessageIdentificationKeyCore.HeartBeatRequest:
                    var heartBeatRequest = CommandSerializer.Deserialize<HeartBeatRequest>(message.Data);
                    Reply(new HeartBeatResponse(CommandSerializer) { TimestampUtc = heartBeatRequest.TimestampUtc });
                    break;
                default:
                    LoggingManager.LogMessage(LogLevel.Warning, GetType().Name,
                        $"Message of type {message.DataType} received before the handshake finished, ignored");
                    break;
            }
        }

        private void ProcessAuthorizationRequest(AuthorizationRequest request)
        {
            AuthStatus = Authorize(request);
            if (AuthStatus == AuthenticationStatus.Authenticated)
            {
                ReconnectId = request.ReconnectId != Guid.Empty ? request.ReconnectId : Guid.NewGuid();
                if (request.ResetSession)
                {
                    IsResetSession = true;
                    ConnectionContext.ConnectionKeys.Add(new CoreKeyValuePair("ResetSession", "1"));
                }
            }
            else if (AuthStatus == AuthenticationStatus.DeniedAccess)
            {
                _backOffChecker.AddCountToSource(RemoteEndPoint);
            }

            LoggingManager.LogMessage(LogLevel.Info, GetType().Name, $"{request.PrintObject()}from {RemoteEndPoint}: {AuthStatus}");

            var myHubInfo = _hubCoreRuntimeContext.SessionContext?.MyHubInfo;
            Reply(new AuthorizationResponse(CommandSerializer)
            {
                AuthenticationStatus = AuthStatus,
                HostName = HostName ?? myHubInfo?.Name,
                Version = Version?.ToString(),
                UniqueId = UserInfo.Id,
                ReconnectId = AuthStatus == AuthenticationStatus.Authenticated ? ReconnectId : Guid.Empty,
                MeetingId = MeetingId,
                ModeratedMode = _hubCoreRuntimeContext.SessionContext?.ModerationMode ?? default,
                SessionId = myHubInfo?.SessionId ?? Guid.Empty
            });
        }

        /// <summary>
        /// A source that failed too often is refused outright. A known reconnect id gets back in;
        /// any other request must carry the PIN and/or the meeting id its token type names, and a
        /// locked session then waits for the user to ask for a reset.
        /// </summary>
        private AuthenticationStatus Authorize(AuthorizationRequest request)
        {
            if (!_backOffChecker.IsSourceOk(RemoteEndPoint))
            {
                return AuthenticationStatus.DeniedAccess;
            }

            if (request.ReconnectId != Guid.Empty && ReconnectIds != null)
            {
                lock (ReconnectIds)
                {
                    if (ReconnectIds.Contains(request.ReconnectId))
                    {
                        return AuthenticationStatus.Authenticated;
                    }
                }
            }

            var pinMatches = !string.IsNullOrEmpty(Pin) && Pin == request.AuthorizationToken;
            var meetingMatches = !string.IsNullOrEmpty(MeetingId) && MeetingId == request.MeetingId;
            bool authorized;
            switch (request.AuthorizationTokenType)
            {
                case AuthorizationTokenType.Pin:
                    authorized = pinMatches;
                    break;
                case AuthorizationTokenType.MeetingId:
                    authorized = meetingMatches;
                    break;
                case AuthorizationTokenType.PinAndMeetingId:
                    authorized = pinMatches && meetingMatches;
                    break;
                default:
                    authorized = false;
                    break;
            }

            if (!authorized)
            {
                return AuthenticationStatus.DeniedAccess;
            }

            if (_hubCoreRuntimeContext.SessionContext?.LockStatus == LockStatus.Locked && !request.ResetSession)
            {
                return AuthenticationStatus.WaitingForUserAction;
            }

            return AuthenticationStatus.Authenticated;
        }

        private void ProcessUserSetupRequest(UserSetupRequest request)
        {
            var success = AuthStatus == AuthenticationStatus.Authenticated;
            if (success)
            {
                UserInfo.Name = request.Username;
                UserInfo.Email = request.Email;
                UserInfo.Initials = request.Initials;
                UserInfo.Os = request.Os;
                UserInfo.OsVersion = request.OsVersion;
                UserInfo.Token = request.Token;
                UserInfo.Nounce = request.Nonce;
                UserInfo.ReconnectId = ReconnectId;
                UserInfo.AlrovelVersion = System.Version.TryParse(request.Version, out var version) ? version : null;
                UserInfo.Avatar = request.AvatarBytes?.Length > 0 ? new AlrovelImage { Id = UserInfo.Id, Data = request.AvatarBytes } : null;
                UserInfo.SupportsPreview = request.UserKeyValuePairs?.Any(x =>
                    x.Key == UserSetupKeys.SupportsPreview && bool.TryParse(x.Value, out var supportsPreview) && supportsPreview) == true;
                UserInfo.VerificationProvider = VerifyUser();
            }

            Reply(new UserSetupResponse(CommandSerializer) { Success = success, UserInfo = success ? UserInfo : null });

            if (success)
            {
                _handshakeTimer.Stop();
                _isReady = true;
                OnConnectionReady(this, new UserConnectionEventArgs(this));
            }
        }

        /// <summary>
        /// The server tells how the user's identity was verified; an unreachable server leaves the
        /// user unverified.
        /// </summary>
        private VerificationProvider VerifyUser()
        {
            try
            {
                return _rangerService.VerifyUser(UserInfo, _hubCoreRuntimeContext.DeviceInfo?.OrgConnectionInfo?.PairingToken);
            }
            catch (Exception ex)
            {
                LoggingManager.LogException(GetType().Name, "At VerifyUser", ex);
                return VerificationProvider.None;
            }
        }

        private void Reply(CommandBase command)
        {
            var message = command.ToMessage();
            message.TargetId = UserInfo.Id;
            SendMessage(message);
        }
    }
}
