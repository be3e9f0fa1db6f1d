using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.MessageBreaker;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.Command;
using Intel.Alrovel.Windows.Core.Command.Connection;
using Intel.Alrovel.Windows.Core.Command.Connection.Commands;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Connection;
using Intel.Alrovel.Windows.Core.Connection.Hub;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Utils;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace Core.Tests
{
    /// <summary>
    /// The hub's side of a participant's connection over loopback TLS: the test plays the client
    /// with a raw socket and the 76-byte frames.
    /// </summary>
    public class HubTcpUserConnectionTests : IDisposable
    {
        internal class ListLog : ILoggingManager
        {
            public readonly List<string> Exceptions = new List<string>();
            public void LogMessage(LogLevel severity, string source, string message, DateTime timestamp) { }
            public void LogMessage(LogLevel severity, string source, string message) { }
            public void LogException(string source, string message, Exception ex) => Exceptions.Add(message + ": " + ex);
        }

        // The server's answer to VerifyUser; no other member of the server is called.
        private class RangerAnswer : RealProxy
        {
            public RangerAnswer() : base(typeof(IRangerService)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                Assert.Equal(nameof(IRangerService.VerifyUser), call.MethodName);
                return new ReturnMessage(VerificationProvider.Email, null, 0, call.LogicalCallContext, call);
            }
        }

        internal static readonly Lazy<X509Certificate2Helper> Certificate = new Lazy<X509Certificate2Helper>(CreateCertificate);

        private readonly ICommandSerializer _serializer = new JsonCommandSerializer();
        private readonly ListLog _log = new ListLog();
        private readonly HubCoreRuntimeContext _context;
        private readonly TcpListenerHelper _listener = new TcpListenerHelper(0);
        private readonly TcpClient _client = new TcpClient();
        private readonly SslStream _clientStream;
        private readonly HubTcpUserConnection _connection;

        public HubTcpUserConnectionTests()
        {
            _context = new HubCoreRuntimeContext { CommandSerializer = _serializer, SessionContext = new HubSessionContext(_log) };
            _context.SessionContext.UpdateMyHubInfo(HubSessionContext.CreateMyHubInfo());

            _listener.Start();
            var accept = _listener.BeginAcceptTcpClient(null, null);
            _client.Connect(IPAddress.Loopback, _listener.GetTcpListenerPort());
            _client.ReceiveTimeout = 20000;
            var accepted = _listener.EndAcceptTcpClient(accept);

            var hubStream = new SslStream(accepted.GetStream());
            var hubAuthentication = Task.Run(() => hubStream.AuthenticateAsServer(Certificate.Value.Certificate, false, Network.GetSslProtocols(), false));
            _clientStream = new SslStream(_client.GetStream(), false, (sender, certificate, chain, errors) =>
                certificate.GetCertHashString() == Certificate.Value.Certificate.GetCertHashString());
            _clientStream.AuthenticateAsClient("localhost");
            hubAuthentication.Wait();

            _connection = new HubTcpUserConnection(
                new AlrovelTlsClient(hubStream, accepted.Client.RemoteEndPoint, accepted.Client.LocalEndPoint, Certificate.Value.GetAlrovelCertHashString()),
                new TcpMessageSenderFactory(), _context, new TimerHelperFactory(), new BackOffChecker(),
                (IRangerService)new RangerAnswer().GetTransparentProxy(), _log)
            {
                Pin = "123456",
                ReconnectIds = new Collection<Guid>()
            };
        }

        public void Dispose()
        {
            _client.Close();
            _connection.Disconnect();
            _listener.Stop();
        }

        [Fact]
        public void ParticipantIsAdmittedAndALargeCommandCrossesSplitAndJoined()
        {
            var ready = new ManualResetEventSlim();
            _connection.ConnectionReady += (sender, args) => ready.Set();
            // The hub joins what arrives the way its frame receiver does, then relays the frame
            // back through its router, which splits it again.
            var hubJoiner = new MessageBreakerHelper(65535);
            var router = new HubQueueMessageRouter(new MessageBreakerHelper(65535));
            router.MessageAvailable += (sender, args) => _connection.SendMessage(router.NextAvailableMessage);
            hubJoiner.CompleteMessage += (sender, message) =>
            {
                if (message.DataType == (int)MessageIdentificationKeyCore.HeartBeatRequest) return;
                message.TargetId = message.SourceId;
                router.TryBreakAndEnqueueMessage(message, out _);
            };
            _connection.MessageReceived += (sender, args) => hubJoiner.IncomingNewMessage(args.Message);

            Send(new AuthorizationRequest(_serializer) { AuthorizationToken = "123456", AuthorizationTokenType = AuthorizationTokenType.Pin }.ToMessage());
            var authorization = _serializer.Deserialize<AuthorizationResponse>(Receive((int)MessageIdentificationKeyCore.AuthorizationResponse).Data);
            Assert.Equal(AuthenticationStatus.Authenticated, authorization.AuthenticationStatus);
            Assert.Equal(_connection.UserInfo.Id, authorization.UniqueId);
            Assert.NotEqual(Guid.Empty, authorization.ReconnectId);
            Assert.Equal(_context.SessionContext.MyHubInfo.Name, authorization.HostName);

            Send(new UserSetupRequest(_serializer) { Username = "Ann", Email = "ann@example.org", Version = "4.1.0" }.ToMessage());
            var setup = _serializer.Deserialize<UserSetupResponse>(Receive((int)MessageIdentificationKeyCore.UserSetupResponse).Data);
            Assert.True(setup.Success);
            Assert.Equal("Ann", setup.UserInfo.Name);
            Assert.Equal(VerificationProvider.Email, setup.UserInfo.VerificationProvider);
            Assert.True(ready.Wait(TimeSpan.FromSeconds(20)));

            var frame = new byte[150000];
            new Random(7).NextBytes(frame);
            var chunks = new MessageBreakerHelper(65535).BreakMessage(
                new DesktopFrameResponseCommand(_serializer) { Frame = frame, RequesterUserId = Guid.NewGuid(), TargetUserId = Guid.NewGuid() }.ToMessage());
            Assert.Equal(4, chunks.Count);
            Send(chunks[0]);
            // A heartbeat of the same participant between two chunks must not cut the frame.
            Send(new HeartBeatRequest(_serializer) { TimestampUtc = 1 }.ToMessage());
            foreach (var chunk in chunks.Skip(1))
                Send(chunk);

            var clientJoiner = new MessageBreakerHelper(65535);
            Message joined = null;
            clientJoiner.CompleteMessage += (sender, message) => joined = message;
            while (joined == null)
                clientJoiner.IncomingNewMessage(Receive(null));

            Assert.Equal(_connection.UserInfo.Id, joined.TargetId);
            Assert.Equal(frame, DesktopFrameResponseCommand.FormByteArray(joined.Data, _serializer).Frame);
            Assert.Empty(_log.Exceptions);
        }

        [Fact]
        public void OnlyTheRightPinOrAKnownReconnectIdGetsInAndALockedSessionAsksForAReset()
        {
            var ready = false;
            _connection.ConnectionReady += (sender, args) => ready = true;
            var knownReconnectId = Guid.NewGuid();
            _connection.ReconnectIds.Add(knownReconnectId);

            Assert.Equal(AuthenticationStatus.DeniedAccess, Authorize(new AuthorizationRequest(_serializer) { AuthorizationToken = "654321" }));
            Send(new UserSetupRequest(_serializer) { Username = "Eve" }.ToMessage());
            Assert.False(_serializer.Deserialize<UserSetupResponse>(Receive((int)MessageIdentificationKeyCore.UserSetupResponse).Data).Success);
            // The PIN alone does not do for a request that also names a meeting the hub is not in.
            Assert.Equal(AuthenticationStatus.DeniedAccess, Authorize(new AuthorizationRequest(_serializer)
                { AuthorizationToken = "123456", AuthorizationTokenType = AuthorizationTokenType.PinAndMeetingId, MeetingId = "M1" }));

            Assert.Equal(AuthenticationStatus.Authenticated, Authorize(new AuthorizationRequest(_serializer) { ReconnectId = knownReconnectId }));

            _context.SessionContext.LockStatus = LockStatus.Locked;
            Assert.Equal(AuthenticationStatus.WaitingForUserAction, Authorize(new AuthorizationRequest(_serializer) { AuthorizationToken = "123456" }));
            Assert.Equal(AuthenticationStatus.Authenticated, Authorize(new AuthorizationRequest(_serializer) { AuthorizationToken = "123456", ResetSession = true }));
            Assert.True(_connection.IsResetSession);
            Assert.Contains(_connection.ConnectionContext.ConnectionKeys, key => key.Key == "ResetSession" && key.Value == "1");
            Assert.False(ready);
        }

        private AuthenticationStatus Authorize(AuthorizationRequest request)
        {
            Send(request.ToMessage());
            return _serializer.Deserialize<AuthorizationResponse>(Receive((int)MessageIdentificationKeyCore.AuthorizationResponse).Data).AuthenticationStatus;
        }

        private void Send(Message message) => Frames.Write(_clientStream, message);

        /// <summary>
        /// Reads the next frame, skipping frames of other types when a type is given.
        /// </summary>
        private Message Receive(int? dataType)
        {
            while (true)
            {
                var message = Frames.Read(_clientStream);
                if (dataType == null || message.DataType == dataType)
                    return message;
            }
        }

        /// <summary>
        /// A self-signed certificate loaded from PKCS#12, the form Mono can load with its key.
        /// </summary>
        private static X509Certificate2Helper CreateCertificate()
        {
            var keyPairGenerator = new RsaKeyPairGenerator();
            keyPairGenerator.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            var keyPair = keyPairGenerator.GenerateKeyPair();
            var generator = new X509V3CertificateGenerator();
            var name = new X509Name("CN=localhost");
            generator.SetSubjectDN(name);
            generator.SetIssuerDN(name);
            generator.SetSerialNumber(BigInteger.One);
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
            generator.SetPublicKey(keyPair.Public);
            var certificate = generator.Generate(new Asn1SignatureFactory("SHA256WithRSA", keyPair.Private));

            var store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("hub", new AsymmetricKeyEntry(keyPair.Private), new[] { new X509CertificateEntry(certificate) });
            using (var pfx = new MemoryStream())
            {
                store.Save(pfx, "test".ToCharArray(), new SecureRandom());
                return new X509Certificate2Helper(new X509Certificate2(pfx.ToArray(), "test", X509KeyStorageFlags.Exportable));
            }
        }
    }
}
