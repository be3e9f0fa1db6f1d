/*
 * Coordinates the peer-to-peer hub mode of the Windows core through one lazily created shared
 * instance. ValidateVpro runs a platform check against SMBIOS tables and plug-ins in a vProChecks
 * folder beside the executable, and stores the outcome. SlowInitialize must run once before
 * anything else: it builds the hub session context, command manager, message router and connection
 * manager, copies them into HubCoreRuntimeContext.Instance and wires their events together. The
 * show, hide, start and stop methods then drive the client connection manager and the module
 * manager, and each refuses to act until initialization has completed. Short-lived takeover tokens
 * let a caller clear all current presentations.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Context.Hub;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Telemetry;
using Intel.Alrovel.MessageBreaker;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.VproAndPlatformCheck;
using Intel.Alrovel.Windows.Core.Command.Hub;
using Intel.Alrovel.Windows.Core.Connection;
using Intel.Alrovel.Windows.Core.Connection.Hub;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Display.Client;
using Intel.Alrovel.Windows.Core.Moderation.Hub;
using Intel.Alrovel.Windows.Core.PeerToPeer.Connection;
using Intel.Alrovel.Windows.Core.PeerToPeer.Module;
using Intel.Alrovel.Windows.Core.SmBios;
using Intel.Alrovel.Windows.Core.Utils;
using IPluginHandler = Intel.Alrovel.Windows.Core.VproAndPlatformCheck.IPluginHandler;

namespace Intel.Alrovel.Windows.Core.PeerToPeer
{
    public class PeerToPeerManager : IPeerToPeerManager
    {
        /// <summary>
        /// Issued takeover tokens, each valid for 60 seconds. The collection is also the lock
        /// object for every read and write, so generation, purging and lookup never overlap.
        /// </summary>
        private readonly Collection<TakeOverToken> _takeOverTokens;

        /// <summary>
        /// Guards only the lazy creation of _instance; the token methods lock on _takeOverTokens
        /// instead.
        /// </summary>
        private static readonly object Sync = new object();
        private static PeerToPeerManager _instance;

        /// <summary>
        /// Creates the shared instance on first access. SlowInitialize sets _instance back to null
        /// when its wiring fails, so the next access here builds a fresh, uninitialized manager.
        /// </summary>
        public static PeerToPeerManager Instance
        {
            get
            {
                lock (Sync)
                {
                    if (_instance == null)
                    {
                        _instance = new PeerToPeerManager();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Set only by ValidateVpro; it stays false until that method has run and the check has
        /// passed.
        /// </summary>
        public bool IsVproCapable { get; private set; }
        /// <summary>
        /// Gates the show, hide, start and stop methods; it is set to true as the last step of a
        /// successful SlowInitialize.
        /// </summary>
        public bool IsPeerToPeerSlowInitialized { get; private set; }
        public bool IsPeerToPeerStartUiBeingShown { get; private set; }
        public bool IsPeerToPeerStarted { get; private set; }


        public IHubConnectionManager ConnectionManager { get; set; }
        
        public IHubCoreSessionContext SessionContext { get; set; }

        public ICommandManager CommandManager { get; set; }
        public IClientCoreDisplayManager DisplayManager { get; set; }

        public ILoggingManager LogManager { get; set; }

        /// <summary>
        /// After SlowInitialize, MessageRouter and MessageSender refer to the same
        /// HubQueueMessageRouter object.
        /// </summary>
        public IMessageRouter MessageRouter { get; set; }
        public ICommandSerializer CommandSerializer { get; set; }

        public IPeerToPeerModuleManager ModuleManager { get; set; }
        public IMessageSender MessageSender { get; set; }
        /// <summary>
        /// Set by StartPeerToPeer and set back to null by StopPeerToPeer.
        /// </summary>
        public string MeetingId { get; private set; }

        /// <summary>
        /// Protected, so callers get the shared manager through Instance, while subclasses can
        /// still construct one.
        /// </summary>
        protected PeerToPeerManager()
        {
            _takeOverTokens = new Collection<TakeOverToken>();
        }

        /// <summary>
        /// Returns the platform check outcome and also stores it in IsVproCapable. It loads SMBIOS
        /// tables, builds a plug-in handler over them, runs the check manager on the plug-in folder
        /// and reads that manager's result.
        /// </summary>
        public bool ValidateVpro(CoreRuntimeContext coreRuntimeContext)
        {
            var verifiedPlatformCheck = false;
            try
            {
                bool.TryParse("false", out var skipVProCheck);
                if (skipVProCheck)
                {
                    verifiedPlatformCheck = true;
                    coreRuntimeContext?.LogManager?.LogMessage(LogLevel.Fine, "PeerToPeerManager", "vcheck disabled.");
                }
                else
                {
                    // A missing logger throws here. The outer catch turns that into a false
                    // result, and because there is no logger, nothing gets logged.
                    if (coreRuntimeContext?.LogManager == null) throw new ArgumentNullException(nameof(coreRuntimeContext));

                    // GetSmBiosTables must succeed before the plug-in handler is built on this
                    // manager. Any failure is rewrapped with the original message and ends in the
                    // outer catch, which gives false.
                    ISmBiosManager smBiosManager = new SmBiosManager();
                    try
                    {
                        smBiosManager.GetSmBiosTables();
                    }
                    catch (Exception ex)
                    {
                        throw new SmBiosLoadException("Error while loading the SmBios data, at GetSmBiosTables. Error: " + ex.Message);
                    }

                    IPluginHandler pluginHandler = new PluginHandler(smBiosManager, coreRuntimeContext);

                    // If the executable's directory cannot be resolved, the method returns false
                    // at once. That skips the assignment to IsVproCapable and the info log below.
                    var basePath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
                    if (basePath == null) return false;
                    var foldergroup = System.IO.Path.Combine(basePath, "vProChecks");

                    var vcheckManager = VproCheckManager.GetInstance(foldergroup, coreRuntimeContext);
                    // DoVproCheck must run before GetResult. A null result leaves the answer
                    // false.
                    vcheckManager.DoVproCheck(pluginHandler);
                    var res = vcheckManager.GetResult();
                    if (res != null) verifiedPlatformCheck = res.ValidPlatformCheck;
                }
            }
            catch (Exception e)
            {

                coreRuntimeContext?.LogManager?.LogException("PeerToPeerManager", "At ValidateVpro", e);
                verifiedPlatformCheck = false;
            }
            IsVproCapable = verifiedPlatformCheck;
            coreRuntimeContext?.LogManager?.LogMessage(LogLevel.Info, "PeerToPeerManager", $"At ValidateVpro, {nameof(IsVproCapable)}: {IsVproCapable}");
            return verifiedPlatformCheck;
        }

        /// <summary>
        /// The dependency checks run before the try block, so a null argument throws without
        /// resetting _instance.
        /// </summary>
        public void SlowInitialize(ILoggingManager logManager, IRangerService rangerService, ICommandSerializer commandSerializer,
            IClientCoreDisplayManager displayManager, ITelemetryManager telemetryManager,
            IDispatcherHelper dispatcherHelper, ITimerHelperFactory timerHelperFactory)
        {
            if (logManager == null)
            {
                throw new ArgumentNullException(nameof(logManager), "Unable to SlowInitialize PeerToPeerManager without its dependencies.");
            }

            if (rangerService == null)
            {
                throw new ArgumentNullException(nameof(rangerService), "Unable to SlowInitialize PeerToPeerManager without its dependencies.");
            }

            if (commandSerializer == null)
            {
                throw new ArgumentNullException(nameof(commandSerializer), "Unable to SlowInitialize PeerToPeerManager without its dependencies.");
            }

            if (displayManager == null)
            {
                throw new ArgumentNullException(nameof(displayManager), "Unable to SlowInitialize PeerToPeerManager without its dependencies.");
            }

            if (telemetryManager == null)
            {
                throw new ArgumentNullException(nameof(telemetryManager), "Unable to SlowInitialize PeerToPeerManager without its dependencies.");
            }

            if (dispatcherHelper == null)
            {
                throw new ArgumentNullException(nameof(dispatcherHelper), "Unable to SlowInitialize PeerToPeerManager without its dependencies.");
            }

            if (timerHelperFactory == null)
            {
                throw new ArgumentNullException(nameof(timerHelperFactory), "Unable to SlowInitialize PeerToPeerManager without its dependencies.");
            }

            try
            {
                // A second call is rejected. The flag is set only once all the wiring below is done.
                if (IsPeerToPeerSlowInitialized)
                {
                    throw new InvalidOperationException(GetType().Name + " has already been SlowInitialize.");
                }

                // This manager's properties are filled first because the hub runtime context below
                // copies several of them from _instance.
                CommandSerializer = commandSerializer;
                LogManager = logManager;
                DisplayManager = displayManager;
                SessionContext = new HubSessionContext(logManager);
                CommandManager = new HubCommandManager(commandSerializer);
                // One router object fills both the MessageRouter role and the MessageSender role.
                var messageRouter = new HubQueueMessageRouter(new MessageBreakerHelper(65535));
                _instance.MessageRouter = messageRouter;
                _instance.MessageSender = messageRouter;
                LogManager.LogMessage(LogLevel.Info, "PeerToPeerManager", "SlowInitialize");
                // The hub runtime context is a separate singleton. Each dependency and manager
                // built here is copied into it, so hub-side code reaches the same instances.
                HubCoreRuntimeContext.Instance.LogManager = logManager;
                HubCoreRuntimeContext.Instance.TelemetryManager = telemetryManager;
                HubCoreRuntimeContext.Instance.RangerService = rangerService;
                HubCoreRuntimeContext.Instance.CommandSerializer = commandSerializer;
                HubCoreRuntimeContext.Instance.MeetingManager = new HubMeetingManager(rangerService, logManager);
                // HubModerationManager receives the context object while its SessionContext,
                // CommandManager, router and sender are still unset; those are assigned on the
                // lines just after.
                HubCoreRuntimeContext.Instance.ModerationManager = new HubModerationManager(rangerService, HubCoreRuntimeContext.Instance); 
                HubCoreRuntimeContext.Instance.SessionContext = _instance.SessionContext;
                HubCoreRuntimeContext.Instance.CommandManager = _instance.CommandManager;
                HubCoreRuntimeContext.Instance.MessageRouter = _instance.MessageRouter;
                HubCoreRuntimeContext.Instance.MessageSender = _instance.MessageSender;
                HubCoreRuntimeContext.Instance.DispatcherHelper = dispatcherHelper;
                HubCoreRuntimeContext.Instance.TimerHelperFactory = timerHelperFactory;

                const int port = 0;
                var hubConnectionManager = new PeerToPeerConnectionManager(rangerService,
                        new PeerToPeerConnectionManagerPresenter(),
                        new TcpListenerHelper(port),
                        new CryptoCertificateHelper(),
                        new TcpMessageSenderFactory());

                // The same connection manager is stored both here and in the hub runtime context.
                ConnectionManager = hubConnectionManager;
                HubCoreRuntimeContext.Instance.ConnectionManager = hubConnectionManager;
                // ModuleManager is handed this manager only after the other properties above are
                // set.
                ModuleManager = new PeerToPeerModuleManager(logManager, this);
                
                // Messages that become available on the router are handed to the connection
                // manager.
                HubCoreRuntimeContext.Instance.MessageRouter.MessageAvailable += hubConnectionManager.OnMessageAvailable;
                // This requires the client runtime context's ConnectionManager to be set already.
                hubConnectionManager.PeerToPeerHubReady += ClientCoreRuntimeContext.Instance.ConnectionManager.OnPeerToPeerHubReady;
                // Session start and end events from the connection layer feed telemetry and the
                // meeting manager.
                ConnectionManager.StartSession += HubCoreRuntimeContext.Instance.TelemetryManager.StartSession;
                ConnectionManager.EndSession += HubCoreRuntimeContext.Instance.MeetingManager.OnEndSession;

                // Multicast handlers run in subscription order. On a user update, the reconnect
                // role is therefore assigned before the module manager and the command manager see
                // the change.
                SessionContext.UserUpdated += ConnectionManager.AssignRoleToReconnectId;

                SessionContext.UserUpdated += ModuleManager.OnUserInfoChanged;
                SessionContext.UserUpdated += CommandManager.OnUserInfoChanged;

                // Changes to moderation mode and to the session lock state reach only the module
                // manager.
                SessionContext.ModerationModeUpdated += ModuleManager.OnModerationModeUpdated;
                SessionContext.SessionLocked += ModuleManager.OnLockSession;
                SessionContext.SessionUnlocked += ModuleManager.OnUnlockSession;
                // The local hub's own info is recorded as this hub and added to the hub list,
                // after all handlers are attached.
                var myHubInfo = HubSessionContext.CreateMyHubInfo();
                SessionContext.UpdateMyHubInfo(myHubInfo);
                SessionContext.Hubs.Add(myHubInfo);
                IsPeerToPeerSlowInitialized = true;
            }
            catch (Exception ex)
            {
                logManager.LogException("PeerToPeerManager", "Error at SlowInitialize.", ex);
                // A failed wiring drops the half-built singleton, so the next call starts on a new
                // one; the re-entry rejection keeps the working one.
                if (!IsPeerToPeerSlowInitialized)
                {
                    _instance = null;
                }

                throw;
            }
        }

        /// <summary>
        /// Asks the client connection manager to show the start UI. Errors, including a call made
        /// before SlowInitialize, are logged and swallowed, and the flag is left false.
        /// </summary>
        public void ShowPeerToPeerStartUi()
        {
            try
            {
                if (!IsPeerToPeerSlowInitialized)
                {
                    throw new InvalidOperationException($"Unable to ShowPeerToPeerStartUi since IsPeerToPeerSlowInitialized is false");
                }
                LogManager.LogMessage(LogLevel.Info, "PeerToPeerManager", $"ShowPeerToPeerStartUi");
                ClientCoreRuntimeContext.Instance.ConnectionManager.DefaultConnectionModule_ShowPeerToPeerStartUi();
                // Set only after the UI call returns without throwing.
                IsPeerToPeerStartUiBeingShown = true;
            }
            catch (Exception ex)
            {
                IsPeerToPeerStartUiBeingShown = false;
                LogManager.LogException(GetType().Name, "Error at ShowPeerToPeerUi.", ex);
            }
        }

        /// <summary>
        /// The flag is cleared before the UI call, so it reads false even when hiding throws.
        /// Errors are logged and not rethrown.
        /// </summary>
        public void HidePeerToPeerStartUi()
        {
            try
            {
                if (!IsPeerToPeerSlowInitialized)
                {
                    throw new InvalidOperationException($"Unable to HidePeerToPeerStartUi since IsPeerToPeerSlowInitialized is false");
                }
                IsPeerToPeerStartUiBeingShown = false;
                LogManager.LogMessage(LogLevel.Info, "PeerToPeerManager", $"HidePeerToPeerStartUi");
                ClientCoreRuntimeContext.Instance.ConnectionManager.DefaultConnectionModule_HidePeerToPeerStartUi();
            }
            catch (Exception ex)
            {
                LogManager.LogException(GetType().Name, "Error at HidePeerToPeerStartUi.", ex);
            }
        }

        
        /// <summary>
        /// Unlike the UI methods, this method rethrows failures after logging them, with
        /// IsPeerToPeerStarted forced to false.
        /// </summary>
        public void StartPeerToPeer(string meetingId)
        {
            try
            {
                if (!IsPeerToPeerSlowInitialized)
                {
                    throw new InvalidOperationException($"Unable to StartPeerToPeer since IsPeerToPeerSlowInitialized is false");
                }
                LogManager.LogMessage(LogLevel.Info, "PeerToPeerManager", $"StartPeerToPeer");
                // MeetingId is stored before the connection modules start, so it keeps the new
                // value even if starting throws.
                MeetingId = meetingId;
                ConnectionManager.StartConnectionModules();
                IsPeerToPeerStarted = true;
            }
            catch (Exception ex)
            {
                LogManager.LogException(GetType().Name, "Error at StartPeerToPeer.", ex);
                IsPeerToPeerStarted = false;
                throw;
            }
        }

        /// <summary>
        /// The flag and MeetingId are cleared first. Then the connection modules, the modules and
        /// the queued router messages are stopped or cleared, in that order. A throw from any step
        /// is logged and swallowed, and the steps after it are skipped.
        /// </summary>
        public void StopPeerToPeer()
        {

            try
            {
                if (!IsPeerToPeerSlowInitialized)
                {
                    throw new InvalidOperationException($"Unable to StopPeerToPeer since IsPeerToPeerSlowInitialized is false");
                }

                IsPeerToPeerStarted = false;
                LogManager.LogMessage(LogLevel.Info, "PeerToPeerManager", $"StopPeerToPeer");
                MeetingId = null;
                ConnectionManager?.StopConnectionModules();
                ModuleManager.StopModules();
                MessageRouter.ClearMessages();
            }
            catch (Exception ex)
            {
                LogManager.LogException(GetType().Name, "Error at ShowPeerToPeerUi.", ex);
            }
        }

        /// <summary>
        /// Purges expired tokens first, so the list holds only tokens that were still live when the
        /// last token was generated. The new token is a fresh Guid valid for 60 seconds from now:
        /// issued at t=0 s, it expires at t=60 s. The method always returns true.
        /// </summary>
        public bool GenerateTakeOverToken(out TakeOverToken takeOverToken)
        {
            ClearExpiredTakeOverTokens();
            takeOverToken = new TakeOverToken();
            takeOverToken.Token = Guid.NewGuid();
            takeOverToken.UtcExpirationDate = DateTime.UtcNow.AddSeconds(60);
            lock (_takeOverTokens)
            {
                _takeOverTokens.Add(takeOverToken);
            }

            return true;
        }

        /// <summary>
        /// Accepts any stored token whose Guid matches and whose expiry has not passed. The
        /// comparison is &lt;=, so a token issued at t=0 s still works at exactly t=60 s. The token
        /// is not removed on use, so it can take over again until it expires. On success, all
        /// presentations are removed while the lock is held.
        /// </summary>
        public bool TakeOverPresenters(Guid takeOverToken)
        {
            lock (_takeOverTokens)
            {
                if (_takeOverTokens.Any(x => x.Token == takeOverToken && DateTime.UtcNow <= x.UtcExpirationDate))
                {
                    ModuleManager.RemoveAllPresentations();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An event handler that ignores both sender and userInfo and stops peer-to-peer mode
        /// entirely.
        /// </summary>
        public void OnConnectionLost(object sender, UserInfo userInfo)
        {
            StopPeerToPeer();
        }

        /// <summary>
        /// Passes the call through to the module manager; failures are logged, not rethrown.
        /// </summary>
        public void UpdateRemoteAnnotations(Guid presentationId, bool enableRemoteAnnotations)
        {
            try
            {
                ModuleManager.UpdateRemoteAnnotations(presentationId, enableRemoteAnnotations);
            }
            catch (Exception ex)
            {
                LogManager.LogException(GetType().Name, "Unable to UpdateRemoteAnnotations", ex);
            }
        }

        /// <summary>
        /// Lists one state flag per line under the type name; MeetingId is not included.
        /// </summary>
        public override string ToString()
        {
            var message = GetType().Name + ":"
                                         + $"{Environment.NewLine}{nameof(IsVproCapable)}: {IsVproCapable}"
                                         + $"{Environment.NewLine}{nameof(IsPeerToPeerSlowInitialized)}: {IsPeerToPeerSlowInitialized}"
                                         + $"{Environment.NewLine}{nameof(IsPeerToPeerStartUiBeingShown)}: {IsPeerToPeerStartUiBeingShown}"
                                         + $"{Environment.NewLine}{nameof(IsPeerToPeerStarted)}: {IsPeerToPeerStarted}";

            return message;
        }

        /// <summary>
        /// Expired entries are gathered first and removed in a second pass, because removing from a
        /// Collection while enumerating it throws InvalidOperationException. GenerateTakeOverToken
        /// calls this before taking its own lock, so the lock taken here is what covers the purge.
        /// </summary>
        private void ClearExpiredTakeOverTokens()
        {
            lock (_takeOverTokens)
            {
                var toRemove = new Collection<TakeOverToken>();
                foreach (var takeOverToken in _takeOverTokens)
                {
                    if (DateTime.UtcNow > takeOverToken.UtcExpirationDate)
                    {
                        toRemove.Add(takeOverToken);
                    }
                }

                foreach (var token in toRemove)
                {
                    _takeOverTokens.Remove(token);
                }
            }
        }
    }
}
