/*
 * Routes incoming peer-to-peer messages to two feature modules, screen sharing and remote view,
 * and passes presentation, annotation and screenshot requests on to the module that owns each
 * feature. Raw messages enter through MessageReceived and go through a MessageBreakerHelper. Only
 * reassembled messages reach OnCompleteMessage, which picks the target module by comparing module
 * ids. Both modules receive this manager in their constructors. ModulesInformation is built once,
 * with screen sharing first and remote view second.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Display.Hub;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.MessageBreaker;
using Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule;
using Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module
{
    public class PeerToPeerModuleManager : IPeerToPeerModuleManager, IDisposable
    {
        private readonly PeerToPeerScreenSharing _peerToPeerScreenSharing;
        private readonly PeerToPeerRemoteView _peerRemoteView;
        private readonly MessageBreakerHelper _messageBreaker;

        private ILoggingManager LogManager { get; }

        /// <summary>
        /// The runtime context must already have SessionContext, LogManager and MessageRouter set,
        /// because this constructor reads all three. PeerToPeerManager.SlowInitialize assigns them
        /// before it creates this manager.
        /// </summary>
        public PeerToPeerModuleManager(ILoggingManager logManager, PeerToPeerManager peerToPeerRuntimeContext)
        {
            LogManager = logManager;
            _peerToPeerScreenSharing = new PeerToPeerScreenSharing(peerToPeerRuntimeContext, peerToPeerRuntimeContext.LogManager, this);
            peerToPeerRuntimeContext.SessionContext.UserRemoved += _peerToPeerScreenSharing.OnUserRemoved;
            _peerRemoteView = new PeerToPeerRemoteView(peerToPeerRuntimeContext, this);
            
            ModulesInformation = new Collection<ModuleFullInfo>();
            ModulesInformation.Add(new ModuleFullInfo()
            {
                HtmlContentOrUrl = string.Empty,
                Info = _peerToPeerScreenSharing.ModuleInfo,
                Image = null,
                FeatureModuleType = FeatureModuleType.Standard
            });
            ModulesInformation.Add(new ModuleFullInfo()
            {
                HtmlContentOrUrl = string.Empty,
                Info = _peerRemoteView.ModuleInfo,
                Image = null,
                FeatureModuleType = FeatureModuleType.Standard
            });
            // The breaker is sized from the router's CurrentMessageSize, so reassembly uses the
            // router's chunk limit. Its CompleteMessage event is the only route in this class by
            // which messages reach the modules.
            _messageBreaker = new MessageBreakerHelper(peerToPeerRuntimeContext.MessageRouter.CurrentMessageSize);
            _messageBreaker.CompleteMessage += OnCompleteMessage;
        }

        public Collection<ModuleFullInfo> ModulesInformation { get; }

        /// <summary>
        /// Returns true when the breaker took the message without throwing, which does not mean a
        /// complete message has been delivered yet. Any exception is logged and reported as false
        /// instead of being propagated.
        /// </summary>
        public bool MessageReceived(Message messageReceived)
        {
            try
            {
                _messageBreaker.IncomingNewMessage(messageReceived);
                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogException(GetType().Name, "Error at MessageReceived.", ex);
                return false;
            }
        }

        /// <summary>
        /// The two checks are independent, so a message that matches neither module id is dropped.
        /// Both checks share one try block, so an exception from the screen-sharing module skips
        /// the remote-view check for that message.
        /// </summary>
        public void OnCompleteMessage(object sender, Message message)
        {
            try
            {
                if (_peerToPeerScreenSharing.ModuleInfo.Id == message.TargetModuleId)
                {
                    _peerToPeerScreenSharing.IncomingMessage(message);
                }
                if(_peerRemoteView.ModuleInfo.Id == message.TargetModuleId)
                {
                    _peerRemoteView.IncomingMessage(message);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException(GetType().Name, "Error at MessageReceived.", ex);
            }
        }

        /// <summary>
        /// Screen sharing stops first. If its Stop throws, the remote view is not stopped, and the
        /// exception is logged rather than rethrown.
        /// </summary>
        public void StopModules()
        {
            try
            {
                LogManager.LogMessage(LogLevel.Info, GetType().Name, "StopModules");
                _peerToPeerScreenSharing.Stop();
                _peerRemoteView.Stop();
            }
            catch (Exception exc)
            {
                LogManager.LogException(GetType().Name, "At StopModules", exc);
                Console.WriteLine(exc);
            }
        }

        public void UpdateRemoteAnnotations(Guid presentationId, bool enableRemoteAnnotations)
        {
            _peerRemoteView.UpdateRemoteAnnotations(presentationId, enableRemoteAnnotations);
        }

        public void OnModerationModeUpdated(object sender, ModerationMode e)
        {
        }

        public void OnLockSession(object sender, EventArgs e)
        {
        }

        public void OnUnlockSession(object sender, EventArgs e)
        {
        }

        public void OnUserConnected(object sender, UserInfo e)
        {
        }

        public void OnUserInfoChanged(object sender, UserInfo e)
        {
        }

        public void OnUserDisconnected(object sender, UserInfo e)
        {
        }

        /// <summary>
        /// The null-conditional call makes this return null when no streamer has the given display
        /// view id.
        /// </summary>
        public byte[] GetScreenShot(Guid displayViewId)
        {
            var streamer = _peerToPeerScreenSharing.FindStreamerById(displayViewId);
            var screenshot = streamer?.GetScreenShot();
            return screenshot;
        }

        /// <summary>
        /// Reads display and hub information from PeerToPeerManager.Instance, so SlowInitialize
        /// must have run first. PhysicalDisplay stays null when no client display is primary.
        /// </summary>
        public void AddNewPresentation(Guid presentationId, UserInfo userInfo)
        {
            var displayView = new DisplayView();
            displayView.Id = presentationId;
            PhysicalDisplay physicalDisplay = PeerToPeerManager.Instance.DisplayManager.ClientDisplays.FirstOrDefault(x => x.IsPrimary);
            // Changes the caller's UserInfo: Initials becomes the first character of Name, so a
            // name starting with "M" gives "M". A null or empty Name leaves Initials as it was.
            if (!string.IsNullOrEmpty(userInfo.Name))
            {
                userInfo.Initials = userInfo.Name.ToCharArray()[0].ToString();
            }
            var hubAllocationInfo = new HubAllocationInfo()
            {
                PhysicalDisplay = physicalDisplay,
                ModuleOwnerId = Guid.Parse("6E74DE91-1458-4793-9110-50DD087E6FCF"),
                ViewType = HubDisplayViewType.Captured,
                UserInfo = userInfo,
                TakeOverToken = Guid.Empty,
                FriendlyName = $"Screen sharing view:{userInfo.Id}",
            };
            displayView.HubAllocationInfo = hubAllocationInfo;
            // Attaches this hub's own info, taken from SessionContext.MyHubInfo, to the allocation
            // before the view is handed to the remote-view module.
            displayView.HubAllocationInfo.HubInfo = PeerToPeerManager.Instance.SessionContext.MyHubInfo;
            _peerRemoteView.AddNewPresentation(displayView);
        }

        public void RemovePresentation(Guid presentationId)
        {
            _peerRemoteView.RemovePresentation(presentationId);
        }

        public void RemoveAllPresentations()
        {
            _peerRemoteView.RemoveAllPresentations();
        }

        public void SendAnnotations(Guid userId, Stroke annotation)
        {
            _peerToPeerScreenSharing.SendAnnotations(userId, annotation);
        }

        public void Dispose()
        {
            _peerToPeerScreenSharing?.Dispose();
        }
    }
}
