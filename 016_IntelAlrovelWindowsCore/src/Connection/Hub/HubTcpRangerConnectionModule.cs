using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Utilities.Wrappers;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Utils;

namespace Intel.Alrovel.Windows.Core.Connection.Hub
{
    /// <summary>
    /// The hub's connection module: it listens on the configured ListenPort (0 lets the system
    /// choose), announces port and certificate hash to the server through HubTcpRangerPinRequester,
    /// renews the PIN when the server says, and turns each accepted TLS socket into a
    /// HubTcpUserConnection whose events it raises as its own.
    /// </summary>
    public class HubTcpRangerConnectionModule : IHubCoreConnectionModule, IShouldPinChangeProvider
    {
        private readonly ITcpMessageSenderFactory _tcpMessageSenderFactory;
        private readonly ILoggingManager _loggingManager;
        private readonly ITcpListenerWrapperProvider _tcpListenerWrapperProvider;

        private ITcpListenerWrapper _tcpListener;
        private X509Certificate2Helper _certificate;
        private HubTcpRangerPinRequester _pinRequester;
        private ITimerHelper _pinTimer;
        private bool _isStarted;

        public HubTcpRangerConnectionModule(IRangerService rangerService,
                                            ITcpMessageSenderFactory tcpMessageSenderFactory,
                                            ILoggingManager loggingManager,
                                            ITcpListenerWrapperProvider tcpListenerWrapperProvider)
        {
            RangerService = rangerService ?? throw new ArgumentNullException(nameof(rangerService));
            _tcpMessageSenderFactory = tcpMessageSenderFactory ?? throw new ArgumentNullException(nameof(tcpMessageSenderFactory));
            _loggingManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));
            _tcpListenerWrapperProvider = tcpListenerWrapperProvider ?? throw new ArgumentNullException(nameof(tcpListenerWrapperProvider));
            HubConnections = new Collection<IUserConnection>();
            ClientConnections = new Collection<IUserConnection>();
            ReconnectIds = new Collection<Guid>();
        }

        public event EventHandler<IUserConnectionEventArgs> ConnectionReady;
        public event EventHandler<IMessageReceivedArgs> MessageReceived;
        public event EventHandler<IUserConnectionEventArgs> ConnectionLost;
        public event EventHandler<KeyValuePair> PropertyUpdated;

        public Collection<IUserConnection> HubConnections { get; set; }
        public Collection<IUserConnection> ClientConnections { get; set; }
        public Guid Id { get; } = new Guid("5A0E7D4C-2B61-4C1B-9F0A-6D7C3E8B1F24");
        public string Name => nameof(HubTcpRangerConnectionModule);
        public string Description => "Participants connect over TCP and TLS with the PIN the server assigns";
        public bool ModuleSuccessfullyStarted { get; private set; }
        public IRangerService RangerService { get; set; }
        public ICommandSerializer CommandSerializer { get; set; }
        public Collection<Guid> ReconnectIds { get; set; }
        public string Pin { get; private set; }
        public int TcpPort { get; private set; }

        private string HubName { get; set; }

        public void Start()
        {
            if (_isStarted) return;
            try
            {
                var context = HubCoreRuntimeContext.Instance;
                _certificate = (X509Certificate2Helper)new CryptoCertificateHelper().CreateSslCertificateImplementation(context);

                _tcpListener = _tcpListenerWrapperProvider.Create(new IPEndPoint(IPAddress.Any,
                    (int)CommonProcedures.GetHubConfigurationLongPropertyValue("ListenPort")));
                _tcpListener.Start();
                TcpPort = ((IPEndPoint)_tcpListener.LocalEndpoint).Port;
                _isStarted = true;
                _tcpListener.BeginAcceptTcpClient(OnAcceptTcpClient, null);
                _loggingManager.LogMessage(LogLevel.Info, GetType().Name, $"Listening in port {TcpPort}");

                _pinRequester = new HubTcpRangerPinRequester(
                    new HubTcpRangerConnectionBodyParameters(TcpPort, _certificate.GetAlrovelCertHashString(),
                        _certificate.GetAlrovelCertSignatureAlgorithm().ToString()),
                    _loggingManager, RangerService, context.Network, this, context, context.RegistryKeyHelper);
                _pinRequester.PinReceived += OnPinReceived;
                _pinTimer = context.TimerHelperFactory.Create();
                _pinTimer.Elapsed += (sender, args) =>
                {
                    _pinTimer.Stop();
                    _pinRequester.BeginRequestPin();
                };
                _pinRequester.BeginRequestPin();
                ModuleSuccessfullyStarted = true;
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "At Start", ex);
                ModuleSuccessfullyStarted = false;
            }
        }

        /// <summary>
        /// The listener wrapper cannot be closed; once stopped, the module closes any socket it
        /// still accepts and begins no further accept.
        /// </summary>
        public void Stop()
        {
            _isStarted = false;
            ModuleSuccessfullyStarted = false;
            _pinTimer?.Stop();
            DisconnectConnections();
        }

        public void DisconnectConnections()
        {
            IUserConnection[] connections;
            lock (ClientConnections)
            {
                connections = ClientConnections.Concat(HubConnections).ToArray();
            }

            foreach (var connection in connections)
            {
                connection.Disconnect();
            }
        }

        /// <summary>
        /// This module needs no custom connection properties.
        /// </summary>
        public void ConnectionPropertiesReceived(Collection<KeyValuePair> connectionProperties)
        {
        }

        public void SessionStarted()
        {
        }

        /// <summary>
        /// Reconnect ids end with the session; a PIN that must not change during a meeting is
        /// renewed as soon as the meeting is over.
        /// </summary>
        public void SessionEnded()
        {
            lock (ReconnectIds)
            {
                ReconnectIds.Clear();
            }

            if (_isStarted && !CommonProcedures.GetHubConfigurationBooleanPropertyValue("IsPinChangedDuringMeeting"))
            {
                _pinTimer.Stop();
                _pinRequester.BeginRequestPin();
            }
        }

        public void UpdateProperties()
        {
            PropertyUpdated?.Invoke(this, new KeyValuePair("Pin", Pin ?? string.Empty));
        }

        public void NetworkStatusIsGood()
        {
        }

        public void NetworkStatusIsOk()
        {
        }

        public void NetworkStatusIsPoor()
        {
        }

        public void SetHubNameConnection(string hubName)
        {
            HubName = hubName;
            lock (ClientConnections)
            {
                foreach (var connection in ClientConnections.OfType<IHubTcpUserConnection>())
                {
                    connection.HostName = hubName;
                }
            }
        }

        public void ClearHubNameConnection()
        {
            SetHubNameConnection(null);
        }

        /// <summary>
        /// The PIN may change while users are connected only when IsPinChangedDuringMeeting is set.
        /// </summary>
        public bool ShouldRenewCurrentPin()
        {
            return CommonProcedures.GetHubConfigurationBooleanPropertyValue("IsPinChangedDuringMeeting") || ClientConnections.Count == 0;
        }

        private void OnPinReceived(object sender, PinChangedArgs pinChangedArgs)
        {
            if (pinChangedArgs.Pin != Pin)
            {
                Pin = pinChangedArgs.Pin;
                lock (ClientConnections)
                {
                    foreach (var connection in ClientConnections.OfType<TcpUserConnection>())
                    {
                        connection.Pin = Pin;
                    }
                }

                UpdateProperties();
            }

            if (_isStarted)
            {
                // A zero expiration time would be an invalid timer interval.
                _pinTimer.Interval = Math.Max(pinChangedArgs.Span.TotalMilliseconds, 100);
                _pinTimer.Start();
            }
        }

        private void OnAcceptTcpClient(IAsyncResult ar)
        {
            try
            {
                var client = _tcpListener.EndAcceptTcpClient(ar);
                if (!_isStarted)
                {
                    client.Close();
                    return;
                }

                _tcpListener.BeginAcceptTcpClient(OnAcceptTcpClient, null);
                var acceptThread = ThreadManager.Instance.CreateThread(AcceptSocketThread, "HubTcpRangerConnectionModule accept");
                acceptThread.Start(client);
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "At OnAcceptTcpClient", ex);
            }
        }

        /// <summary>
        /// Runs the blocking TLS handshake on its own thread; a socket that fails it is closed.
        /// </summary>
        private void AcceptSocketThread(object state)
        {
            var client = (ITcpClientWrapper)state;
            try
            {
                var sslStreamWrapper = client.GetSslStreamWrapper();
                sslStreamWrapper.AuthenticateAsServer(_certificate.Certificate, false, Network.GetSslProtocols(), false);

                var context = HubCoreRuntimeContext.Instance;
                var userConnection = new HubTcpUserConnection(
                    new AlrovelTlsClient(sslStreamWrapper, client.RemoteEndPoint, client.LocalEndPoint, _certificate.GetAlrovelCertHashString()),
                    _tcpMessageSenderFactory, context, context.TimerHelperFactory, new BackOffChecker(), RangerService, _loggingManager)
                {
                    Pin = Pin,
                    MeetingId = context.MeetingManager?.GetMeetingAssigned(),
                    ReconnectIds = ReconnectIds,
                    HostName = HubName,
                    Version = context.SessionContext?.MyHubInfo?.AlrovelVersion
                };
                userConnection.MessageReceived += (sender, args) => MessageReceived?.Invoke(this, args);
                userConnection.ConnectionReady += OnConnectionReady;
                userConnection.ConnectionLost += OnConnectionLost;
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "At AcceptSocketThread", ex);
                client.Close();
            }
        }

        private void OnConnectionReady(object sender, IUserConnectionEventArgs args)
        {
            lock (ClientConnections)
            {
                lock (ReconnectIds)
                {
                    if (!ReconnectIds.Contains(args.UserConnection.ReconnectId))
                        ReconnectIds.Add(args.UserConnection.ReconnectId);
                }

                ClientConnections.Add(args.UserConnection);
            }

            ConnectionReady?.Invoke(this, args);
        }

        private void OnConnectionLost(object sender, IUserConnectionEventArgs args)
        {
            lock (ClientConnections)
            {
                ClientConnections.Remove(args.UserConnection);
            }

            ConnectionLost?.Invoke(this, args);
        }
    }
}
