using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Threading.Tasks;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Moderation;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Telemetry;
using Intel.Alrovel.MessageBreaker;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Utilities.Helper.Stub;
using Intel.Alrovel.Windows.Core.Command;
using Intel.Alrovel.Windows.Core.Command.Client;
using Intel.Alrovel.Windows.Core.Command.Connection;
using Intel.Alrovel.Windows.Core.Command.Connection.Commands;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Command.Hub;
using Intel.Alrovel.Windows.Core.Connection;
using Intel.Alrovel.Windows.Core.Connection.Client;
using Intel.Alrovel.Windows.Core.Connection.Hub;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Moderation.Client;
using Intel.Alrovel.Windows.Core.Moderation.Hub;
using Intel.Alrovel.Windows.Core.Module.Feature.Hub;
using Intel.Alrovel.Windows.Core.Moderation;
using Intel.Alrovel.Windows.Core.PeerToPeer;
using Intel.Alrovel.Windows.Core.Utils;
using Xunit;

namespace Core.Tests
{
    /// <summary>
    /// A hosted (P2P) session over loopback TLS: the contexts wired the way PeerToPeerManager.SlowInitialize wires
    /// them, participants admitted by HubTcpUserConnection, their commands through HubCommandManager and the P2P
    /// receivers, and one participant's client core (ClientCommandManager, ClientSessionContext,
    /// ClientModerationManager) fed with what the hub sends it. Under Mono SlowInitialize, ShowPeerToPeerStartUi and
    /// PeerToPeerConnectionManager cannot run (the client display manager and the PIN view presenter have WPF types in
    /// their signatures), so the test accepts the sockets and relays the router's messages itself, as
    /// PeerToPeerConnectionManager does, and the client context's IPeerToPeerManager says the start screen is shown.
    /// </summary>
    public class HostedSessionTests : IDisposable
    {
        /// <summary>The managers a program hands in; each call goes to the handler, or gives the return type's default.</summary>
        internal class Given<T> : RealProxy
        {
            private readonly Func<IMethodCallMessage, object> _handler;
            private Given(Func<IMethodCallMessage, object> handler) : base(typeof(T)) { _handler = handler; }
            public static T Make(Func<IMethodCallMessage, object> handler = null) => (T)new Given<T>(handler).GetTransparentProxy();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var type = (call.MethodBase as MethodInfo)?.ReturnType;
                var result = _handler?.Invoke(call) ?? (type != null && type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>A participant's end of the socket: the 76-byte frames of TcpMessageSender, read on a thread of its own.</summary>
        private class Participant : IDisposable
        {
            public readonly TcpClient Tcp = new TcpClient();
            public SslStream Tls;
            public readonly BlockingCollection<Message> Inbox = new BlockingCollection<Message>();
            public Action<Message> Client;
            public Guid Id;
            public readonly ManualResetEventSlim Closed = new ManualResetEventSlim();

            public void Send(Message message)
            {
                lock (this) Frames.Write(Tls, message);
            }

            public void StartReading() => new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var message = Frames.Read(Tls);
                        Client?.Invoke(message);
                        Inbox.Add(message);
                    }
                }
                catch (Exception)
                {
                    Closed.Set();
                }
            }) { IsBackground = true }.Start();

            /// <summary>The next frame of the given type; frames of other types are passed over.</summary>
            public T Next<T>(int dataType, ICommandSerializer serializer)
            {
                while (Inbox.TryTake(out var message, TimeSpan.FromSeconds(20)))
                    if (message.DataType == dataType)
                        return serializer.Deserialize<T>(message.Data);
                throw new TimeoutException($"No frame of type {dataType}");
            }

