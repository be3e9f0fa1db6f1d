namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule
{
    using Context;
    using Common.Command;
    using Common.Command.Serialize;
    using Common.Context;
    using Common.Core;
    using Common.Display;
    using Common.Logging;
    using Common.Module.Common;
    using Core;
    using static Core.ModuleConstants;
    using Protocol;
    using Streamer;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;

    /// <summary>
    /// Main class of the screen sharing module
    /// </summary>
    public class PeerToPeerScreenSharing : IDisposable
    {
        /// <summary>
        /// The current moderation mode of the session.
        /// </summary>
        private ModerationMode _moderationMode;
        /// <summary>
        /// A list which contains all the possible codecs to be used.
        /// </summary>
        private readonly List<Codecs> _codecs;
        /// <summary>
        /// The context of the peer to peer server.
        /// </summary>
        private readonly PeerToPeerManager _runtimeContext;
        /// <summary>
        /// The logging manager
        /// </summary>
        private readonly ILoggingManager _loggingManager;
        /// <summary>
        /// Manager which holds all the peer to peer modules.
        /// </summary>
        private readonly IPeerToPeerModuleManager _peerToPeerModuleManager;
        #region High Performance Mouse variables

        /// <summary>
        /// High performance mouse listener.
        /// </summary>
        private readonly UdpClient _highPerformanceMouseListener;

        #endregion
        /// <summary>
        /// The main display.
        /// </summary>
        private PhysicalDisplay _mainDisplay;
        /// <summary>
        /// A signal to know if all the clients are been stopped.
        /// </summary>
        private bool _allClientsAreBeenStopped;
        /// <summary>
        /// A list which contains all the sharing client that are connected.
        /// </summary>
        private List<SharingClient> _sharingClients;
        /// <summary>
        /// Gets or sets the sharing clients.
        /// </summary>
        /// <value>
        /// The sharing clients.
        /// </value>
        public List<SharingClient> SharingClients
        {
            get { return _sharingClients; }
            set { _sharingClients = value; }
        }
        /// <summary>
        /// Gets or sets the module information.
        /// </summary>
        /// <value>
        /// The module information.
        /// </value>
        public ModuleInfo ModuleInfo { get; private set; }
        /// <summary>
        /// Gets the port of the high performance mouse.
        /// </summary>
        /// <value>
        /// The high performance mouse port.
        /// </value>
        public int HighPerformanceMousePort
        {
            get
            {
                return _highPerformanceMouseListener != null ? ((IPEndPoint)_highPerformanceMouseListener.Client.LocalEndPoint).Port : 0;
            }
        }
        /// <summary>
        /// Gets or sets the serializer.
        /// </summary>
        /// <value>
        /// The serializer.
        /// </value>
        public ICommandSerializer Serializer { get; set; }
        /// <summary>
        /// The current lock status of the session.
        /// </summary>
        private LockStatus _lockStatus = LockStatus.Locked;
        /// <summary>
        /// Initializes a new instance of the <see cref="PeerToPeerScreenSharing"/> class.
        /// </summary>
        /// <param name="runtimeContext">The runtime context.</param>
        /// <param name="loggingManager">The logging manager.</param>
        /// <param name="peerToPeerModuleManager">The peer to peer module manager.</param>
        /// <exception cref="System.ArgumentNullException">
        /// runtimeContext
        /// or
        /// loggingManager
        /// or
        /// peerToPeerModuleManager
        /// </exception>
        public PeerToPeerScreenSharing(PeerToPeerManager runtimeContext, ILoggingManager loggingManager, IPeerToPeerModuleManager peerToPeerModuleManager)
        {
            _runtimeContext = runtimeContext ?? throw new ArgumentNullException(nameof(runtimeContext));
            _loggingManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));
            _peerToPeerModuleManager = peerToPeerModuleManager ?? throw new ArgumentNullException(nameof(peerToPeerModuleManager));
            GenerateModuleInfo();
            _moderationMode = ModerationMode.None;
            _sharingClients = new List<SharingClient>();
            _highPerformanceMouseListener = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
            _highPerformanceMouseListener.BeginReceive(OnHighPerformanceMouse, null);
            Serializer = new JsonCommandSerializer();
            _codecs = new List<Codecs>();
            _codecs.Add(Codecs.Rft);
        }
        /// <summary>
        /// Called when [user removed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="userInfo">The user information.</param>
        public void OnUserRemoved(object sender, UserInfo userInfo)
        {
            try
            {
                // Check if the user that left the session is a sharing client.
                SharingClient sharingClient =  LookForSharingClient(userInfo.Id);
                if (sharingClient != null)
                {
                    // Stop the streamer of the client.
                    sharingClient.Streamer.Stop();
                    //Remove the presentation id from the presentation collection.
                    _peerToPeerModuleManager.RemovePresentation(sharingClient.Streamer.SimulatedDisplayViewId);
                    _sharingClients.Remove(sharingClient);
                }
            }
            catch (Exception e)
            {

                _loggingManager.LogException(GetType().Name, "At OnUserRemoved, ", e);
            }
        }
        /// <summary>
        /// Loads the default configuration.
        /// </summary>
        public void LoadDefaultConfiguration()
        {

        }
        /// <summary>
        /// Incoming Message for handling .
        /// </summary>
        /// <param name="message">Incoming message</param>
        public void IncomingMessage(Message message)
        {
            bool messageIsReady = true;
            try
            {
                switch (_moderationMode)
                {
                    case ModerationMode.meeting:
                        if (_runtimeContext.SessionContext.Users.FirstOrDefault(x => x.Id == message.SourceId && x.ModeratorRole == ModerationRole.Moderator) != null &&
                            _runtimeContext.SessionContext.Users.Any(x => x.ModeratorRole == ModerationRole.Restricted))
                            messageIsReady = false;
                        break;
                    case ModerationMode.interview:
                        if (_runtimeContext.SessionContext.Users.FirstOrDefault(x => x.Id == message.SourceId && x.ModeratorRole == ModerationRole.Moderator) != null)
                            messageIsReady = false;
                        break;
                }

                if (!messageIsReady)
                {
                    var userInfo =
                        _runtimeContext.SessionContext.Users.FirstOrDefault(x => x.Id == message.SourceId);
                    if (userInfo == null || userInfo.ModeratorRole == ModerationRole.Moderator)
                    {
                        var response = new ScreenSharingStartResponse(Serializer);
                        response.Success = false;
                        _runtimeContext.MessageRouter.TryEnqueueMessage(response.ToMessage());
                        return;
                    }
                }
            }
            catch(Exception exception)
            {
                Console.WriteLine(exception);
            }

            //We only accept messages that belong to the title module
            if (message.SourceModuleId == ModuleInfo.Id)
            {

                //Handles the incoming message.
                switch ((ModuleMessageConstants.ScreenSharingModuleMessagesIdentifier)message.DataType)
                {
                    //A client is asking for the modules capabilities.
                    case ModuleMessageConstants.ScreenSharingModuleMessagesIdentifier.ScreenSharingCapabilitiesRequest:
                        _runtimeContext.MessageSender.TrySendMessage(CreateScreenSharingCapabilitiesResponseMessage(message));
                        break;
                    //A client is asking to start a new streaming.
                    case ModuleMessageConstants.ScreenSharingModuleMessagesIdentifier.ScreenSharingStartRequest:
                        CreateSharingClient(message);
                        break;
                    case ModuleMessageConstants.ScreenSharingModuleMessagesIdentifier.ScreenSharingStopRequest:
                        var sharigClient = LookForSharingClient(message.SourceId);
                        if (sharigClient != null)
                        {
                            sharigClient.CurrentStreamer.Stop();
                            PeerToPeerManager.Instance.ModuleManager.RemovePresentation(sharigClient.CurrentStreamer.SimulatedDisplayViewId);
                            lock (_sharingClients)
                            {
                                _sharingClients.Remove(sharigClient);
                            }
                        }
                        break;
                    case ModuleMessageConstants.ScreenSharingModuleMessagesIdentifier.ScreenSharingChangeClientCapabilitiesRequest:
                        var sharingClient = LookForSharingClient(message.SourceId);
                        if (sharingClient != null)
                        {
                            var request = Serializer.Deserialize<ScreenSharingChangeClientCapabilitiesRequest>(message.Data);
                            sharingClient.AllowRemoteAnnotations = request.AllowAnnotations;
                            sharingClient.CurrentStreamer.IncomingMessage(message);
                        }
                        break;
                    default:
                        SharingClient client = LookForSharingClient(message.SourceId);
                        client?.CurrentStreamer.IncomingMessage(message);
                        break;
                }
            }
        }
        /// <summary>
        /// Looks for streamer by streamer id.
        /// </summary>
        /// <param name="id">The identifier.</param>
        public PeerToPeerRftStreamer FindStreamerById(Guid id)
        {
            foreach (SharingClient sharingClient in _sharingClients)
            {
                if (sharingClient.CurrentStreamer.SimulatedDisplayViewId.Equals(id))
                {
                    return sharingClient.CurrentStreamer;
                }
            }
            // If the code reaches to this point, we did not find a streamer with this id.
            return null;
        }

        /// <summary>
        /// Events when session key has been changed
        /// </summary>
        /// <param name="sessionKey">The session key.</param>
        public void SessionKeyChanged(KeyValuePair sessionKey)
        {
            if (sessionKey?.Key == "ModerationMode")
            {
                if (Enum.TryParse(sessionKey.Value, out _moderationMode))
                {
                    if (_moderationMode == ModerationMode.None) return;
                    lock (PeerToPeerManager.Instance.SessionContext.Users)
                    {
                        foreach (UserInfo user in PeerToPeerManager.Instance.SessionContext.Users)
                        {
                            var sharingClient =
                                _sharingClients.FirstOrDefault(x => x.UniqueClientId == user.Id && user.ModeratorRole == ModerationRole.Moderator);
                            sharingClient?.CurrentStreamer.Stop();
                            if (sharingClient != null)
                            {
                                _peerToPeerModuleManager.RemovePresentation(sharingClient.CurrentStreamer.SimulatedDisplayViewId);
                                lock (_sharingClients)
                                {
                                    _sharingClients.Remove(sharingClient);
                                }
                            }
                        }
                    }
                }
            }
            if (sessionKey?.Key == "LockSession")
            {
                if (Enum.TryParse(sessionKey.Value, out _lockStatus))
                {
                    switch (_lockStatus)
                    {
                        case LockStatus.Unlock:
                            break;
                        case LockStatus.Locked:
                            StopAllClients();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Stops the screen sharing module.
        /// </summary>
        public void Stop()
        {
            StopAllClients();
        }
        /// <summary>
        /// Sends the annotations.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="annotation">The annotation.</param>
        public void SendAnnotations(Guid userId, Stroke annotation)
        {
            SharingClient client = LookForClientByPresentationId(userId);
            if (client != null)
            {
                if (!client.AllowRemoteAnnotations) return;
                JsonCommandSerializer jsonCommandSerializer = new JsonCommandSerializer();
                ScreenSharingNewAnnotationStroke command = new ScreenSharingNewAnnotationStroke(jsonCommandSerializer)
                {
                    Stroke = annotation
                };
                Message message = command.ToMessage();
                message.TargetId = client.UniqueClientId;
                PeerToPeerManager.Instance.MessageRouter.TryEnqueueMessage(message);
            }
        }
        /// <summary>
        /// Generates the module information.
        /// </summary>
        private void GenerateModuleInfo()
        {
            ModuleInfo = new ModuleInfo()
            {
                Description = "Screen sharing hub module",
                Copyright = "Copyright description",
                Id = Guid.Parse("6E74DE91-1458-4793-9110-50DD087E6FCF"),
                Name = "ScreenSharingHubModule",
                SupportedPlatforms = ModuleSupportedPlatform.All
            };
        }
        /// <summary>
        /// Stops all connected clients.
        /// </summary>
        private void StopAllClients()
        {
            _runtimeContext.LogManager.LogMessage(LogLevel.Debug, GetType().Name, string.Format("At StopAllClients, stop all current streamers. SharingClients count: {0}", _sharingClients.Count));
            if (!_allClientsAreBeenStopped)
            {
                _allClientsAreBeenStopped = true;
                lock (_sharingClients)
                {
                    foreach (SharingClient item in _sharingClients)
                    {
                        _runtimeContext.LogManager.LogMessage(LogLevel.Debug, GetType().Name, string.Format("At StopAllClients, stopping: {0}", item));
                        item?.CurrentStreamer?.Stop();
                        if (item?.CurrentStreamer != null)
                            _peerToPeerModuleManager.RemovePresentation(item.CurrentStreamer.SimulatedDisplayViewId);
                    }
                    _sharingClients.Clear();
                }
                _allClientsAreBeenStopped = false;
            }
        }
        /// <summary>
        /// Creates a new sharing client with the default parameters and adds this client to the collection.
        /// </summary>
        /// <param name="message">Message received that triggered the action of create this new sharing client.</param>
        private void CreateSharingClient(Message message)
        {
            ScreenSharingStartRequest request = Serializer.Deserialize<ScreenSharingStartRequest>(message.Data);
            if (request == null) return;
            _runtimeContext.LogManager.LogMessage(LogLevel.Debug, GetType().Name, string.Format("At CreateSharingClient, received {0}", request));
            SharingClient sharingClient = null;
            // We check if it is a supported codec.
            if (_codecs.Contains(request.Codec))
            {
                switch (request.Codec)
                {
                    case Codecs.Rft:
                        if (request.SelectedDisplays != null && request.SelectedDisplays.Count >= 1)
                        {
                            PeerToPeerRftStreamer streamer = new PeerToPeerRftStreamer(_runtimeContext, request.Width, request.Height, Guid.NewGuid())
                            {
                                OriginalSourceId = message.SourceId
                            };
                            sharingClient = new SharingClient(message.SourceId, streamer);
                            if (PeerToPeerManager.Instance.TakeOverPresenters(request.TakeOverToken))
                            {
                                //Gets the main display to determine if a presenter already exists
                                foreach (var element in request.SelectedDisplays.Where(x => x.Id == _mainDisplay.Id))
                                {
                                    foreach (var clients in _sharingClients)
                                    {
                                        ScreenSharingTakeOverNotification command = new ScreenSharingTakeOverNotification(Serializer);
                                        command.DisplayId = element.Id;
                                        Message command2 = command.ToMessage();
                                        command2.TargetId = clients.UniqueClientId;
                                        PeerToPeerManager.Instance.MessageRouter.TryEnqueueMessage(command2);
                                        clients.CurrentStreamer.Stop();
                                        PeerToPeerManager.Instance.ModuleManager.RemovePresentation(clients.CurrentStreamer.SimulatedDisplayViewId);
                                        UserInfo previousUser = PeerToPeerManager.Instance.SessionContext.Users.FirstOrDefault(x => x.Id == clients.UniqueClientId);
                                        if (previousUser != null)
                                        {
                                            previousUser.IsPresenting = false;
                                            ((ICoreSessionContext)PeerToPeerManager.Instance.SessionContext).UpdateUser(previousUser);
                                        }
                                    }
                                    lock (_sharingClients)
                                    {
                                        _sharingClients.Clear();
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            // We create a response to send.
            ScreenSharingStartResponse resultCommand = new ScreenSharingStartResponse(Serializer);
            if (sharingClient != null && LookForSharingClient(sharingClient.UniqueClientId) == null)
            {
                lock (_sharingClients)
                {
                    _sharingClients.Add(sharingClient);
                }
                resultCommand.SessionId = sharingClient.UniqueClientId;
                resultCommand.Success = true;
            }
            else
            {
                resultCommand.Success = false;
            }
            Message resultMessage = resultCommand.ToMessage();
            resultMessage.TargetId = message.SourceId;
            resultMessage.TargetModuleId = message.SourceModuleId;
            _runtimeContext.LogManager.LogMessage(LogLevel.Debug, GetType().Name, string.Format("At CreateSharingClient, sending {0}", resultCommand));
            _runtimeContext.MessageSender.TrySendMessage(resultMessage);
            if (resultCommand.Success && sharingClient != null)
            {
                UserInfo user = PeerToPeerManager.Instance.SessionContext.Users.FirstOrDefault(x => x.Id == sharingClient.CurrentStreamer.OriginalSourceId);
                if (user != null)
                {
                    user.IsPresenting = true;
                    ((ICoreSessionContext)PeerToPeerManager.Instance.SessionContext).UpdateUser(user);
                    PeerToPeerManager.Instance.ModuleManager.AddNewPresentation(sharingClient.CurrentStreamer.SimulatedDisplayViewId, user);
                }
            }
        }
        /// <summary>
        /// Creates the screen sharing capabilities response message.
        /// </summary>
        /// <param name="message">The message.</param>
        private Message CreateScreenSharingCapabilitiesResponseMessage(Message message)
        {
            //Gets the main display (the presenter display)
            _mainDisplay = _runtimeContext.DisplayManager.ClientDisplays.FirstOrDefault(x => x.IsPrimary);
            //Adds it as screen element
            Collection<PhysicalDisplay> screens = new Collection<PhysicalDisplay>();
            screens.Add(_mainDisplay);
            ScreenSharingCapabilitiesResponse response = new ScreenSharingCapabilitiesResponse(Serializer)
            {
                ScreenCount = screens.Count,
                Screens = screens,
                HighPerformanceMousePort = HighPerformanceMousePort,
                Ip = GetCurrentIp()
            };
            //Lists the codecs.
            response.Codecs = _codecs;
            Message responseMessage = response.ToMessage();
            responseMessage.TargetId = message.SourceId;
            responseMessage.TargetModuleId = ModuleInfo.Id;
            return responseMessage;
        }
        /// <summary>
        /// Looks for sharing client.
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <returns>Sharing client</returns>
        SharingClient LookForSharingClient(Guid uniqueId)
        {
            SharingClient sharingClient = null;
            foreach (SharingClient client in _sharingClients)
            {
                if (client.UniqueClientId == uniqueId) sharingClient = client;
            }
            return sharingClient;
        }
        /// <summary>
        /// Gets the current ip of the device.
        /// </summary>
        /// <returns>Ip</returns>
        private string GetCurrentIp()
        {
            //Iterates along all the NICs.
            foreach (NetworkInterface item in NetworkInterface.GetAllNetworkInterfaces())
            {
                //Checks if its active.
                if (item.OperationalStatus == OperationalStatus.Up)
                {
                    IPInterfaceProperties iPProperties = item.GetIPProperties();
                    //Gets all there addresses and iterates along them.
                    foreach (UnicastIPAddressInformation address in iPProperties.UnicastAddresses)
                    {
                        //Checks if its not any default or local address.
                        if (!address.Address.ToString().StartsWith("169.254") && !address.Address.ToString().StartsWith("127.0.0.1")
                            && address.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            //Returns address
                            return address.Address.ToString();
                        }
                    }
                }
            }
            return " ";
        }
        /// <summary>
        /// High performance mouse callback execution.
        /// </summary>
        /// <param name="ar">The ar.</param>
        private void OnHighPerformanceMouse(IAsyncResult ar)
        {
            try
            {
                IPEndPoint from = null;
                byte[] data = _highPerformanceMouseListener.EndReceive(ar, ref from);
                _highPerformanceMouseListener.BeginReceive(OnHighPerformanceMouse, null);
                if (data.Length == 32)
                {
                    // We look for the sender.
                    byte[] bytesIdentifier = new byte[16];
                    Array.Copy(data, bytesIdentifier, 16);
                    Guid identifier = new Guid(bytesIdentifier);
                    // We send the message to the client.
                    lock (_sharingClients)
                    {
                        SharingClient client = LookForSharingClient(identifier);
                        if (client != null)
                        {
                            Message message = new Message { DataType = 21, Data = new byte[16] };
                            message.SourceModuleId = ModuleInfo.Id;
                            // We place the data beyond the identifier of the sender.
                            Array.Copy(data, 16, message.Data, 0, 16);
                            client.CurrentStreamer.IncomingMessage(message);
                        }
                    }
                }
            }
            catch (ObjectDisposedException)
            {
            }
        }
        /// <summary>
        /// Looks for client by streamer id.
        /// </summary>
        /// <param name="id">The identifier.</param>
        private SharingClient LookForClientByPresentationId(Guid id)
        {
            SharingClient sharingClient = null;
            foreach (SharingClient client in _sharingClients)
            {
                if (client.CurrentStreamer.SimulatedDisplayViewId == id) sharingClient = client;
            }
            return sharingClient;
        }

        /// <summary>
        /// Disposes the screen sharing module.
        /// </summary>
        public void Dispose()
        {
            _highPerformanceMouseListener?.Dispose();
        }
    }
}
