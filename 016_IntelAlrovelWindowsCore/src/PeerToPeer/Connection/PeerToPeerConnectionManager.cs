/*
 * Hosts a peer-to-peer session: it gets a PIN from the ranger service, listens for TLS connections
 * on a TCP port, and turns each accepted socket into a user connection that joins the hub session.
 * Start builds the PIN view, starts the listener, publishes the port in the registry and requests
 * a PIN; a timer then asks for the PIN again at the interval the ranger returns. Accepted
 * connections report ready or lost through events, which add or remove session users, begin or
 * finish the session and enqueue UserAdded or UserRemoved messages. Outgoing router messages are
 * handled locally, broadcast, or sent to one connection by target id, while incoming ones are
 * dispatched on new threads. The timer, accept threads and connection events share State,
 * PinAssigned, ReconnectIds and ReconnectIdRoles under several separate locks.
 */
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Display.Client;
using Intel.Alrovel.Common.Extensions;
using Intel.Alrovel.Common.Kpi;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Notification;
using Intel.Alrovel.UiControls.Hub.Connection;
using Intel.Alrovel.UiControls.Lang;
using Intel.Alrovel.Utilities.Extension;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Connection;
using Intel.Alrovel.Windows.Core.Connection.Hub;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Timers;
using Microsoft.Win32;
using RegistryHelper = Intel.Alrovel.Windows.Core.Registry.RegistryHelper;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Connection
{
    /// <summary>
    /// Peer-to-peer implementation of IHubConnectionManager: the host side owns the listener, the
    /// PIN lifecycle and the list of connected clients.
    /// </summary>
    public class PeerToPeerConnectionManager : IHubConnectionManager
    {
        #region Properties
        /// <summary>
        /// Raised by BeginRequestPin with key "Pin" each time a non-null PIN different from the
        /// previous one is received.
        /// </summary>
        public event EventHandler<KeyValuePair> PropertyUpdated;

        /// <summary>
        /// Raised at the end of NewUserConnected, after the user has been added to the session and
        /// UserAdded has been enqueued.
        /// </summary>
        public event EventHandler<UserInfo> UserConnected;

        /// <summary>
        /// Raised at the end of UserConnectionLost, after UserRemoved has been enqueued.
        /// </summary>
        public event EventHandler<UserInfo> UserDisconnected;

        /// <summary>
        /// Raised by BeginSession after a new session id has been assigned.
        /// </summary>
        public event EventHandler StartSession;

        /// <summary>
        /// Raised by FinishSession with null arguments once the session has been unlocked and the
        /// stored PIN deleted.
        /// </summary>
        public event EventHandler EndSession;

        /// <summary>
        /// This event and the two hub events below are raised only from LoadConnectionModules, each
        /// with null arguments.
        /// </summary>
        public event EventHandler<KeyValuePair> ConnectionModulePropertyUpdated;

        public event EventHandler<HubInfo> HubConnected;

        public event EventHandler<HubInfo> HubDisconnected;

        /// <summary>
        /// These ids are compared with Message.TargetId and TargetModuleId to route messages: local
        /// targets stay in process, broadcast targets go to every connection, and the module ids
        /// choose the dispatcher.
        /// </summary>
        private static readonly Guid TargetBroadcastMessageId = MessageConstants.TargetBroadcastId;
        private static readonly Guid TargetLocalMessageId = MessageConstants.TargetLocalhostId;
        private static readonly Guid TargetModuleBroadcastMessageId = MessageConstants.TargetModuleBroadcastId;
        private static readonly Guid TargetModuleCoreMessageId = MessageConstants.CoreId;

        public IRangerService RangerService { get; }
        public IHubPinView HubPinView { get; private set; }
        public IPeerToPeerConnectionManagerPresenter Presenter { get; }
        public ITcpListenerHelper TcpListenerHelper { get; }
        public ICryptoCertificateHelper CryptoCertificateHelper { get; }
        public ITimerHelper RequestPinTimerHelper { get; }
        public ICommandSerializer CommandSerializer { get; set; }
        /// <summary>
        /// Recreated on each Start and passed by reference to every HubTcpUserConnection built
        /// afterwards, so ids added in ConnectionOnConnectionReady and the clear in SessionEnded
        /// are seen by those connections too.
        /// </summary>
        public Collection<Guid> ReconnectIds { get; set; }
        public IX509Certificate2Helper Certificate { get; }
        /// <summary>
        /// Filled by ConnectionOnConnectionReady and emptied by ConnectionOnConnectionLost; the
        /// add, remove, broadcast snapshot and PIN push lock on the collection itself.
        /// </summary>
        public Collection<IUserConnection> HubConnections { get; set; }
        public Collection<IUserConnection> ClientConnections { get; set; }

        /// <summary>
        /// Fixed at true; nothing in this class changes it.
        /// </summary>
        public bool AllowLockedSessionReset { get; } = true;

        /// <summary>
        /// Holds the result of the first BeginRequestPin made in Start; when it is false, Start
        /// throws.
        /// </summary>
        public bool ModuleSuccessfullyStarted { get; private set; }

        /// <summary>
        /// Sent to the ranger as RenewCurrentPIN. Start sets it to true; the timer sets it to true
        /// when IsPinChangingDuringMeeting is set, and otherwise only while no users are connected.
        /// </summary>
        public bool RenewPin { get; set; }

        /// <summary>
        /// Remembers the moderator role per reconnect id, so a user who reconnects with the same id
        /// gets the role back in NewUserConnected. FinishSession clears it.
        /// </summary>
        private Dictionary<Guid, ModerationRole> ReconnectIdRoles { get; }

        /// <summary>
        /// Always false for the peer-to-peer manager.
        /// </summary>
        public bool ResettingSession => false;

        /// <summary>
        /// True from the constructor until Start reads the IsPinChangedDuringPeerToPeer setting.
        /// When false, the PIN is kept while users are connected and FinishSession asks for a new
        /// one at once.
        /// </summary>
        public bool IsPinChangingDuringMeeting { get; set; }

        /// <summary>
        /// True when the session context holds more than one user; computed by
        /// SetHostSessionUsersConnected and reset by SessionEnded.
        /// </summary>
        public bool UsersConnected { get; set; }

        /// <summary>
        /// Last PIN read from the ranger; it stays unchanged when a request fails or returns no PIN
        /// data.
        /// </summary>
        public string PinAssigned { get; set; }

        /// <summary>
        /// Copy of PinAssigned taken at the start of each ranger request, so BeginRequestPin can
        /// tell whether the PIN changed.
        /// </summary>
        public string OldPin { get; set; }

        /// <summary>
        /// Port the running listener reports after Start; it is saved to the registry and sent to
        /// the ranger as listenPort.
        /// </summary>
        public int TcpPort { get; set; }

        /// <summary>
        /// Start and Stop each return early when the state already matches. Late callbacks such as
        /// PinAllocationCallback and StartRequestTimer check for Stop so they do nothing after
        /// shutdown.
        /// </summary>
        public PeerToPeerConnectionModuleState State { get; set; }

        /// <summary>
        /// Rebuilt by every RequestPinFromRanger call that finds an IP address; Start appends the
        /// Pin entry and passes the collection to PeerToPeerHubReady.
        /// </summary>
        private Collection<KeyValuePair> ConnectionProperties { get; set; }

        /// <summary>
        /// Lets the insufficient-licenses toast for code 1808 appear once; Stop sets it back to
        /// true under _thisLock.
        /// </summary>
        private bool _showNativeLicensingError = true;

        /// <summary>
        /// 10000 ms, that is 10 seconds between PIN requests whenever the ranger gives no usable
        /// expiration or the request fails.
        /// </summary>
        private const double RequestPinTimerDefaultInterval = 10000;

        /// <summary>
        /// Set when the first connection becomes ready while it is the only one. If the connection
        /// count later falls to zero, the whole peer-to-peer session is stopped.
        /// </summary>
        public bool HasMyClientConnected { get; set; }

        public ITcpMessageSenderFactory TcpMessageSenderFactory { get; }

        /// <summary>
        /// Hub log manager captured once in the constructor; the accept, handshake and ranger paths
        /// log through it.
        /// </summary>
        private readonly ILoggingManager _instanceLogManager;

        /// <summary>
        /// Serializes BeginRequestPin, which Start, the timer and FinishSession can all call, and
        /// guards the licensing-toast flag.
        /// </summary>
        private readonly object _thisLock = new object();

        #endregion


        #region Constructors

        /// <summary>
        /// Throws ArgumentNullException for any missing dependency. The listener starts on the
        /// configured port now if configuration is loaded, later through OnConfigurationLoaded if
        /// it is not, and not at all when there is no configuration manager. The PIN timer is
        /// created here but runs only once StartRequestTimer is called.
        /// </summary>
        public PeerToPeerConnectionManager(IRangerService rangerService,
            IPeerToPeerConnectionManagerPresenter presenter,
            ITcpListenerHelper tcpListenerHelper,
            ICryptoCertificateHelper cryptoCertificateHelper,
            ITcpMessageSenderFactory tcpMessageSenderFactory)
        {
            RangerService = rangerService ?? throw new ArgumentNullException(nameof(rangerService));
            Presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
            TcpListenerHelper = tcpListenerHelper ?? throw new ArgumentNullException(nameof(tcpListenerHelper));
            CryptoCertificateHelper = cryptoCertificateHelper ??
                                      throw new ArgumentNullException(nameof(cryptoCertificateHelper));
            TcpMessageSenderFactory = tcpMessageSenderFactory ??
                                      throw new ArgumentNullException(nameof(tcpMessageSenderFactory));
            ReconnectIdRoles = new Dictionary<Guid, ModerationRole>();
            // The serializer comes from the PeerToPeerManager singleton, not from the constructor
            // arguments.
            CommandSerializer = PeerToPeerManager.Instance.CommandSerializer;
            ClientConnections = new Collection<IUserConnection>();
            HubConnections = new Collection<IUserConnection>();
            IsPinChangingDuringMeeting = true;

            if (ClientCoreRuntimeContext.Instance.ConfigurationManager != null)
            {
                // These procedures are related to:
                // The loading of the configuration depends on persistenceService (See: Core.PerformExtraStartCoreRuntimeContextTasksAdditional method)
                // If the configuration is still not loaded, P2P connection module should not be started and a tracker should be set to start it when configuration is ready
                if (ClientCoreRuntimeContext.Instance.ConfigurationManager.IsConfigurationLoaded)
                {
                    // The port setting is read as a long and narrowed to int for the listener.
                    TcpListenerHelper.RestartTcpListener((int)
                        CommonProcedures.GetClientConfigurationLongPropertyValue("PeerToPeerListenPort"));
                }
                else
                {
                    ClientCoreRuntimeContext.Instance.ConfigurationManager.ConfigurationLoaded +=
                        OnConfigurationLoaded;
                }
            }

            // The timer is configured but not started; BeginRequestPin starts it through
            // StartRequestTimer.
            RequestPinTimerHelper = ClientCoreRuntimeContext.Instance.TimerHelperFactory.Create();
            RequestPinTimerHelper.Interval = RequestPinTimerDefaultInterval;
            RequestPinTimerHelper.Elapsed += RequestPinTimerOnElapsed;
            try
            {
                // Created once per manager. The certificate is used for the server-side TLS
                // handshake and to send its hash and signature algorithm to the ranger.
                Certificate = CryptoCertificateHelper.CreateSslCertificateImplementation(HubCoreRuntimeContext.Instance);
            }
            catch
            {
            }

            _instanceLogManager = HubCoreRuntimeContext.Instance.LogManager;
        }

        /// <summary>
        /// Does nothing on success. A failed result is turned into an ArgumentException only so
        /// that it is logged with its details.
        /// </summary>
        public void PinDeallocationCallback(ClientAllocationResult clientAllocationResult)
        {
            try
            {
                if (!clientAllocationResult.Success)
                {
                    throw new ArgumentException(
                        $"Received a failed {nameof(clientAllocationResult)}: {clientAllocationResult}");
                }
            }
            catch (Exception e)
            {
                PeerToPeerManager.Instance.LogManager.LogException(GetType().Name, "Error in PinDeallocationCallback",
                    e);
            }
        }

        /// <summary>
        /// Keeps at most one allocated PIN view. A previously stored view is released before the
        /// new one is stored, and if Stop ran while the allocation was pending, the new view is
        /// released at once so it does not stay on screen.
        /// </summary>
        public void PinAllocationCallback(ClientAllocationResult clientAllocationResult)
        {
            try
            {
                if (!clientAllocationResult.Success)
                    throw new ArgumentException(
                        $"Received a failed {nameof(clientAllocationResult)}: {clientAllocationResult}");

                if (_pinAllocatedView != null)
                {
                    PeerToPeerManager.Instance.DisplayManager.DeallocateUiFromClientDisplayAsync(
                        _pinAllocatedView, PinDeallocationCallback);
                    _pinAllocatedView = null;
                }

                _pinAllocatedView = clientAllocationResult.AllocatedView;

                // Allocation is asynchronous, so the module may already have stopped by the time
                // this callback runs.
                if (State == PeerToPeerConnectionModuleState.Stop)
                {
                    PeerToPeerManager.Instance.DisplayManager.DeallocateUiFromClientDisplayAsync(
                        _pinAllocatedView, PinDeallocationCallback);
                    _pinAllocatedView = null;
                }
            }
            catch (Exception e)
            {
                PeerToPeerManager.Instance.LogManager.LogException(GetType().Name, "Error in PinAllocationCallback", e);
            }
        }

        /// <summary>
        /// Display slot currently holding the PIN view, or null when none is allocated;
        /// PinAllocationCallback and Stop release it.
        /// </summary>
        private ClientDisplayView _pinAllocatedView;

        /// <summary>
        /// The argument is ignored; the three events are raised once each with null arguments.
        /// </summary>
        public void LoadConnectionModules(IHubCoreConnectionModule hubCoreConnectionManager)
        {
            ConnectionModulePropertyUpdated?.Invoke(this, null);
            HubConnected?.Invoke(this, null);
            HubDisconnected?.Invoke(this, null);
        }

        public void StartConnectionModules()
        {
            Start();
        }

        public void StopConnectionModules()
        {
            Stop();
        }

        /// <summary>
        /// Searches only ClientConnections and disconnects the first connection whose user id
        /// matches. Returns false when none matches; hub connections are not searched.
        /// </summary>
        public bool DisconnectUser(Guid userId)
        {
            var user = ClientConnections.FirstOrDefault(x => x.UserInfo.Id == userId);
            if (user != null)
            {
                user.Disconnect();
                return true;
            }

            return false;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Each message is processed on its own managed thread, so the connection that raised the
        /// event is not blocked. Messages arriving close together may be processed in any order.
        /// </summary>
        public void OnMessageReceived(object sender, IMessageReceivedArgs messageReceivedArgs)
        {
            var thread =
                ThreadManager.Instance.CreateThread(ProcessMessageInternally,
                    "PeerToPeerConnectionManager OnMessageReceived");
            thread.Start(messageReceivedArgs.Message);
        }

        /// <summary>
        /// Overwrites any role already stored for the reconnect id; NewUserConnected applies it
        /// when that id connects again.
        /// </summary>
        public void AssignRoleToReconnectId(object sender, UserInfo userInfo)
        {
            lock (ReconnectIdRoles)
            {
                ReconnectIdRoles[userInfo.ReconnectId] = userInfo.ModeratorRole;
            }
        }

        public void OnDisconnectAllEndSession(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Same listener restart the constructor does when configuration is already loaded, run
        /// later for the case where it was not.
        /// </summary>
        public void OnConfigurationLoaded(object sender, EventArgs e)
        {
            TcpListenerHelper.RestartTcpListener(
                (int)CommonProcedures.GetClientConfigurationLongPropertyValue("PeerToPeerListenPort"));
        }

        /// <summary>
        /// Takes at most one message per notification and ignores the notification when the router
        /// has nothing queued.
        /// </summary>
        public void OnMessageAvailable(object sender, EventArgs e)
        {
            if (!HubCoreRuntimeContext.Instance.MessageRouter.IsMessageAvailable) return;
            var message = HubCoreRuntimeContext.Instance.MessageRouter.NextAvailableMessage;
            SendMessage(message);
        }

        /// <summary>
        /// Also called directly by FinishSession with null arguments. Without an IP address it
        /// returns before stopping the timer. Otherwise it stops the timer, picks the renew flag
        /// and lets BeginRequestPin restart the timer with the interval the ranger returned. On an
        /// exception the interval falls back to 10 s and the timer restarts.
        /// </summary>
        public void RequestPinTimerOnElapsed(object sender, EventArgs elapsedEventArgs)
        {
            try
            {
                var currentIp = ClientCoreRuntimeContext.Instance.Network.GetCurrentIpAddress();

                if (string.IsNullOrWhiteSpace(currentIp))
                {
                    return;
                }

                RequestPinTimerHelper.Stop();

                // Example: with the setting off and two users in session, UsersConnected is true,
                // so RenewPin is false and the ranger is asked not to renew; with the setting on,
                // RenewPin is always true.
                RenewPin = IsPinChangingDuringMeeting ? true : !UsersConnected;

                BeginRequestPin();
            }
            catch (Exception e)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "At RequestPinTimerOnElapsed",
                    e);
                RequestPinTimerHelper.Interval = RequestPinTimerDefaultInterval;
                StartRequestTimer();
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Order matters: the stale stored PIN is removed, the PIN view is created, and the
        /// listener is started before its port is read, because RequestPinFromRanger sends TcpPort
        /// as listenPort. If the first PIN request fails, InvalidOperationException is thrown after
        /// State has already been set to Start.
        /// </summary>
        private void Start()
        {
            if (State == PeerToPeerConnectionModuleState.Start)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Trace, GetType().Name,
                    $"At {nameof(Start)}, {GetType().Name} is already started. Will not continue this request.");
            }
            else
            {
                State = PeerToPeerConnectionModuleState.Start;
                // Removes any PIN left in the registry from an earlier run before a new one is
                // requested.
                ClientCoreRuntimeContext.Instance.RegistryKeyHelper.DeleteValue("SOFTWARE\\Intel\\Intel Alrovel\\Client",
                    "Pin", RegistryKeyType.ProtocolRegistry);
                IsPinChangingDuringMeeting =
                    CommonProcedures.GetClientConfigurationBoolPropertyValue("IsPinChangedDuringPeerToPeer");
                RenewPin = true;
                CreatePinControls();

                TcpListenerHelper.Start();
                // Read after TcpListenerHelper.Start so the value reflects the listener that is
                // actually running.
                TcpPort = TcpListenerHelper.GetTcpListenerPort();
                ClientCoreRuntimeContext.Instance.RegistryKeyHelper.SaveRegistry("SOFTWARE\\Intel\\Intel Alrovel\\Client",
                    "P2pServicePort", TcpPort, RegistryKeyType.ProtocolRegistry, RegistryValueKind.String);
                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Trace, GetType().Name,
                    $"Saved key P2pServicePort of type {RegistryValueKind.String} with value {TcpPort}" +
                    $" in {RegistryKeyType.ProtocolRegistry} at SOFTWARE\\Intel\\Intel Alrovel\\Client");

                var logString = $"Listening in port {TcpPort}";

                PeerToPeerManager.Instance.LogManager.LogMessage(LogLevel.Info, GetType().Name, logString);

                // Starts the accept loop; each OnAcceptTcpClient callback begins the next accept.
                TcpListenerHelper.BeginAcceptTcpClient(OnAcceptTcpClient, null);

                // A fresh collection for this run; connections accepted from here on share it.
                ReconnectIds = new Collection<Guid>();
                ModuleSuccessfullyStarted = BeginRequestPin();

                if (ModuleSuccessfullyStarted)
                {
                    // ConnectionProperties was just rebuilt by RequestPinFromRanger; the Pin entry
                    // is added so PeerToPeerHubReady subscribers receive it with the rest.
                    ConnectionProperties.Add(new KeyValuePair { Key = "Pin", Value = PinAssigned });

                    // Any meeting already assigned is ended first, then the peer-to-peer manager's
                    // meeting is started if it has one.
                    var meetingId = ClientCoreRuntimeContext.Instance.MeetingManager.GetMeetingAssigned();
                    if (meetingId != null)
                    {
                        ClientCoreRuntimeContext.Instance.MeetingManager.EndMeeting();
                    }

                    if (PeerToPeerManager.Instance.MeetingId != null)
                    {
                        ClientCoreRuntimeContext.Instance.MeetingManager.StartMeeting(PeerToPeerManager.Instance
                            .MeetingId);
                    }

                    PeerToPeerHubReady?.SafeInvoke(this, ConnectionProperties);
                }
                else
                {
                    throw new InvalidOperationException("Error while trying to start host session.");
                }
            }
        }
        
        /// <summary>
        /// Timer callbacks can run while Stop is in progress, so the State check keeps the timer
        /// from starting again after shutdown.
        /// </summary>
        private void StartRequestTimer()
        {
            // Check if, meanwhile timer is elapsing, peer-to-peer was closed. In that case force timer to exit and do not restart it
            if (State == PeerToPeerConnectionModuleState.Stop)
                return;

            RequestPinTimerHelper.Start();
        }

        /// <summary>
        /// State is set first so that late callbacks (PinAllocationCallback, StartRequestTimer) see
        /// Stop. Then the PIN view is released, the timer and listener are stopped, every
        /// connection is dropped, the meeting is ended and the stored PIN is deleted.
        /// </summary>
        private void Stop()
        {
            if (State == PeerToPeerConnectionModuleState.Stop)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Trace, GetType().Name,
                    $"At {nameof(Start)}, {GetType().Name} is already stopped. Will not continue this request.");
            }
            else
            {
                State = PeerToPeerConnectionModuleState.Stop;
                // Re-arms the one-time licensing toast for the next Start.
                lock (_thisLock) _showNativeLicensingError = true;

                if (_pinAllocatedView != null)
                {
                    PeerToPeerManager.Instance.DisplayManager.DeallocateUiFromClientDisplayAsync(
                        _pinAllocatedView, PinDeallocationCallback);
                    _pinAllocatedView = null;
                }

                RequestPinTimerHelper.Stop();

                TcpListenerHelper.Stop();

                DisconnectConnections();

                ClientCoreRuntimeContext.Instance.MeetingManager.EndMeeting();

                RegistryHelper.DeleteValue("SOFTWARE\\Intel\\Intel Alrovel\\Client", "Pin",
                    RegistryKeyType.ProtocolRegistry);
            }
        }

        /// <summary>
        /// Each pass disconnects the first remaining connection. The count drops only when
        /// something removes the connection from the collection, such as
        /// ConnectionOnConnectionLost. attempts grows only when the first entry is null, which
        /// limits such passes to five per collection.
        /// </summary>
        private void DisconnectConnections()
        {
            var attempts = 0;
            while (ClientConnections.Count > 0 && attempts < 5)
            {
                var clientConnection = ClientConnections.FirstOrDefault();
                if (clientConnection != null)
                {
                    clientConnection.Disconnect();
                }
                else
                {
                    attempts++;
                }
            }

            attempts = 0;
            while (HubConnections.Count > 0 && attempts < 5)
            {
                var hubConnection = HubConnections.FirstOrDefault();
                if (hubConnection != null)
                {
                    hubConnection.Disconnect();
                }
                else
                {
                    attempts++;
                }
            }
        }

        /// <summary>
        /// Clears the shared collection in place, so every connection holding this same instance
        /// sees it emptied.
        /// </summary>
        private void SessionEnded()
        {
            lock (ReconnectIds)
            {
                ReconnectIds.Clear();
                UsersConnected = false;
            }
        }

        /// <summary>
        /// BeginAcceptTcpClient is called right after EndAcceptTcpClient, so the next client can be
        /// accepted while this one's TLS handshake runs on a separate registered thread.
        /// </summary>
        private void OnAcceptTcpClient(IAsyncResult ar)
        {
            try
            {
                _instanceLogManager.LogMessage(LogLevel.Trace, GetType().Name,
                    "At OnAcceptTcpClient, async accept incoming connection attempt and create TcpClient");
                var connectionClient = TcpListenerHelper.EndAcceptTcpClient(ar);

                TcpListenerHelper.BeginAcceptTcpClient(OnAcceptTcpClient, null);

                var acceptSocketThread = new Thread(AcceptSocketThread);
                ThreadManager.Instance.RegisterThread(acceptSocketThread);
                acceptSocketThread.Start(connectionClient);
            }
            catch (Exception e)
            {
                _instanceLogManager.LogException(GetType().Name, "At OnAcceptTcpClient", e);
            }
        }

        /// <summary>
        /// Completes the TLS handshake as server, with no client certificate required and no
        /// revocation check, using the protocols from Network.GetSslProtocols. It then wraps the
        /// stream in a HubTcpUserConnection. The connection joins ClientConnections only when it
        /// raises ConnectionReady. On any failure the socket is closed and a new accept is begun.
        /// </summary>
        private void AcceptSocketThread(object objectClient)
        {
            var client = objectClient as TcpClient;
            if (client == null)
            {
                _instanceLogManager.LogMessage(LogLevel.Error, GetType().Name,
                    "At AcceptSocketThread, no TcpClient received");
            }
            else
            {
                try
                {
                    if (!client.Client.Blocking)
                        _instanceLogManager.LogMessage(LogLevel.Debug, GetType().Name,
                            "The TcpClient stream is blocked");
                    _instanceLogManager.LogMessage(LogLevel.Trace, GetType().Name,
                        "At AcceptSocketThread, Get SslStream");
                    var sslStream = new SslStream(client.GetStream());
                    try
                    {
                        _instanceLogManager.LogMessage(LogLevel.Trace, GetType().Name,
                            "At AcceptSocketThread, validate Certificate");
                        // Only the concrete X509Certificate2Helper exposes the X509 certificate
                        // needed for the handshake; any other implementation leads to
                        // InvalidCastException.
                        if (Certificate is X509Certificate2Helper cert)
                            sslStream.AuthenticateAsServer(cert.Certificate, false, Network.GetSslProtocols(), false);
                        else
                            throw new InvalidCastException("Certificate type expected: X509Certificate2Helper, " +
                                                           $"actual:{Certificate.GetType().Name}");
                    }
                    catch (Exception e)
                    {
                        _instanceLogManager.LogException(GetType().Name, "Error checking certificate", e);
                        // Rethrown so the outer handler closes the socket and begins a new accept.
                        throw;
                    }


                    _instanceLogManager.LogMessage(LogLevel.Trace, GetType().Name,
                        "At AcceptSocketThread, creating HubTcpUserConnection");
                    // The connection receives the PIN current at accept time, the shared
                    // ReconnectIds instance, and the hub version, which is null when the session
                    // context or hub info is missing.
                    var userConnection = new HubTcpUserConnection(
                        new AlrovelTlsClient(sslStream, client.Client.RemoteEndPoint, client.Client.LocalEndPoint,
                            Certificate.GetAlrovelCertHashString()),
                        TcpMessageSenderFactory, HubCoreRuntimeContext.Instance,
                        HubCoreRuntimeContext.Instance.TimerHelperFactory, new BackOffChecker(), RangerService,
                        _instanceLogManager)
                    {
                        Pin = PinAssigned,
                        ReconnectIds = ReconnectIds,
                        IsPeerToPeer = true,
                        Version = PeerToPeerManager.Instance.SessionContext?.MyHubInfo?.AlrovelVersion
                    };

                    // Incoming messages go to OnMessageReceived; the ready and lost events drive
                    // session membership.
                    userConnection.MessageReceived += OnMessageReceived;

                    userConnection.ConnectionReady += ConnectionOnConnectionReady;
                    userConnection.ConnectionLost += ConnectionOnConnectionLost;
                }
                catch (Exception e)
                {
                    _instanceLogManager.LogException(GetType().Name, "At AcceptSocketThread", e);
                    CloseSocket(client);
                    TcpListenerHelper.BeginAcceptTcpClient(OnAcceptTcpClient, null);
                }
            }
        }

        /// <summary>
        /// Errors while closing are only logged, so the caller's recovery continues.
        /// </summary>
        private void CloseSocket(TcpClient client)
        {
            try
            {
                _instanceLogManager.LogMessage(LogLevel.Info, GetType().Name, "Closing Socket...");
                client.Close();
            }
            catch (Exception e)
            {
                _instanceLogManager.LogException(GetType().Name, "At CloseSocket", e);
            }
        }

        /// <summary>
        /// Connections without user info are ignored. Example: the local client connects first and
        /// sets HasMyClientConnected; a guest joins and both later leave, so the count reaches zero
        /// and the whole peer-to-peer session is stopped.
        /// </summary>
        private void ConnectionOnConnectionLost(object sender, IUserConnectionEventArgs userConnectionEventArgs)
        {
            var user = userConnectionEventArgs?.UserConnection?.UserInfo;
            if (user == null) return;
            lock (ClientConnections)
            {
                ClientConnections.Remove(userConnectionEventArgs.UserConnection);
            }

            UserConnectionLost(userConnectionEventArgs.UserConnection);

            if (ClientConnections.Count == 0 && HasMyClientConnected)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name,
                    "My own client connection has been lost. PeerToPeer session will be stopped by connection host (" +
                    $"{GetType().Name}). {nameof(HasMyClientConnected)}: {HasMyClientConnected}.");
                ClientCoreRuntimeContext.Instance.PeerToPeerManager.StopPeerToPeer();
            }
        }

        /// <summary>
        /// A reconnect id is recorded at most once, then the connection is added and the user joins
        /// the session. The first connection to become ready while it is alone in the list is
        /// treated as the local client.
        /// </summary>
        private void ConnectionOnConnectionReady(object sender, IUserConnectionEventArgs userConnectionEventArgs)
        {
            var user = userConnectionEventArgs?.UserConnection?.UserInfo;
            if (user == null) return;
            lock (ClientConnections)
            {
                lock (ReconnectIds)
                {
                    if (!ReconnectIds.Contains(userConnectionEventArgs.UserConnection
                        .ReconnectId)) // Only add keys not included before
                        ReconnectIds.Add(userConnectionEventArgs.UserConnection.ReconnectId);
                }

                ClientConnections.Add(userConnectionEventArgs.UserConnection);
            }

            NewUserConnected(userConnectionEventArgs.UserConnection);
            if (ClientConnections.Count == 1 && !HasMyClientConnected) HasMyClientConnected = true;
        }

        /// <summary>
        /// Connection key ResetSession with value "1", or ResetMeeting with value "2", drops
        /// everyone else first. Role restore then runs: an unknown reconnect id is registered as
        /// Remote, while a known one copies its stored role onto the user. Example: with one user
        /// in session, the first guest is added and BeginSession assigns a new id; a second guest
        /// sees two users and takes the existing SessionId.
        /// </summary>
        private void NewUserConnected(IUserConnection userConnection)
        {
            var newUserInfo = userConnection.UserInfo;

            if (newUserInfo == null)
                return;

            if (userConnection.ConnectionContext?.ConnectionKeys?.Count > 0)
            {
                var resetSessionRequestedByNewUser = userConnection.ConnectionContext?.ConnectionKeys?.FirstOrDefault(x =>
                                                         x.Key == "ResetSession" && x.Value == "1") != null;
                var resetMeetingRequestedByNewUser = userConnection.ConnectionContext?.ConnectionKeys?.FirstOrDefault(x =>
                                                         x.Key == "ResetMeeting" && x.Value == "2") != null;
                if (resetSessionRequestedByNewUser || resetMeetingRequestedByNewUser)
                {
                    ResetSession(newUserInfo.Id);
                }
            }

            if (userConnection.ReconnectId != Guid.Empty)
            {
                lock (ReconnectIdRoles)
                {
                    if (!ReconnectIdRoles.ContainsKey(userConnection.ReconnectId))
                        ReconnectIdRoles.Add(userConnection.ReconnectId, ModerationRole.Remote);
                    else
                    {
                        ReconnectIdRoles.TryGetValue(userConnection.ReconnectId, out var role);
                        userConnection.UserInfo.ModeratorRole = role;
                    }
                }
            }

            if (HubCoreRuntimeContext.Instance.SessionContext.Users.Count == 1)
            {
                HubCoreRuntimeContext.Instance.SessionContext.AddUser(newUserInfo);
                BeginSession();
            }
            else
            {
                newUserInfo.SessionId = HubCoreRuntimeContext.Instance.SessionContext.MyHubInfo.SessionId;
                HubCoreRuntimeContext.Instance.SessionContext.AddUser(newUserInfo);
            }

            // UserAdded is queued on the router, which sends it on through OnMessageAvailable.
            var userAdded = new UserAdded(HubCoreRuntimeContext.Instance.CommandSerializer)
            {
                UserInfo = newUserInfo
            };
            var message = userAdded.ToMessage();

            HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(message);

            ClientCoreRuntimeContext.Instance.KpiManager.LogEventWithUserId(KpiEvent.UserConnected, KpiType.Session,
                userAdded.UserInfo.Name, userAdded.UserInfo.Id);

            UserConnected?.Invoke(this, newUserInfo);
        }

        /// <summary>
        /// Removes the user from the session and stops its telemetry. FinishSession runs when one
        /// user or none remains; for example, host plus one guest, the guest leaves, one user is
        /// left and the session finishes. UserRemoved is enqueued whether or not the user was
        /// found.
        /// </summary>
        private void UserConnectionLost(IUserConnection userConnection)
        {
            var userInfo = userConnection.UserInfo;
            if (userInfo == null)
                return;

            var user = HubCoreRuntimeContext.Instance.SessionContext.Users.FirstOrDefault(x => x.Id == userInfo.Id);

            if (user != null)
            {
                HubCoreRuntimeContext.Instance.SessionContext.RemoveUser(user.Id);
                HubCoreRuntimeContext.Instance.TelemetryManager.LogClientConnectionStop(user.Id);
            }

            if (HubCoreRuntimeContext.Instance.SessionContext.Users.Count <= 1)
            {
                FinishSession();
            }

            var userRemoved = new UserRemoved(HubCoreRuntimeContext.Instance.CommandSerializer)
            {
                UserId = userInfo.Id
            };
            var message = userRemoved.ToMessage();

            HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(message);

            SetHostSessionUsersConnected();

            UserDisconnected?.Invoke(this, userInfo);
        }

        /// <summary>
        /// UsersConnected is recomputed after the new user was added, so with two users it becomes
        /// true before StartSession is raised.
        /// </summary>
        private void BeginSession()
        {
            SetHostSessionUsersConnected();

            HubCoreRuntimeContext.Instance.SessionContext.MyHubInfo.SessionId = Guid.NewGuid();

            StartSession?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Lock order here is ReconnectIdRoles, then ReconnectIds in SessionEnded, then _thisLock
        /// and ClientConnections through BeginRequestPin. When the PIN is kept during sessions, a
        /// new one is requested at once: UsersConnected is already false, so RenewPin is computed
        /// as true.
        /// </summary>
        private void FinishSession()
        {
            lock (ReconnectIdRoles)
            {
                ReconnectIdRoles.Clear();
                SessionEnded();

                if (!IsPinChangingDuringMeeting)
                {
                    //Begin Request Pin to set a new Pin when session is Finished
                    RequestPinTimerOnElapsed(null, null);
                }
            }

            // A locked session is unlocked, the stored PIN is deleted, and EndSession is raised.
            if (HubCoreRuntimeContext.Instance.SessionContext.LockStatus !=
                Common.Context.LockStatus.Unlocked)
                HubCoreRuntimeContext.Instance.SessionContext.LockStatus = Common.Context.LockStatus.Unlocked;
            RegistryHelper.DeleteValue("SOFTWARE\\Intel\\Intel Alrovel\\Client",
                "Pin", RegistryKeyType.ProtocolRegistry);
            EndSession?.Invoke(this, null);
        }

        /// <summary>
        /// Under the session users lock, a DropUserRequest with reason ResetSession is queued.
        /// Every connection except the requester's and the local user's is disconnected, the same
        /// users are removed from the session, and the session is unlocked. Snapshots are taken
        /// first because disconnects and removals change the live collections.
        /// </summary>
        private void ResetSession(Guid userId)
        {
            lock (HubCoreRuntimeContext.Instance.SessionContext.Users)
            {
                var dropUserRequest =
                    new DropUserRequest(HubCoreRuntimeContext.Instance.CommandSerializer)
                    {
                        ReasonId = DropUserRequestReason.ResetSession
                    };
                var message = dropUserRequest.ToMessage();
                HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(message);

                var connectionsList = ClientConnections.Where(x => x.UserInfo.Id != userId).ToArray();
                foreach (var connection in connectionsList)
                {
                    if (ClientCoreRuntimeContext.Instance.SessionContext?.MyUserInfo != null)
                        if (ClientCoreRuntimeContext.Instance.SessionContext.MyUserInfo.Id ==
                            connection.UserInfo.Id)
                        {
                            //If guest is client of Meeting Ad-Hoc, guest can not reset the session
                            continue;
                        }

                    connection.Disconnect();
                }


                foreach (var userInfo in HubCoreRuntimeContext.Instance.SessionContext.Users.ToList())
                {
                    if (userInfo.Id != userId &&
                        ClientCoreRuntimeContext.Instance.SessionContext?.MyUserInfo?.Id != userInfo.Id)
                    {
                        HubCoreRuntimeContext.Instance.SessionContext.RemoveUser(userInfo.Id);
                    }
                }

                if (HubCoreRuntimeContext.Instance.SessionContext.LockStatus !=
                    Common.Context.LockStatus.Unlocked)
                    HubCoreRuntimeContext.Instance.SessionContext.LockStatus = Common.Context.LockStatus.Unlocked;
            }

            SetHostSessionUsersConnected();
        }

        /// <summary>
        /// Objects that are not a Message are ignored. Module broadcasts go to both the command
        /// manager and the feature module manager, core messages go only to the command manager,
        /// and everything else goes to the peer-to-peer module manager. Exceptions are logged and
        /// not rethrown.
        /// </summary>
        private void ProcessMessageInternally(object objectMessage)
        {
            try
            {
                var message = objectMessage as Message;

                if (message != null)
                {
                    if (message.TargetModuleId == TargetModuleBroadcastMessageId)
                    {
                        HubCoreRuntimeContext.Instance.CommandManager.MessageReceived(message);
                        // In server-mode, broadcast messages should be also processed by local module manager
                        HubCoreRuntimeContext.Instance.FeatureModuleManager.MessageReceived(message);
                    }
                    else if (message.TargetModuleId == TargetModuleCoreMessageId) // If core message
                    {
                        HubCoreRuntimeContext.Instance.CommandManager.MessageReceived(message);
                    }
                    else
                    {
                        PeerToPeerManager.Instance.ModuleManager.MessageReceived(message);
                    }
                }
            }
            catch (Exception e)
            {
                ClientCoreRuntimeContext.Instance.LogManager?.LogException(GetType().Name, "At ProcessMessageInternally",
                    e);
            }
        }

        /// <summary>
        /// Asks the ranger under _thisLock. A non-null PIN that differs from OldPin is shown, saved
        /// to the registry, pushed to each client connection and announced. A failed request shows
        /// the loading state. The timer is restarted either way, and the request result is
        /// returned; true does not mean the PIN changed.
        /// </summary>
        private bool BeginRequestPin()
        {
            lock (_thisLock)
            {
                var startRequestedOk = RequestPinFromRanger();

                if (PinAssigned != null && PinAssigned != OldPin)
                {
                    HubPinView?.SetPin(PinAssigned);
                    ClientCoreRuntimeContext.Instance.RegistryKeyHelper.SaveRegistry(
                        "SOFTWARE\\Intel\\Intel Alrovel\\Client", "Pin", PinAssigned,
                        RegistryKeyType.ProtocolRegistry, RegistryValueKind.String);
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Trace,
                        GetType().Name,
                        $"Saved key Pin of type {RegistryValueKind.String}" +
                        $" with value {PinAssigned} in {RegistryKeyType.ProtocolRegistry}" +
                        " at SOFTWARE\\Intel\\Intel Alrovel\\Client");

                    // Each entry is cast to TcpUserConnection. If a cast fails, the exception
                    // leaves BeginRequestPin; Start lets it through, and the timer handler logs it
                    // and retries.
                    lock (ClientConnections)
                    {
                        foreach (var item in ClientConnections)
                        {
                            ((TcpUserConnection)item).Pin = PinAssigned;
                        }
                    }
                    
                    PropertyUpdated?.Invoke(this, new KeyValuePair
                        {Key = "Pin", Value = PinAssigned ?? ""});
                }

                if (!startRequestedOk)
                {
                    HubPinView?.SetPinLoading();
                }

                StartRequestTimer();
                return startRequestedOk;
            }
        }

        /// <summary>
        /// Returns false when there is no IP address, on a non-200 code, or on an exception.
        /// Returns true for a null result, for a response with no usable expiration, and for
        /// success. Every path that reaches the ranger sets the timer interval for the next
        /// request.
        /// </summary>
        private bool RequestPinFromRanger()
        {
            try
            {
                // Captured before the request so a PIN change can be detected afterwards.
                OldPin = PinAssigned;

                var ipAddresses = ClientCoreRuntimeContext.Instance.Network.GetIpAddresses();
                if (ipAddresses.Count == 0) return false;

                ConnectionProperties = new Collection<KeyValuePair>
                {
                    new KeyValuePair("P2PSessionRequest", "True"),
                    new KeyValuePair("listenPort", TcpPort.ToString()),
                    new KeyValuePair("certificateHash", Certificate.GetAlrovelCertHashString()),
                    new KeyValuePair("RenewCurrentPIN", RenewPin.ToString()),
                    new KeyValuePair("hostname",
                        HubCoreRuntimeContext.Instance.SessionContext.MyHubInfo.Name),
                    new KeyValuePair("certificateAlgorithm", Certificate.GetAlrovelCertSignatureAlgorithm().ToString())
                };

                var myIpAddress = new List<string>();
                foreach (var ip in ipAddresses)
                    myIpAddress.Add(ip);
                // The ranger receives the IP addresses in a dictionary under the single key
                // "ipAddresses".
                var uuids = new Dictionary<string, List<string>> { { "ipAddresses", myIpAddress } };
                var result = RangerService.RequestPin(
                    ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken,
                    ConnectionProperties.ToList(), uuids);
                // A null response keeps the current PIN and counts as success; the next attempt
                // comes after 10 s.
                if (result == null)
                {
                    RequestPinTimerHelper.Interval = RequestPinTimerDefaultInterval;
                    return true;
                }

                // The fields "data" and "code" are read case-insensitively before the code is
                // checked.
                var data = result.GetValue("data", StringComparison.OrdinalIgnoreCase).Value<JObject>();
                var code = result.GetValue("code", StringComparison.OrdinalIgnoreCase).Value<int>();

                // Every non-200 code resets the interval to 10 s, logs a warning, shows a toast
                // and returns false. The log text names the meaning of each code.
                if (code != 200)
                {
                    RequestPinTimerHelper.Interval = RequestPinTimerDefaultInterval;
                    switch (code)
                    {
                        case 2:
                            ClientCoreRuntimeContext.Instance.NotificationManager.TryShowNotification(
                                new ToastRequest
                                {
                                    Title = StringResources.U4_LocalNotification_IntelAlrovelApp,
                                    Body = StringResources.U4_Licensing_insufficient_p2p_available_licenses
                                });
                            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warning,
                                GetType().Name, "The OrgId was not recognized.");
                            return false;

                        case 400:
                            ClientCoreRuntimeContext.Instance.NotificationManager.TryShowNotification(
                                new ToastRequest
                                {
                                    Title = StringResources.U4_LocalNotification_IntelAlrovelApp,
                                    Body = StringResources.U4_Licensing_insufficient_p2p_available_licenses
                                });
                            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warning,
                                GetType().Name, "The pairing token is unauthorized.");
                            return false;

                        case 808:
                            ClientCoreRuntimeContext.Instance.NotificationManager.TryShowNotification(
                                new ToastRequest
                                {
                                    Title = StringResources.U4_LocalNotification_IntelAlrovelApp,
                                    Body = StringResources.U4_Licensing_insufficient_p2p_available_licenses
                                });
                            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warning,
                                GetType().Name, "The property value is incorrect.");
                            return false;

                        case 1809:
                            ClientCoreRuntimeContext.Instance.NotificationManager.TryShowNotification(
                                new ToastRequest
                                {
                                    Title = StringResources.U4_LocalNotification_IntelAlrovelApp,
                                    Body = StringResources.U4_Licensing_insufficient_p2p_available_licenses
                                });
                            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warning,
                                GetType().Name, "Subscription has Expired.");
                            return false;

                        case 1808:
                            // Runs under _thisLock, which BeginRequestPin holds, so the one-time
                            // flag is read and cleared consistently with Stop.
                            if (_showNativeLicensingError)
                            {
                                _showNativeLicensingError = false;
                                ClientCoreRuntimeContext.Instance.NotificationManager.TryShowNotification(
                                    new ToastRequest
                                    {
                                        Title = StringResources.U4_LocalNotification_IntelAlrovelApp,
                                        Body = StringResources.U4_Licensing_insufficient_p2p_available_licenses
                                    });
                            }

                            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warning,
                                GetType().Name,
                                "Insufficient P2P available licenses.");
                            return false;
                        default:
                            ClientCoreRuntimeContext.Instance.NotificationManager.TryShowNotification(
                                new ToastRequest
                                {
                                    Title = StringResources.U4_LocalNotification_IntelAlrovelApp,
                                    Body = StringResources.U4_Session_UnableToStartHostedSession
                                });
                            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warning,
                                GetType().Name, "Server request returned: " + code);
                            return false;
                    }
                }

                // pinExpirationTime arrives as a string of whole seconds. If it does not parse,
                // the PIN is left unchanged and the next attempt comes after 10 s.
                if (!int.TryParse(data.GetValue("pinExpirationTime", StringComparison.OrdinalIgnoreCase).Value<string>(),
                    out var value))
                {
                    _instanceLogManager.LogMessage(LogLevel.Warning, GetType().Name,
                        "Invalid value for pinExpirationTime from the ranger.");
                    RequestPinTimerHelper.Interval = RequestPinTimerDefaultInterval;
                    return true;
                }

                PinAssigned = data.GetValue("pin", StringComparison.OrdinalIgnoreCase).Value<string>();

                // The ranger may return the same PIN even when renewal was requested; this is only
                // logged, and BeginRequestPin then sees no change.
                if (OldPin == PinAssigned && RenewPin)
                {
                    _instanceLogManager.LogMessage(LogLevel.Trace, GetType().Name,
                        "Renew pin requested but the new assigned pin it's the same than the old");
                }

                // Schedules the next request at PIN expiry; for example, "300" gives 300000 ms.
                RequestPinTimerHelper.Interval = TimeSpan.FromSeconds(value).TotalMilliseconds;
                return true;
            }
            catch (Exception ex)
            {
                _instanceLogManager.LogException(GetType().Name, "At RequestPinFromRanger, ", ex);
                RequestPinTimerHelper.Interval = RequestPinTimerDefaultInterval;
                return false;
            }
        }

        /// <summary>
        /// Example: with only one user in session the count is 1, so the result is false; a guest
        /// makes it 2, so the result is true.
        /// </summary>
        private void SetHostSessionUsersConnected()
        {
            UsersConnected = HubCoreRuntimeContext.Instance.SessionContext.Users.Count > 1;
        }

        /// <summary>
        /// Throws when the presenter returns no view. The view shows a loading state until a PIN
        /// arrives. A bottom-center slot is requested asynchronously, and the result arrives in
        /// PinAllocationCallback.
        /// </summary>
        private void CreatePinControls()
        {
            HubPinView = Presenter.GetHubPinView() ?? throw new InvalidOperationException("Unable to create HubPinView");
            HubPinView?.SetPinLoading();

            var clientAllocationInfo = new ClientAllocationInfo();
            clientAllocationInfo.FriendlyName = "P2PPinView";
            clientAllocationInfo.ModuleOwnerId = MessageConstants.CoreId;
            clientAllocationInfo.ViewType = ClientDisplayViewType.BottomCenter;
            PeerToPeerManager.Instance.DisplayManager.AllocateUiInClientDisplayAsync(
                Presenter.ToFrameworkElement(HubPinView), clientAllocationInfo, PinAllocationCallback);
        }

        /// <summary>
        /// A null message is dropped. Local targets are processed synchronously on the caller's
        /// thread, unlike received messages, which each get a new thread.
        /// </summary>
        private void SendMessage(Message message)
        {
            if (message == null) return;
            if (message.TargetId == TargetLocalMessageId)
                ProcessMessageInternally(message);
            else
                SendMessageOutside(message);
        }

        /// <summary>
        /// Broadcast ids go to every connection; any other id is treated as a single user id.
        /// </summary>
        private void SendMessageOutside(Message message)
        {
            if (message.TargetId == TargetLocalMessageId) return;
            if (message.TargetId == TargetBroadcastMessageId)
                SendBroadcastMessageOutside(message);
            else
                SendMessageForOneUserOutside(message);
        }

        /// <summary>
        /// Client connections are copied under their lock so sending happens outside it and
        /// concurrent ready or lost events cannot break the enumeration; hub connections are
        /// enumerated directly.
        /// </summary>
        private void SendBroadcastMessageOutside(Message message)
        {
            if (message.TargetId != TargetBroadcastMessageId) return;
            IUserConnection[] clientConnections;
            lock (ClientConnections) clientConnections = ClientConnections.ToArray();
            foreach (var item in clientConnections) item.SendMessage(message);

            foreach (var item in HubConnections) item.SendMessage(message);
        }

        /// <summary>
        /// Client connections are searched first by user id, then hub connections. A message whose
        /// target matches no connection is dropped without logging.
        /// </summary>
        private void SendMessageForOneUserOutside(Message message)
        {
            if (message.TargetId == TargetBroadcastMessageId) return;
            if (ClientConnections.Any())
            {
                var clientConnection = ClientConnections.FirstOrDefault(clientConnection =>
                    clientConnection.UserInfo.Id == message.TargetId);
                if (clientConnection != null)
                {
                    clientConnection.SendMessage(message);
                    return;
                }
            }

            if (HubConnections.Any())
            {
                var hubConnection = HubConnections.FirstOrDefault(hubConnection =>
                    hubConnection.UserInfo.Id == message.TargetId);
                hubConnection?.SendMessage(message);
            }
        }
        #endregion

        /// <summary>
        /// A settable delegate property rather than an event; Start invokes it through SafeInvoke
        /// after a successful PIN request, passing the connection properties with the Pin entry.
        /// </summary>
        public EventHandler<Collection<KeyValuePair>> PeerToPeerHubReady { get; set; }
    }
}