            public void Dispose() => Tcp.Close();
        }

        private static readonly ICommandSerializer Serializer = new JsonCommandSerializer();
        private static readonly Lazy<ClientCommandManager> ClientCommands = new Lazy<ClientCommandManager>(() => new ClientCommandManager());

        private readonly HubTcpUserConnectionTests.ListLog Log = new HubTcpUserConnectionTests.ListLog();
        private readonly TcpListenerHelper _listener = new TcpListenerHelper(0);
        private readonly HubQueueMessageRouter _router = new HubQueueMessageRouter(new MessageBreakerHelper(65535));
        private readonly List<HubTcpUserConnection> _connections = new List<HubTcpUserConnection>();
        private readonly BlockingCollection<Message> _hubReceived = new BlockingCollection<Message>();
        private readonly List<Participant> _participants = new List<Participant>();
        private readonly Collection<Guid> _reconnectIds = new Collection<Guid>();
        private readonly ClientCoreRuntimeContext _client = ClientCoreRuntimeContext.Instance;
        private readonly HubCoreRuntimeContext _hub = HubCoreRuntimeContext.Instance;

        public HostedSessionTests()
        {
            // SlowInitialize's wiring of the hub context, less the client display manager.
            var ranger = Given<IRangerService>.Make(call => call.MethodName == nameof(IRangerService.VerifyUser) ? (object)VerificationProvider.Email : null);
            _hub.LogManager = Log;
            _hub.TelemetryManager = Given<ITelemetryManager>.Make();
            _hub.RangerService = ranger;
            _hub.CommandSerializer = Serializer;
            _hub.MeetingManager = new HubMeetingManager(ranger, Log);
            _hub.ModerationManager = new HubModerationManager(ranger, _hub);
            _hub.SessionContext = new HubSessionContext(Log);
            _hub.CommandManager = new HubCommandManager(Serializer);
            _hub.MessageRouter = _router;
            _hub.MessageSender = _router;
            _hub.DispatcherHelper = new StubDispatcherHelper();
            _hub.TimerHelperFactory = new TimerHelperFactory();
            _hub.FeatureModuleManager = Given<IHubFeatureModuleManager>.Make();
            _hub.ConnectionManager = Given<IHubConnectionManager>.Make(call =>
            {
                if (call.MethodName != nameof(IHubConnectionManager.DisconnectUser)) return null;
                var connection = _connections.FirstOrDefault(x => x.UserInfo.Id == (Guid)call.InArgs[0]);
                connection?.Disconnect();
                return connection != null;
            });
            _hub.SessionContext.UserUpdated += _hub.CommandManager.OnUserInfoChanged;
            var myHubInfo = HubSessionContext.CreateMyHubInfo();
            _hub.SessionContext.UpdateMyHubInfo(myHubInfo);
            _hub.SessionContext.Hubs.Add(myHubInfo);
            _hub.SessionContext.ModerationMode = ModerationMode.FirstToPromote;
            var p2p = PeerToPeerManager.Instance;
            p2p.LogManager = Log;
            p2p.CommandSerializer = Serializer;
            p2p.SessionContext = _hub.SessionContext;
            p2p.CommandManager = _hub.CommandManager;
            p2p.MessageRouter = _router;
            p2p.MessageSender = _router;
            p2p.ConnectionManager = _hub.ConnectionManager;
            _client.PeerToPeerManager = Given<IPeerToPeerManager>.Make(call => call.MethodName == "get_" + nameof(IPeerToPeerManager.IsPeerToPeerStartUiBeingShown) ? (object)true : null);

            // The connection manager's part: what the router gives out goes to one participant or to all.
            _router.MessageAvailable += (sender, args) =>
            {
                var message = _router.NextAvailableMessage;
                if (message == null) return;
                foreach (var connection in _connections.ToArray())
                    if (message.TargetId == MessageConstants.TargetBroadcastId || message.TargetId == connection.UserInfo.Id)
                        connection.SendMessage(message);
            };
            _listener.Start();
        }

        public void Dispose()
        {
            foreach (var participant in _participants) participant.Dispose();
            foreach (var connection in _connections.ToArray()) connection.Disconnect();
            _listener.Stop();
        }

        /// <summary>
        /// A participant connects, is admitted with the PIN and announced to the session; with a client core it also
        /// asks for the session context once its connection is ready, as the client's connection manager has it do.
        /// </summary>
        private Participant Join(string name, bool withClientCore = false)
        {
            var participant = new Participant();
            _participants.Add(participant);
            var accept = _listener.BeginAcceptTcpClient(null, null);
            participant.Tcp.Connect(IPAddress.Loopback, _listener.GetTcpListenerPort());
            var accepted = _listener.EndAcceptTcpClient(accept);

            var certificate = HubTcpUserConnectionTests.Certificate.Value;
            var hubStream = new SslStream(accepted.GetStream());
            var hubAuthentication = Task.Run(() => hubStream.AuthenticateAsServer(certificate.Certificate, false, Network.GetSslProtocols(), false));
            participant.Tls = new SslStream(participant.Tcp.GetStream(), false, (sender, cert, chain, errors) =>
                cert.GetCertHashString() == certificate.Certificate.GetCertHashString());
            participant.Tls.AuthenticateAsClient("localhost");
            hubAuthentication.Wait();

            var connection = new HubTcpUserConnection(
                new AlrovelTlsClient(hubStream, accepted.Client.RemoteEndPoint, accepted.Client.LocalEndPoint, certificate.GetAlrovelCertHashString()),
                new TcpMessageSenderFactory(), _hub, _hub.TimerHelperFactory, new BackOffChecker(), _hub.RangerService, Log)
            {
                Pin = "123456",
                ReconnectIds = _reconnectIds,
                IsPeerToPeer = true,
                Version = _hub.SessionContext.MyHubInfo.AlrovelVersion
            };
            var ready = new ManualResetEventSlim();
            connection.MessageReceived += (sender, args) =>
            {
                _hubReceived.Add(args.Message);
                _hub.CommandManager.MessageReceived(args.Message);
            };
            connection.ConnectionReady += (sender, args) =>
            {
                lock (_connections) _connections.Add(connection);
                _hub.SessionContext.AddUser(args.UserConnection.UserInfo);
                _router.TryEnqueueMessage(new UserAdded(Serializer) { UserInfo = args.UserConnection.UserInfo }.ToMessage());
                ready.Set();
            };
            connection.ConnectionLost += (sender, args) =>
            {
                lock (_connections) _connections.Remove(connection);
                _hub.SessionContext.RemoveUser(args.UserConnection.UserInfo.Id);
                _router.TryEnqueueMessage(new UserRemoved(Serializer) { UserId = args.UserConnection.UserInfo.Id }.ToMessage());
            };

            if (withClientCore)
            {
                _client.LogManager = Log;
                _client.CommandSerializer = Serializer;
                _client.SessionContext = new ClientSessionContext(Given<IActiveDirectoryHelper>.Make(), Log);
                _client.ModerationManager = new ClientModerationManager();
                _client.ConnectionManager = Given<IClientConnectionManager>.Make();
                _client.MessageRouter = Given<IClientMessageRouter>.Make(call =>
                {
                    if (call.MethodName != nameof(IClientMessageRouter.TryEnqueueMessage)) return null;
                    participant.Send((Message)call.InArgs[0]);
                    return true;
                });
                _client.CommandManager = ClientCommands.Value;
                participant.Client = message => ClientCommands.Value.MessageReceived(message);
            }
            participant.StartReading();

            participant.Send(new AuthorizationRequest(Serializer) { AuthorizationToken = "123456", AuthorizationTokenType = AuthorizationTokenType.Pin }.ToMessage());
            participant.Id = participant.Next<AuthorizationResponse>((int)MessageIdentificationKeyCore.AuthorizationResponse, Serializer).UniqueId;
            participant.Send(new UserSetupRequest(Serializer) { Username = name, Email = name.ToLower() + "@example.org", Version = "4.1.0" }.ToMessage());
            Assert.True(participant.Next<UserSetupResponse>((int)MessageIdentificationKeyCore.UserSetupResponse, Serializer).Success);
            Assert.True(ready.Wait(TimeSpan.FromSeconds(20)));

            if (withClientCore)
            {
                var me = new UserInfo { Id = participant.Id, Name = name };
                ((ClientSessionContext)_client.SessionContext).SetMyUserInfoForUnitTest(me);
                _client.CommandManager.OnConnectionReady(this, me);
            }
            return participant;
        }

        /// <summary>The users as they are now; the receivers change the list under its lock.</summary>
        private static UserInfo[] Snapshot(Collection<UserInfo> users)
        {
            lock (users) return users.ToArray();
        }

        private static void Eventually(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++) Thread.Sleep(100);
            Assert.True(condition());
        }

        [Fact]
        public void TheClientAppliesTheSessionContextAndTheUsersAddedToIt()
        {
            var ann = Join("Ann", withClientCore: true);
            // Ann's own UserAdded may come before the session context; the moderation mode comes only with the latter.
            Eventually(() => _client.SessionContext.ModerationMode == ModerationMode.FirstToPromote);
            Assert.Contains(Snapshot(_client.SessionContext.Users), x => x.Id == ann.Id);
            Assert.Equal(LockStatus.Unlocked, _client.SessionContext.LockStatus);
            Assert.Equal("Ann", _client.SessionContext.MyUserInfo.Name);

            var bob = Join("Bob");
            Eventually(() => Snapshot(_client.SessionContext.Users).Any(x => x.Id == bob.Id && x.Name == "Bob"));
            Assert.Empty(Log.Exceptions);
        }
        [Fact]
        public void AParticipantLocksAndUnlocksTheSessionDropsAnotherAndGetsATakeOverToken()
        {
            var ann = Join("Ann", withClientCore: true);
            var bob = Join("Bob");
            Eventually(() => Snapshot(_client.SessionContext.Users).Length == 2);

            ann.Send(new RequestLock(Serializer).ToMessage());
            Assert.Equal(LockStatus.Locked, bob.Next<LockStatusResponse>(CommandCoreTypes.LockStatusResponse, Serializer).LockStatusId);
            Assert.Equal(LockStatus.Locked, _hub.SessionContext.LockStatus);
            Eventually(() => _client.SessionContext.LockStatus == LockStatus.Locked);
            ann.Send(new RequestUnlock(Serializer).ToMessage());
            Assert.Equal(LockStatus.Unlocked, bob.Next<LockStatusResponse>(CommandCoreTypes.LockStatusResponse, Serializer).LockStatusId);
            Eventually(() => _client.SessionContext.LockStatus == LockStatus.Unlocked);

            ann.Send(new DropUserRequest(Serializer) { ReasonId = DropUserRequestReason.DropUser, UserId = Guid.NewGuid() }.ToMessage());
            Assert.Equal(DropUserResponseStatus.UserIdNotFound, ann.Next<DropUserResponse>(CommandCoreTypes.DropUserResponse, Serializer).StatusId);
            ann.Send(new DropUserRequest(Serializer) { ReasonId = DropUserRequestReason.DropUser, UserId = bob.Id }.ToMessage());
            Assert.Equal(bob.Id, bob.Next<DropUserRequest>((int)MessageIdentificationKeyCore.DropUserRequest, Serializer).UserId);
            Assert.True(bob.Closed.Wait(TimeSpan.FromSeconds(20)));
            Assert.Equal(DropUserResponseStatus.Success, ann.Next<DropUserResponse>(CommandCoreTypes.DropUserResponse, Serializer).StatusId);
            Eventually(() => Snapshot(_client.SessionContext.Users).All(x => x.Id != bob.Id) && Snapshot(_hub.SessionContext.Users).All(x => x.Id != bob.Id));

            ann.Send(new TakeOverTokenRequest(Serializer).ToMessage());
            var takeOver = ann.Next<TakeOverTokenResponse>(CommandCoreTypes.TakeOverTokenResponse, Serializer);
            Assert.True(takeOver.Success);
            Assert.NotEqual(Guid.Empty, takeOver.Token.Token);
            Assert.InRange(takeOver.Token.UtcExpirationDate, DateTime.UtcNow.AddSeconds(50), DateTime.UtcNow.AddSeconds(61));
            Assert.False(PeerToPeerManager.Instance.TakeOverPresenters(Guid.NewGuid()));
        }

        /// <summary>
        /// The P2P receivers do not take PromoteMeToModeratorRequest, and the hub's own receivers need the hub display
        /// manager (WPF) to start; the request the client sends is handed to HubModerationManager as
        /// RequestPromoteMeToModeratorReceiver does.
        /// </summary>
        [Fact]
        public void AParticipantIsPromotedToModeratorPerTheSessionsModerationMode()
        {
            var ann = Join("Ann", withClientCore: true);
            var bob = Join("Bob");
            Eventually(() => _client.SessionContext.ModerationMode == ModerationMode.FirstToPromote && Snapshot(_client.SessionContext.Users).Length == 2);
            var moderation = _hub.ModerationManager;
            Assert.True(moderation.IsFeatureAuthorized(bob.Id, Features.LockSession));

            _client.ModerationManager.RequestBecomeModerator("ann@example.org", null);
            var request = _hubReceived.GetConsumingEnumerable().First(x => x.DataType == CommandCoreTypes.PromoteToModeratorRequest);
            Assert.Equal(ann.Id, request.SourceId);
            var result = moderation.PromoteMeToModerator(request.SourceId, null, Serializer.Deserialize<PromoteToModeratorRequest>(request.Data).Email, out var promoted);
            Assert.True(result.Success);
            Assert.Equal(ModerationRole.Moderator, promoted.ModeratorRole);
            // The others are now attendees, and the participants learn the new roles.
            Eventually(() => _client.SessionContext.MyUserInfo.ModeratorRole == ModerationRole.Moderator
                             && Snapshot(_client.SessionContext.Users).Single(x => x.Id == bob.Id).ModeratorRole == ModerationRole.Attendee);
            Assert.False(moderation.PromoteMeToModerator(bob.Id, null, "bob@example.org", out _).Success);
            Assert.False(moderation.IsFeatureAuthorized(bob.Id, Features.DropUser));
            Assert.False(moderation.IsFeatureAuthorized(Guid.NewGuid(), Features.RemoteView));
            Assert.True(moderation.IsFeatureAuthorized(ann.Id, Features.TakeOver));

            // Only a moderator changes roles, never its own.
            Assert.Equal(RoleResultStatus.None, moderation.PromoteUserToRole(bob.Id, ann.Id, ModerationRole.Attendee).Status);
            Assert.Equal(RoleResultStatus.NotAuthorized, moderation.PromoteUserToRole(ann.Id, ann.Id, ModerationRole.Attendee).Status);
            Assert.True(moderation.PromoteUserToRole(ann.Id, bob.Id, ModerationRole.Presenter).Success);
            Assert.True(moderation.IsFeatureAuthorized(bob.Id, Features.TakeOver));
            Assert.False(moderation.IsFeatureAuthorized(bob.Id, Features.LockSession));

            // Without moderation nobody asks, and everyone may do everything.
            _hub.SessionContext.ModerationMode = ModerationMode.NoModerators;
            _client.SessionContext.ModerationMode = ModerationMode.NoModerators;
            _client.ModerationManager.RequestBecomeModerator("ann@example.org", null);
            ann.Send(new HeartBeatRequest(Serializer) { TimestampUtc = 1 }.ToMessage());
            Assert.Equal((int)MessageIdentificationKeyCore.HeartBeatRequest, _hubReceived.Take().DataType);
            Assert.True(moderation.IsFeatureAuthorized(bob.Id, Features.LockSession));
            Assert.False(moderation.PromoteMeToModerator(bob.Id, null, "bob@example.org", out _).Success);
        }
    }
}
