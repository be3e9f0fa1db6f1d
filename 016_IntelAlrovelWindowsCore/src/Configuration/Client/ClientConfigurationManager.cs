/*
 * Loads the client's configuration profile, keeps it refreshed and reacts when it arrives.
 * GetProfileProperties fills the shared all, core and module property lists under three nested
 * locks. It reads a local profile.json when one exists and otherwise asks RangerService, while
 * guests get no properties at all. GetProfile runs it once at load; on success it fetches modules
 * and org units in the background, then raises VipConfigurationLoaded before ConfigurationLoaded,
 * whose handlers set the preview preference and start peer-to-peer. A 3000 ms timer repeats the
 * fetch, and any update that arrives during a session is held until EndSession.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Configuration;
using Intel.Alrovel.Common.Context.Client;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Display.Client;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.UiControls.Lang;
using Intel.Alrovel.Utilities.Extension;
using Intel.Alrovel.Windows.Core.Configuration.Hub;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Manifest;
using Intel.Alrovel.Windows.Core.PeerToPeer;
using Intel.Alrovel.Windows.Core.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Intel.Alrovel.Windows.Core.Configuration.Client
{
    public class ClientConfigurationManager : ConfigurationManager
    {
        /// <summary>
        /// Module id used to recognise core entries in the profile and to key the default core
        /// properties.
        /// </summary>
        private const string CoreModuleId = "1afb986d-ddf7-476e-bf64-70cb170731fd";
        /// <summary>
        /// ScreenSharingClientModuleId and ClientRemoteViewModuleId are the manifest ids of the two
        /// modules handed to guests by GetModulesForGuest.
        /// </summary>
        private const string ScreenSharingClientModuleId = "6e74de91-1458-4793-9110-50dd087e6fcf";
        private const string ClientRemoteViewModuleId = "964767aa-99e7-42ff-bd0b-b2a030eb5658";
        /// <summary>
        /// Default for MaxFileSize in bytes: 2147483648 = 2 × 1024 × 1024 × 1024, so 2 GiB.
        /// </summary>
        private const long DefaultMaxFileSizeBytes = 2147483648L;

        /// <summary>
        /// Set by StartSession and cleared by EndSession; while true, the timer only records that
        /// an update is pending.
        /// </summary>
        private bool _sessionStarted;
        /// <summary>
        /// Set by the timer when a fresh profile loads during a session, and consumed by
        /// EndSession, which raises ConfigurationUpdated once and clears it.
        /// </summary>
        private bool _newConfigUpdateAvailable;

        /// <summary>
        /// Raised by GetProfile before ConfigurationLoaded, so subscribers see core properties such
        /// as the preview preference before peer-to-peer start-up begins.
        /// </summary>
        public event EventHandler VipConfigurationLoaded;
        /// <summary>
        /// Polls the profile every 3000 ms once started; System.Timers raises Elapsed on a
        /// thread-pool thread, which is why GetProfileProperties locks the lists.
        /// </summary>
        public Timer UpdateConfigurationCheckTimer { get; private set; }

        private ClientDisplayView RangerConnectionUiDisplayView { get; set; }

        /// <summary>
        /// A client counts as a guest whenever the runtime context holds a guest access model;
        /// guests skip profile download, get hardcoded modules and never start peer-to-peer.
        /// </summary>
        private bool IsGuest => ClientCoreRuntimeContext.Instance.GuestAccessModel != null;

        /// <summary>
        /// Shared buffer for the raw profile entries, filled by GetLocalProfile or replaced by the
        /// cloud "data" array, and read only inside GetProfileProperties' locks.
        /// </summary>
        private JArray _dataProfile = new JArray();

        /// <summary>
        /// Both constructors end in InitializeConfigurationManager, so the core defaults, timer and
        /// event handlers exist before any profile is loaded.
        /// </summary>
        public ClientConfigurationManager(Intel.Alrovel.Windows.Core.Connection.Ranger.IRangerService rangerService, Intel.Alrovel.Common.Logging.ILoggingManager loggingManager) : base(rangerService, loggingManager)
        {
            InitializeConfigurationManager();
        }

        public ClientConfigurationManager(Intel.Alrovel.Common.Logging.ILoggingManager loggingManager) : base(loggingManager)
        {
            InitializeConfigurationManager();
        }

        /// <summary>
        /// Runs the whole first load on the caller's thread; module and org unit fetches still
        /// continue in the background afterwards.
        /// </summary>
        public override void LoadConfigurationSync()
        {
            GetProfile();
        }

        /// <summary>
        /// Once a connection is ready, the Ranger connection UI is no longer needed and is released
        /// if it is still allocated.
        /// </summary>
        public override void OnConnectionReady(object sender, UserInfo userInfo)
        {
            DeallocateRangerConnectionUi();
        }
        public override void OnConnectionLost(object sender, UserInfo userInfo)
        {
        }

        /// <summary>
        /// The update is raised before the flag is set, so this call always notifies; later timer
        /// updates wait for EndSession.
        /// </summary>
        public override void StartSession(object sender, EventArgs e)
        {
            RaiseConfigurationUpdated(this, EventArgs.Empty);
            _sessionStarted = true;
        }

        public override void EndSession(object sender, EventArgs e)
        {
            // The flag is cleared before the pending update is raised, so the event sees the
            // session as ended.
            _sessionStarted = false;

            if (_newConfigUpdateAvailable)
            {
                RaiseConfigurationUpdated(this, EventArgs.Empty);
                _newConfigUpdateAvailable = false;
            }
        }

        /// <summary>
        /// The command is upper-cased before matching, so "connect" and "Connect" both reach
        /// ProcessGuestUri; a null command matches no case and does nothing.
        /// </summary>
        public override void OnAlrovelUriLoaded(object sender, EventArgs eventArgs)
        {
            if (ClientCoreRuntimeContext.Instance.AlrovelUriHandlerApp.AlrovelUri == null) return;

            switch (ClientCoreRuntimeContext.Instance.AlrovelUriHandlerApp.AlrovelUri.Command?.ToUpper())
            {
                case "CONNECT":
                    ProcessGuestUri();
                    break;
            }
        }

        /// <summary>
        /// Adds the property only when no entry with the same key exists; an existing entry is left
        /// as it is, and CommonPropertiesUpdated is raised in both cases.
        /// </summary>
        public override void UpdateCommonProperty(KeyValuePair property)
        {
            try
            {
                // A null property or a null key returns early without raising the event.
                if (property?.Key == null) return;

                var existingProperty = CommonProperties.FirstOrDefault(c => c.Key == property.Key);
                if (existingProperty == null)
                {
                    CommonProperties.Add(property);
                }

                RaiseCommonPropertiesUpdated(this, EventArgs.Empty);
            }
            catch (Exception exception)
            {
                LoggingManager.LogException(GetType().Name, "At UpdateCommonProperty", exception);
            }
        }

        /// <summary>
        /// Wraps the base raise so that an exception thrown there is logged and not passed back to
        /// the timer or session callers.
        /// </summary>
        public override void RaiseConfigurationUpdated(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.LogMessage(LogLevel.Info, GetType().Name, $"Raising {nameof(ConfigurationUpdated)} event");
                base.RaiseConfigurationUpdated(sender, e);
            }
            catch (Exception exception)
            {
                LoggingManager.LogException(GetType().Name, "At RaiseConfigurationUpdated", exception);
            }
        }

        private void InitializeConfigurationManager()
        {
            // The core list has to exist before the defaults are written into it on the next line.
            CorePropertiesList = new List<ConfigurationProperty>();

            //Initialize default core properties values
            InitializeCorePropertiesDefaultValue();

            // The timer is created but not started here, and AutoReset keeps its default, so a
            // started timer fires every 3000 ms until stopped.
            UpdateConfigurationCheckTimer = new Timer
            {
                Interval = 3000
            };
            UpdateConfigurationCheckTimer.Elapsed += UpdateConfigurationCheckTimer_Elapsed;

            // Both handlers are attached here rather than at each raise, so every raise of these
            // events, including the one from ProcessGuestUri, reaches them.
            VipConfigurationLoaded += OnVipConfigurationLoaded;
            ConfigurationLoaded += OnConfigurationLoaded;
        }

        private void ProcessGuestUri()
        {
            // Only a guest client reacts to the CONNECT command.
            if (!IsGuest) return;

            LoggingManager.LogMessage(LogLevel.Info, GetType().Name, $"At ProcessGuestUri, clearing configuration list");
            // A guest whose configuration had already loaded gets its lists emptied, and
            // ConfigurationLoaded is raised again; since IsGuest is true, OnConfigurationLoaded
            // then returns without starting peer-to-peer.
            if (IsConfigurationLoaded)
            {
                CleanUpConfigurationLists();
                RaiseConfigurationLoaded(this, EventArgs.Empty);
            }
            // Marking the configuration as not loaded lets the next load treat the guest as a
            // fresh start.
            IsConfigurationLoaded = false;
            if (RangerConnectionUiDisplayView != null) DeallocateRangerConnectionUi();
        }

        /// <summary>
        /// The locks are taken in the order all, core, then module, the same order that
        /// GetProfileProperties uses.
        /// </summary>
        private void CleanUpConfigurationLists()
        {
            lock (PropertiesList)
            {
                lock (CorePropertiesList)
                {
                    lock (ModulePropertiesList)
                    {
                        CorePropertiesList.Clear();
                        ModulePropertiesList.Clear();
                        PropertiesList.Clear();
                    }
                }
            }
        }
        private void GetProfile()
        {
            try
            {
                // Only Success continues the start-up; three results show a pop-up and shut the
                // app down, and every other result leaves the configuration unloaded.
                switch (GetProfileProperties())
                {
                    case GetProfileResult.Success:
                        IsConfigurationLoaded = true;

                        // Modules are fetched on a background task registered with TaskManager, so
                        // ModulesUpdated may fire before or after the loaded events below.
                        var modulesTask = ClientCoreRuntimeContext.Instance.TaskHelper.RunAsync(GetModules,
                            exception =>
                            {
                                LoggingManager.LogException(GetType().Name, "At GetProfile, on Success, RunAsync GetModules", exception);
                            });
                        ClientCoreRuntimeContext.Instance.TaskManager.SetModules(modulesTask);

                        // This task is not stored, and its failures are only logged.
                        var taskUpdateOus = ClientCoreRuntimeContext.Instance.TaskHelper.RunAsync(UpdateOusFromMachineName,
                            exception =>
                            {
                                LoggingManager.LogException(GetType().Name, "At GetProfile, on Success, RunAsync UpdateOusFromMachineName", exception);
                            });
                        
                        // The order matters: the Vip handler sets SupportsPreview first, and the
                        // ConfigurationLoaded handler then starts peer-to-peer from the same core
                        // properties.
                        RaiseVipConfigurationLoaded(this, EventArgs.Empty);
                        RaiseConfigurationLoaded(this, EventArgs.Empty);
                        break;
                    case GetProfileResult.WrongNumberParameters:
                        //Missing headerparameter, cannot connect
                        ClientCoreRuntimeContext.Instance.UiManager.MessagePopUpUi.ShowOkPopUp(
                            StringResources.U4_ShowOkPopUp_UnableToCommunicateWithServerMissingHeaderParameters,
                            StringResources.U4_Setup_ServerError);
                        ClientCoreRuntimeContext.Instance.ShutdownApp(true);
                        break;
                    case GetProfileResult.UnknownOrgId:
                        //Wrong orgId
                        ClientCoreRuntimeContext.Instance.UiManager.MessagePopUpUi.ShowOkPopUp(
                            StringResources.U4_ShowOkPopUp_TheOrganizationIdentifierWasNotRecognized, StringResources.U4_ShowOkPopUp_UnrecognizedOrgId);
                        ClientCoreRuntimeContext.Instance.ShutdownApp(false);
                        break;
                    case GetProfileResult.UnknownLongToken:
                        //Wrong long token
                        ClientCoreRuntimeContext.Instance.UiManager.MessagePopUpUi.ShowOkPopUp(
                            StringResources.U4_ShowOkPopUp_ThePairingTokenIsUnauthorized, StringResources.U4_ShowOkPopUp_UnauthorizedPairingToken);
                        ClientCoreRuntimeContext.Instance.ShutdownApp(true);
                        break;
                    // Covers ServiceError, Null, ConfigurationNeeded and UnknownResponse: no
                    // pop-up and no shutdown, just an unloaded state and a hidden peer-to-peer
                    // start UI.
                    default:
                        IsConfigurationLoaded = false;
                        ClientCoreRuntimeContext.Instance.PeerToPeerManager.HidePeerToPeerStartUi();
                        break;
                }
            }
            catch (Exception exception)
            {
                // An exception from the profile fetch ends in the same state as the default case,
                // without shutting down.
                LoggingManager.LogException(GetType().Name, "At GetProfile", exception);
                IsConfigurationLoaded = false;
                ClientCoreRuntimeContext.Instance.PeerToPeerManager?.HidePeerToPeerStartUi();
            }
        }

        private void GetModules ()
        {
            try
            {
                // Guests never query the version manifest; they always get the two hardcoded
                // modules.
                if (IsGuest)
                {
                    GetModulesForGuest();
                }
                else
                {
                    Modules = new System.Collections.ObjectModel.Collection<ManifestJson>(RangerService.GetClientVersionManifest());
                }

                //Raise event to load the modules
                LoggingManager.LogMessage(LogLevel.Info, GetType().Name, $"Configuration has {Modules.Count} modules. Raising ModulesUpdated event");
                // Raised after the branch on either path, so listeners get the event even if
                // GetModulesForGuest logged a failure.
                RaiseModulesUpdated(this, EventArgs.Empty);
            }
            catch (Exception exception)
            {
                LoggingManager.LogException(GetType().Name, "At GetModules", exception);
            }
        }

        private void UpdateOusFromMachineName()
        {
            try
            {
                // An empty or null result skips the Ranger call, and only a debug message is
                // logged.
                string orgUnits = ClientCoreRuntimeContext.Instance.ActiveDirectoryHelper.GetOrgUnitFromMachineName();

                if (!string.IsNullOrEmpty(orgUnits))
                {
                    // Org units are sent with the device's pairing token, the same token used to
                    // fetch the profile.
                    RangerService
                    .UpdateOus(ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken, orgUnits);

                    LoggingManager.LogMessage(LogLevel.Debug, GetType().Name, $"At {nameof(UpdateOusFromMachineName)}, " +
                        $"Org Units updated for the Client.");
                }
                else
                {
                    LoggingManager.LogMessage(LogLevel.Debug, GetType().Name, $"At {nameof(UpdateOusFromMachineName)}, " +
                        $"no Org Units found for the Client.");
                }
            }
            catch (Exception exception)
            {
                LoggingManager.LogException(GetType().Name, $"At {nameof(UpdateOusFromMachineName)}", exception);
            }
        }

        /// <summary>
        /// Repeats the profile fetch for polling; unlike GetProfile, a failing result neither shows
        /// a pop-up nor shuts down, and the current lists stay in place until the next success.
        /// </summary>
        private void UpdateConfigurationCheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                GetProfileResult result;

                switch (result = GetProfileProperties())
                {
                    case GetProfileResult.Success:
                        // Outside a session the update is raised at once; inside one it is
                        // deferred to EndSession, so several timer hits during a session give one
                        // event.
                        if (!_sessionStarted)
                        {
                            RaiseConfigurationUpdated(this, EventArgs.Empty);
                        }
                        else
                        {
                            _newConfigUpdateAvailable = true;
                        }
                        break;
                    // These results are ignored, and the next tick simply tries again.
                    case GetProfileResult.ServiceError:
                    case GetProfileResult.WrongNumberParameters:
                    case GetProfileResult.UnknownOrgId:
                    case GetProfileResult.UnknownLongToken:
                    case GetProfileResult.ConfigurationNeeded:
                    case GetProfileResult.UnknownResponse:
                    case GetProfileResult.Null:
                        break;
                }
            }
            catch (Exception exception)
            {
                LoggingManager.LogException(GetType().Name, "At UpdateConfigurationCheckTimer_Elapsed, trying to GetProfileProperties from Ranger", exception);
            }
        }

        private void GetModulesForGuest()
        {
            try
            {
                //NOTE: ScreenSharing has been hardcoded as has not way to connect as guest as the module is not browser compatible yet.
                var screenSharing = new ManifestJson
                {
                    IsCore = false,
                    ManifestId = ScreenSharingClientModuleId,
                    EntryPoint = "ScreenSharingClientModule.dll"
                };

                //NOTE: ClientRemoteView has been hardcoded as has not way to connect as guest as the module is not browser compatible yet.
                var clientRemoteView = new ManifestJson
                {
                    IsCore = false,
                    ManifestId = ClientRemoteViewModuleId,
                    EntryPoint = "ClientRemoteViewModule.dll"
                };

                // Replaces Modules with exactly these two non-core entries; any manifest list held
                // before is dropped.
                Modules = new System.Collections.ObjectModel.Collection<ManifestJson> { screenSharing, clientRemoteView };
            }
            catch (Exception exception)
            {
                LoggingManager.LogException(GetType().Name, "At GetModulesForGuest", exception);
            }
        }

        /// <summary>
        /// This returns true only if profile.json exists next to the executable and parses as a
        /// JSON array. Its entries are appended to _dataProfile, which the caller clears first.
        /// </summary>
        private bool GetLocalProfile()
        {
            try
            {
                // The path is the app base directory plus "profile.json".
                var profileFileName = AppDomain.CurrentDomain.BaseDirectory + "profile.json";
                if (File.Exists(profileFileName))
                {
                    using (StreamReader sr = new StreamReader(profileFileName))
                    {
                        using (JsonReader reader = new JsonTextReader(sr))
                        {
                            JsonSerializer serializer = new JsonSerializer();
                            // The file has to be a JSON array at its top level; any read or parse
                            // failure is logged below and returns false, so the caller falls back
                            // to the cloud.
                            List<JToken> data = serializer.Deserialize<List<JToken>>(reader);
                            foreach (var item in data)
                            {
                                _dataProfile.Add(item);
                            }
                            return true;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exception)
            {
                LoggingManager.LogMessage(LogLevel.Error, GetType().Name, "Error in GetLocalProfile: " + exception);
                return false;
            }
        }

        /// <summary>
        /// The order is guest, then local file, then cloud. Guests succeed with an empty profile.
        /// The code 200, or a code that cannot be parsed, falls through to read "data". A missing
        /// or null "data" leaves the profile empty, which still returns Success with no properties.
        /// </summary>
        private GetProfileResult GetProfileProperties()
        {
            // The all, core and module locks are taken in the same order as in
            // CleanUpConfigurationLists, so the timer thread and a guest cleanup cannot deadlock
            // on each other.
            lock (PropertiesList)
            {
                lock (CorePropertiesList)
                {
                    lock (ModulePropertiesList)
                    {
                        if (IsGuest)
                        {
                            // Guests return before the lists are rebuilt, so whatever they hold,
                            // empty after ProcessGuestUri, stays as it is.
                            _dataProfile.Clear();
                            return GetProfileResult.Success;
                        }
                        // Only the all and module lists are replaced on each fetch;
                        // CorePropertiesList persists, so core defaults and earlier values survive
                        // unless the profile overrides them.
                        ModulePropertiesList = new List<ConfigurationProperty>();
                        PropertiesList = new List<ConfigurationProperty>();

                        _dataProfile.Clear();
                        if (!GetLocalProfile())
                        {
                            // A failed local read may have appended some entries before it threw,
                            // so the buffer and lists are emptied again before the cloud call.
                            _dataProfile.Clear();
                            ModulePropertiesList.Clear();
                            PropertiesList.Clear();

                            //Get profile properties from Cloud
                            JObject profileResult = RangerService
                                .GetProfile(ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo
                                    .PairingToken);

                            // A null reply from RangerService maps to ServiceError, which
                            // GetProfile treats as a plain unloaded state.
                            if (profileResult == null)
                            {
                                return GetProfileResult.ServiceError;
                            }

                            if (int.TryParse(profileResult.GetValue("code", StringComparison.OrdinalIgnoreCase)
                                .Value<string>(), out var profileStatusCode))
                            {
                                // For example, code 806 returns UnknownLongToken and GetProfile
                                // shuts the app down; code 200 breaks out and continues to read
                                // "data", while any unlisted number such as 500 gives
                                // UnknownResponse.
                                switch (profileStatusCode)
                                {
                                    case 1:
                                        return GetProfileResult.WrongNumberParameters;
                                    case 2:
                                        return GetProfileResult.UnknownOrgId;
                                    case 806:
                                        return GetProfileResult.UnknownLongToken;
                                    case 0:
                                        return GetProfileResult.Null;
                                    case 600:
                                        return GetProfileResult.ConfigurationNeeded;
                                    case 200:
                                        break;
                                    default:
                                        return GetProfileResult.UnknownResponse;
                                }
                            }

                            _dataProfile = profileResult
                                .GetValue("data", StringComparison.OrdinalIgnoreCase)
                                .Value<JArray>() ?? new JArray();
                        }//Not local profile

                        //Data loaded from local profile.json or from Ranger
                        if (_dataProfile != null)
                        {
                            // Each entry is read as an object with alrovelModuleId, propertyName
                            // and propertyValue, each matched without regard to case.
                            foreach (JObject item in ((JToken) _dataProfile).Children())
                            {
                                //Convert from JObject to Json config format
                                string id = item.GetValue("alrovelModuleId", StringComparison.OrdinalIgnoreCase)
                                    ?.Value<string>();
                                string propertyName = item
                                    .GetValue("propertyName", StringComparison.OrdinalIgnoreCase)
                                    ?.Value<string>();
                                string propertyValue = item
                                    .GetValue("propertyValue", StringComparison.OrdinalIgnoreCase)
                                    ?.Value<string>();

                                // Entries whose module id is missing or not a GUID are skipped
                                // without a log message.
                                if (!Guid.TryParse(id, out var id2)) continue;

                                PropertiesList.Add(new ConfigurationProperty(id2,
                                    new KeyValuePair(propertyName, propertyValue)));
                            }

                            //Core properties
                            foreach (var configurationProperty in PropertiesList)
                            {
                                // The id is compared in its ToString form, which is lower case
                                // with dashes and so matches the lower-case constant.
                                if (configurationProperty.ModuleId.ToString() == CoreModuleId)
                                {
                                    // Core entries are re-tagged with MessageConstants.CoreId
                                    // before being stored, so they no longer carry the profile's
                                    // module id.
                                    configurationProperty.ModuleId = MessageConstants.CoreId;

                                    // Core keys are unique: a new key is added, and a known key,
                                    // such as a default from InitializeCorePropertiesDefaultValue,
                                    // has its value overwritten; if the profile repeats a key, the
                                    // last entry wins.
                                    if (!CorePropertiesList.Exists(x =>
                                        x.Property.Key == configurationProperty.Property.Key))
                                    {
                                        CorePropertiesList.Add(configurationProperty);
                                    }
                                    else
                                    {
                                        CorePropertiesList.Find(x => x.Property.Key == configurationProperty.Property.Key)
                                            .Property.Value = configurationProperty.Property.Value;
                                    }

                                    // Only a result of exactly true causes the registry write, and
                                    // the write happens for each core entry on every successful
                                    // fetch.
                                    if (Network.ItMustBeSavedOnRegistry(configurationProperty.Property) == true)
                                        Network.SaveOnRegistry(configurationProperty.Property,
                                            LoggingAndTelemetry.ApplicationType.Client);
                                }
                                else
                                {
                                    // Non-core entries go to the module list unchanged, and
                                    // duplicates are kept.
                                    ModulePropertiesList.Add(configurationProperty);
                                }
                            }
                        }//Data loaded ok

                        // Reached both by the local file path and by code 200, even when no
                        // entries were read.
                        return GetProfileResult.Success;
                    }//Lock module properties
                }//Lock core properties
            }//Lock properties
        }

        /// <summary>
        /// Sealed because the constructor calls it; each enum name gets a default, and calling it
        /// again resets matching core entries in place instead of adding duplicates.
        /// </summary>
        public sealed override void InitializeCorePropertiesDefaultValue()
        {
            //Based on Client core properties names
            foreach (var coreProperty in Enum.GetNames(typeof(ClientCorePropertiesName)))
            {
                KeyValuePair propertyListItem = new KeyValuePair();

                switch (coreProperty)
                {
                    case nameof(ClientCorePropertiesName.IsPeerToPeerAllowed):
                        propertyListItem.Key = coreProperty;
                        // Written as "true" while the others use "True" from bool.ToString;
                        // bool.Parse and bool.TryParse accept both because they ignore case.
                        propertyListItem.Value = "true";
                        break;
                    case nameof(ClientCorePropertiesName.MessageQueueRatio):
                        propertyListItem.Key = coreProperty;
                        propertyListItem.Value = 4.ToString();
                        break;
                    case nameof(ClientCorePropertiesName.IsTLS11Enabled):
                        propertyListItem.Key = coreProperty;
                        propertyListItem.Value = true.ToString();
                        break;
                    case nameof(ClientCorePropertiesName.IsTLS12Enabled):
                        propertyListItem.Key = coreProperty;
                        propertyListItem.Value = true.ToString();
                        break;
                    case nameof(ClientCorePropertiesName.PeerToPeerListenPort):
                        propertyListItem.Key = coreProperty;
                        // The listen port defaults to "0".
                        propertyListItem.Value = 0.ToString();
                        break;
                    case nameof(ClientCorePropertiesName.AllowPluginsToOpenDownloadFolder):
                        propertyListItem.Key = coreProperty;
                        propertyListItem.Value = true.ToString();
                        break;
                    case nameof(ClientCorePropertiesName.AllowPluginsToCreateFiles):
                        propertyListItem.Key = coreProperty;
                        propertyListItem.Value = true.ToString();
                        break;
                    case nameof(ClientCorePropertiesName.BlockedFileExtensions):
                        propertyListItem.Key = coreProperty;
                        propertyListItem.Value = "";
                        break;
                    case nameof(ClientCorePropertiesName.MaxFileSize):
                        propertyListItem.Key = coreProperty;
                        propertyListItem.Value = DefaultMaxFileSizeBytes.ToString();
                        break;
                    // This label is a string constant, so it matches only if the enum has a member
                    // with exactly that name.
                    case ClientManifestSettings.UserSupportsPreviewName:
                        propertyListItem.Key = coreProperty;
                        propertyListItem.Value = false.ToString();
                        break;
                }

                var coreProp = CorePropertiesList.FirstOrDefault(x => x.Property.Key == propertyListItem.Key);
                if (coreProp != null)
                {
                    coreProp.Property.Value = propertyListItem.Value;
                }
                else
                {
                    // New defaults are stored under the CoreModuleId GUID; profile entries later
                    // stored for core use MessageConstants.CoreId instead.
                    CorePropertiesList.Add(new ConfigurationProperty(new Guid(CoreModuleId), propertyListItem));
                }
            }//foreach
        }

        private void RaiseVipConfigurationLoaded(object sender, EventArgs e)
        {
            LoggingManager.LogMessage(LogLevel.Info, GetType().Name, $"Raising {nameof(VipConfigurationLoaded)} event");
            // The flag is set again here, so any caller that raises this event also marks the
            // configuration as loaded.
            IsConfigurationLoaded = true;
            // A callback that logs exceptions is passed to SafeInvoke for failures raised during
            // the invoke.
            VipConfigurationLoaded?.SafeInvoke(sender, e,
                exception => { LoggingManager.LogException(GetType().Name, $"At {nameof(RaiseVipConfigurationLoaded)}, safe " +
                                                                           $"invoking {nameof(VipConfigurationLoaded)}", exception); } );
        }

        private void DeallocateRangerConnectionUi()
        {
            if (RangerConnectionUiDisplayView == null) return;

            // The deallocation is posted to the dispatcher, so the view is released asynchronously
            // and the field is only cleared once the callback runs.
            ClientCoreRuntimeContext.Instance.DispatcherHelper.BeginInvokeAction(() =>
            {
                ClientCoreRuntimeContext.Instance.DisplayManager.DeallocateUiFromClientDisplayAsync(
                    RangerConnectionUiDisplayView, DeallocateCallbackRangerConnectionUi);
            },
                exception => { LoggingManager.LogException(GetType().Name, $"At DeallocateRangerConnectionUi", exception); });
        }

        private void DeallocateCallbackRangerConnectionUi(ClientAllocationResult clientAllocationResult)
        {
            if (clientAllocationResult == null || !clientAllocationResult.Success)
            {
                LoggingManager.LogMessage(LogLevel.Warn, GetType().Name, $"Unable to deallocate RangerConnectionUi.");
            }

            // The view reference is dropped even when deallocation fails or returns null, so no
            // later call retries it.
            RangerConnectionUiDisplayView = null;
        }

        private void OnConfigurationLoaded(object sender, EventArgs eventArgs)
        {
            // Start/init P2P
            var peerToPeerAllowed = GetCoreProperty(nameof(ClientCorePropertiesName.IsPeerToPeerAllowed));

            // Peer-to-peer defaults to allowed: a missing property keeps true, and so does a value
            // that bool.Parse rejects; for example "True" or "true" give true, "false" gives
            // false, and "yes" throws and falls back to true.
            var isPeerToPeerAllowed = true;
            if (IsGuest)    isPeerToPeerAllowed = false;
            else if (peerToPeerAllowed    != null)
            {
                try
                {
                    isPeerToPeerAllowed = bool.Parse(peerToPeerAllowed.Value);
                }
                catch
                {
                    isPeerToPeerAllowed = true;
                }
            }
            // Guests, and profiles that set the property to false, stop here without creating the
            // task.
            if (!isPeerToPeerAllowed)  return;

            //Don't block the context.
            var p2pTask = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {

                // The singleton is stored in the runtime context only when ValidateVpro passes, so
                // a failed check leaves the context's manager as it was.
                if (PeerToPeerManager.Instance.ValidateVpro(ClientCoreRuntimeContext.Instance))
                {
                        ClientCoreRuntimeContext.Instance.PeerToPeerManager = PeerToPeerManager.Instance;

                        // ConfigurationLoaded can be raised more than once, as by ProcessGuestUri,
                        // so this guard stops a second SlowInitialize and a second ConnectionLost
                        // subscription.
                        if (ClientCoreRuntimeContext.Instance.PeerToPeerManager.IsPeerToPeerSlowInitialized)
                        {
                            LoggingManager.LogMessage(LogLevel.Warn, GetType().Name, $"P2P has already been successfully slow-initialized, " +
                                                                $"cannot SlowInitialize multiple times, {ClientCoreRuntimeContext.Instance.PeerToPeerManager}");
                        }
                        else
                        {
                            try
                            {
                                ClientCoreRuntimeContext.Instance.PeerToPeerManager.SlowInitialize(
                                    LoggingManager,
                                    ClientCoreRuntimeContext.Instance.RangerService,
                                    ClientCoreRuntimeContext.Instance.CommandSerializer,
                                    ClientCoreRuntimeContext.Instance.DisplayManager,
                                    ClientCoreRuntimeContext.Instance.TelemetryManager,
                                    ClientCoreRuntimeContext.Instance.DispatcherHelper,
                                    ClientCoreRuntimeContext.Instance.TimerHelperFactory);
                            }
                            catch (Exception exception)
                            {
                                LoggingManager.LogException(GetType().Name,
                                    $"Failed to SlowInitialize, {ClientCoreRuntimeContext.Instance.PeerToPeerManager}", exception);
                                // A failed initialization leaves the manager in the context but
                                // not subscribed, and the start UI stays hidden.
                                return;
                            }

                            if (ClientCoreRuntimeContext.Instance.PeerToPeerManager.IsPeerToPeerSlowInitialized)
                            {
                                // The subscription is made only after a successful initialization,
                                // so OnConnectionLost never runs on an uninitialized manager.
                                ClientCoreRuntimeContext.Instance.ConnectionManager.ConnectionLost +=
                                    ClientCoreRuntimeContext.Instance.PeerToPeerManager.OnConnectionLost;

                                ClientCoreRuntimeContext.Instance.PeerToPeerManager.ShowPeerToPeerStartUi();
                                // Showing the start UI is checked through its flag afterwards, and
                                // a failure is only logged.
                                if (!ClientCoreRuntimeContext.Instance.PeerToPeerManager.IsPeerToPeerStartUiBeingShown)
                                    LoggingManager.LogMessage(LogLevel.Error, GetType().Name,
                                        $"Failed to ShowPeerToPeerStartUi, {ClientCoreRuntimeContext.Instance.PeerToPeerManager}");
                            }
                            else
                                LoggingManager.LogMessage(LogLevel.Error, GetType().Name,
                                    $"Failed to SlowInitialize, {ClientCoreRuntimeContext.Instance.PeerToPeerManager}");
                        }
                    }
                }
            );

            // The task is registered with TaskManager so it can be tracked apart from the module
            // task set in GetProfile.
            ClientCoreRuntimeContext.Instance.TaskManager.SetP2P(p2pTask);
        }

        private void OnVipConfigurationLoaded(object sender, EventArgs eventArgs)
        {
            // Set local user preference
            bool userSupportsPeview    = false;
            var userSupportsPreviewProperty    = GetCoreProperty(ClientManifestSettings.UserSupportsPreviewName);
            // A missing property, or one that is not "true" or "false" in any case, keeps the
            // default of false and logs a warning.
            if (userSupportsPreviewProperty != null && bool.TryParse(userSupportsPreviewProperty.Value, out var supportsPreview))
            {
                userSupportsPeview = supportsPreview;
                LoggingManager.LogMessage(LogLevel.Debug, GetType().Name, "At OnVipConfigurationLoaded, value found in profile" +
                    $" for {ClientManifestSettings.UserSupportsPreviewName}: {userSupportsPreviewProperty}.");
            }
            else
            {
                LoggingManager.LogMessage(LogLevel.Warn, GetType().Name, "At OnVipConfigurationLoaded, Invalid value found in profile" +
                    $" for {ClientManifestSettings.UserSupportsPreviewName}: {userSupportsPreviewProperty}." + 
                    $"{Environment.NewLine}Loading default value: {userSupportsPeview}.");
            }
            ((IClientSessionContext)ClientCoreRuntimeContext.Instance.SessionContext).MyUserInfo.SupportsPreview = userSupportsPeview;
        }
    }
}
