/*
 * Loads the hub's configuration from RangerService using the device's pairing token. It splits the
 * returned profile into core properties for the hub itself and per-module properties, with core
 * keys pre-filled by defaults. LoadConfigurationSync fetches the profile once, raises the loaded
 * events, fetches the module manifests and reports the machine's org units. The
 * ConfigurationLoaded handler then starts a timer that polls the profile's update date and reloads
 * the profile when that date changes. Updates found during a session are held in a flag and raised
 * at EndSession, and getters return clones whose values pass through the credentials manager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Timers;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Configuration;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.UiControls.Hub.VproAndPlatformCheck;
using Intel.Alrovel.UiControls.Lang;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Extensions;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry;
using Intel.Alrovel.Windows.Core.Manifest;
using Intel.Alrovel.Windows.Core.Registry;
using Intel.Alrovel.Windows.Core.Utils;
using Newtonsoft.Json.Linq;

namespace Intel.Alrovel.Windows.Core.Configuration.Hub
{
    /// <summary>
    /// The inherited property lists and their locks are shared between the caller's thread and the
    /// timer's Elapsed handler, and each load or update re-applies the keyboard lock setting.
    /// </summary>
    public class HubConfigurationManager : ConfigurationManager, IHubCoreConfigurationManager
    {
        #region Constant and Read-Only Fields

        /// <summary>
        /// Interval handed to the timer factory for the update-date poll. The timer is created in
        /// the constructor and started only by OnConfigurationLoaded.
        /// </summary>
        public const int UpdateConfigInterval = 60000;

        #endregion

        #region Static Fields and Constants

        /// <summary>
        /// Holds the default DateTime value and serves as the base to which the server's
        /// millisecond count is added in GetProfileUpdateDate. The result is only compared with the
        /// previous result, so any fixed base detects a change the same way.
        /// </summary>
        private DateTime _epochTime = new DateTime();

        #endregion

        #region Fields

        /// <summary>
        /// Pairing token read from the device info in LoadConfigurationSync. Every RangerService
        /// call in this class passes it, so those calls depend on LoadConfigurationSync having run
        /// first.
        /// </summary>
        private string _longToken;
        /// <summary>
        /// Set by StartSession and cleared by EndSession. While it is true, the timer handler
        /// defers the ConfigurationUpdated event instead of raising it.
        /// </summary>
        private bool _sessionStarted;
        /// <summary>
        /// Marks a profile reloaded during a session. EndSession raises ConfigurationUpdated once
        /// for it and clears the flag, so several reloads in one session produce a single event.
        /// </summary>
        private bool _newConfigUpdateAvailable;
        /// <summary>
        /// Last update date seen from the server. GetProfileUpdateDate overwrites it whenever it
        /// detects a change, and the timer handler puts the old value back when the follow-up
        /// reload fails.
        /// </summary>
        private DateTime _lastProfileUpdatedDateTime;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Defaults are filled in and the loaded/updated handlers are wired here, before
        /// LoadConfigurationSync can raise those events. The timer is created but not started.
        /// </summary>
        public HubConfigurationManager(
            IRangerService rangerService,
            ILoggingManager loggingManager,
            IKeyboardLockHelper keyboardLockHelper)
            : base(rangerService, loggingManager)
        {
            // A null helper is rejected up front, since SetIsKeyboardLocked calls it on every load
            // and update.
            KeyboardLock = keyboardLockHelper ?? throw new ArgumentNullException(nameof(keyboardLockHelper));

            CorePropertiesList = new List<ConfigurationProperty>();
            // Fills CorePropertiesList with default entries, so the core getters return values
            // before a profile is loaded or when loading fails.
            InitializeCorePropertiesDefaultValue();

            UpdateConfigurationCheckTimerHelper = HubCoreRuntimeContext.Instance.TimerHelperFactory.Create(UpdateConfigInterval);
            // Each tick runs UpdateConfigurationCheckTimer_Elapsed, which checks the update date
            // and reloads the profile when it changed.
            UpdateConfigurationCheckTimerHelper.Elapsed += UpdateConfigurationCheckTimer_Elapsed;

            // OnConfigurationLoaded starts the poll timer, so polling begins only once a load has
            // raised ConfigurationLoaded; both handlers re-apply the keyboard lock setting.
            ConfigurationLoaded += OnConfigurationLoaded;
            ConfigurationUpdated += OnConfigurationUpdated;
        }

        /// <summary>
        /// Read by the timer handler to choose between raising ConfigurationUpdated at once and
        /// deferring it until EndSession.
        /// </summary>
        public bool SessionStarted
        {
            get { return _sessionStarted; }
        }
        public ITimerHelper UpdateConfigurationCheckTimerHelper {
            get;
        }
        public IKeyboardLockHelper KeyboardLock {
            get;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Returns a copy of the list in which each item with a value is a clone holding the
        /// translated value, so the stored core properties keep their raw values. Unlike the other
        /// getters this one does not take the list lock.
        /// </summary>
        public override List<ConfigurationProperty> GetCoreProperties()
        {
            if (CorePropertiesList == null) return null;

            var list = CorePropertiesList.ToList();

            for (var i = 0; i < list.Count; i++)
            {
                var configProp = list[i];
                // Entries that are null or have no value stay in the copy as the original objects
                // rather than clones, so changing one of those changes the stored entry.
                if (configProp?.Property?.Value == null) continue;
                var value = GetPropertyValue(configProp);

                list[i] = new ConfigurationProperty(configProp.ModuleId,
                        new KeyValuePair(configProp.Property.Key, value))
                { CredentialsModuleId = configProp.CredentialsModuleId };
            }
            return list;
        }

        /// <summary>
        /// Builds a new pair from the first entry whose key equals wantedKey (ordinal,
        /// case-sensitive), with the value translated by GetPropertyValue. Returns null when the
        /// list is null or no key matches. Example: before any load, GetCoreProperty("PinSize")
        /// gives the pair ("PinSize", "48").
        /// </summary>
        public override KeyValuePair GetCoreProperty(string wantedKey)
        {
            if (CorePropertiesList == null) return null;

            lock (CorePropertiesList)
            {
                foreach (var configProp in CorePropertiesList)
                {
                    if (configProp?.Property?.Key == null) continue;

                    if (configProp.Property.Key == wantedKey)
                    {
                        var value = GetPropertyValue(configProp);
                        return new KeyValuePair(configProp.Property.Key, value);
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Returns an empty list, not null, when nothing is loaded. As in GetCoreProperties, the
        /// translated values are returned in clones, so the stored property objects keep their raw values.
        /// </summary>
        public override List<ConfigurationProperty> GetModuleProperties(Guid moduleId)
        {
            if (ModulePropertiesList == null) return new List<ConfigurationProperty>();

            lock (ModulePropertiesList)
            {
                // Filtering runs under the lock, and an unknown moduleId gives an empty list;
                // entries with a value are then replaced in the copy by translated clones.
                var list = ModulePropertiesList.Where(x => x.ModuleId == moduleId).ToList();
                for (var i = 0; i < list.Count; i++)
                {
                    var configProp = list[i];
                    if (configProp?.Property?.Value == null) continue;
                    var value = GetPropertyValue(configProp);

                    list[i] = new ConfigurationProperty(configProp.ModuleId,
                            new KeyValuePair(configProp.Property.Key, value))
                    { CredentialsModuleId = configProp.CredentialsModuleId };
                }

                return list;
            }
        }

        /// <summary>
        /// Unlike GetModuleProperties, the filter skips null entries and the whole
        /// ConfigurationProperty is returned, not only the pair. Only the first entry with the
        /// given module id and key is used, and null is returned when none matches.
        /// </summary>
        public override ConfigurationProperty GetModuleProperty(Guid moduleId, string key)
        {
            if (ModulePropertiesList == null) return null;

            lock (ModulePropertiesList)
            {
                foreach (var property in ModulePropertiesList.Where(x => x != null && x.ModuleId == moduleId))
                {
                    if (property.Property == null || property.Property.Key != key) continue;

                    // The clone is made before translating, so writing the translated value into
                    // it leaves the stored entry's raw value untouched.
                    var kvpClone = new ConfigurationProperty(property.ModuleId,
                            new KeyValuePair(property.Property.Key, property.Property.Value))
                    { CredentialsModuleId = property.CredentialsModuleId };

                    var value = GetPropertyValue(kvpClone);
                    kvpClone.Property.Value = value;

                    return kvpClone;
                }
            }

            return null;
        }

        /// <summary>
        /// Raised by LoadConfigurationSync just before ConfigurationLoaded, and only under the same
        /// successful-load condition.
        /// </summary>
        public event EventHandler VipConfigurationLoaded;

        private void RaiseVipConfigurationLoaded(object sender, EventArgs e)
        {
            try
            {
                // The handler is copied to a local before the null check and call. An exception
                // from a subscriber is logged and swallowed, so the load still goes on to
                // ConfigurationLoaded, though later subscribers in the chain are not called.
                var handler = VipConfigurationLoaded;
                handler?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                LoggingManager.LogException(GetType().Name, "At RaiseVipConfigurationLoaded", ex);
            }
        }

        #endregion

        #region Other Methods

        /// <summary>
        /// Runs the startup load. A missing pairing token ends in a modal popup and an exception,
        /// and a failed profile fetch shows a popup and shuts the app down. Only a successful fetch
        /// goes on to fetch modules and report org units.
        /// </summary>
        public override void LoadConfigurationSync()
        {
            _longToken = HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken;
            // A token equal to RegistryHelper.DefaultReturnValue is treated as missing.
            if (_longToken == RegistryHelper.DefaultReturnValue)
            {
                var messageToUser = StringResources.U4_ShowOkPopUp_UnableToFindThePairingTokenInTheDevice;
                var vproPopup = new MessagesPopUp(StringResources.U4_ShowOkPopUp_MissingPairingSha256, messageToUser);
                vproPopup.ShowDialog();

                // The dialog is modal, so this exception is thrown only after the user closes it,
                // and nothing in this method catches it.
                throw new Exception(messageToUser);
            }
            // Called only to record the server's current update date in
            // _lastProfileUpdatedDateTime, so the first timer tick compares against it and does
            // not reload an unchanged profile. Its result is ignored.
            GetProfileUpdateDate();

            IsConfigurationLoaded = false;

            string resultMessage;
            switch (GetProfile(out resultMessage))
            {
                case GetProfileResult.Success:
                    // With OTA updates enabled, a profile with zero properties counts as not
                    // loaded. Neither loaded event fires, so OnConfigurationLoaded does not start
                    // the poll timer and the keyboard setting is not applied. With OTA disabled,
                    // the events fire even for an empty profile.
                    if (PropertiesList.Count > 0 || !HubCoreRuntimeContext.Instance.OtaUpdateEnabled)
                    {
                        RaiseVipConfigurationLoaded(this, EventArgs.Empty);
                        RaiseConfigurationLoaded(this, EventArgs.Empty);
                    }
                    else
                    {
                        LoggingManager.LogMessage(LogLevel.Warning, GetType().Name, $"ConfigurationLoaded successfully from Ranger but zero ({PropertiesList.Count}) properties where received.");
                    }
                    // Modules and org units are fetched on both branches of a successful load;
                    // each of these methods catches and logs its own failures.
                    GetModules();
                    UpdateOusFromMachineName();
                    break;
                // An unknown org id shuts down with false, while the token and other failures pass
                // true; apart from that, the failure branches take the same steps.
                case GetProfileResult.UnknownOrgId:
                    HubCoreRuntimeContext.Instance.IsShuttingDown = true;
                    HubCoreRuntimeContext.Instance.UiManager.MessagePopUpUi.ShowOkPopUp(
                        StringResources.U4_ShowOkPopUp_TheOrganizationIdentifierWasNotRecognized,
                        StringResources.U4_ShowOkPopUp_UnrecognizedOrgId);
                    HubCoreRuntimeContext.Instance.ShutdownApp(false);
                    break;
                case GetProfileResult.UnknownLongToken:
                    HubCoreRuntimeContext.Instance.IsShuttingDown = true;
                    HubCoreRuntimeContext.Instance.UiManager.MessagePopUpUi.ShowOkPopUp(
                        StringResources.U4_ShowOkPopUp_ThePairingTokenIsUnauthorized,
                        StringResources.U4_ShowOkPopUp_UnauthorizedPairingToken);
                    HubCoreRuntimeContext.Instance.ShutdownApp(true);
                    break;
                // Reached for ServiceError, WrongNumberParameters, UnknownResponse and Null,
                // including the Null that GetProfile returns after catching an exception.
                default:
                    HubCoreRuntimeContext.Instance.IsShuttingDown = true;
                    // The pattern "{[0]}" matches the literal text "{0}", so that placeholder in
                    // the resource string is replaced with the service's message, or removed when
                    // there is none.
                    HubCoreRuntimeContext.Instance.UiManager.MessagePopUpUi.ShowOkPopUp(
                        Regex.Replace(StringResources.U4_ShowOkPopUp_UnableToGetProfilePleaseContactYourITDepartment, "{[0]}", resultMessage ?? ""),
                        StringResources.U4_Setup_ServerError);

                    HubCoreRuntimeContext.Instance.ShutdownApp(true);
                    break;
            }
        }

        /// <summary>
        /// Connection changes do not touch configuration in this class; reloads come only from
        /// LoadConfigurationSync and the timer.
        /// </summary>
        public override void OnConnectionReady(object sender, UserInfo userInfo)
        {
        }

        public override void OnConnectionLost(object sender, UserInfo userInfo)
        {
        }

        /// <summary>
        /// Until EndSession, profile changes found by the timer are still reloaded at once, but
        /// their ConfigurationUpdated event is held back.
        /// </summary>
        public override void StartSession(object sender, EventArgs e)
        {
            _sessionStarted = true;
        }

        public override void EndSession(object sender, EventArgs e)
        {
            try
            {
                _sessionStarted = false;
                // Raises at most one deferred event, then clears the flag.
                // RaiseConfigurationUpdated catches its own exceptions, so the flag is cleared
                // even when a subscriber fails.
                if (_newConfigUpdateAvailable)
                {
                    RaiseConfigurationUpdated(this, EventArgs.Empty);
                    _newConfigUpdateAvailable = false;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.LogException(GetType().Name, "At EndSession, trying to RaiseConfigurationUpdated",
                    ex);
            }
        }

        /// <summary>
        /// Wraps the base raise in logging and a catch, so a failing subscriber does not escape
        /// into the timer handler or EndSession, which call this.
        /// </summary>
        public override void RaiseConfigurationUpdated(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.LogMessage(LogLevel.Debug, GetType().Name, "Raising ConfigurationUpdated event");
                base.RaiseConfigurationUpdated(sender, e);
            }
            catch (Exception ex)
            {
                LoggingManager.LogException(GetType().Name, "At RaiseConfigurationUpdated", ex);
            }
        }

        /// <summary>
        /// Replaces the first entry with the same key or appends a new one, then raises
        /// CommonPropertiesUpdated. Example: with entries A and B, updating B replaces it in place,
        /// while updating C appends it as a third entry. A null argument is logged rather than
        /// thrown and raises no event.
        /// </summary>
        public override void UpdateCommonProperty(KeyValuePair keyValuePair)
        {
            try
            {
                if (keyValuePair == null) throw new ArgumentNullException(nameof(keyValuePair));

                var index = CommonProperties.FindIndex(c => c.Key == keyValuePair.Key);

                if (index < 0)
                {
                    CommonProperties.Add(keyValuePair);
                }
                else
                {
                    CommonProperties[index] = keyValuePair;
                }
                RaiseCommonPropertiesUpdated(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                LoggingManager.LogException(GetType().Name, "At UpdateCommonProperty", ex);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sealed, so the call in the constructor always runs this version. It is also called from
        /// GetProfile's failure path after CorePropertiesList has been replaced with an empty list.
        /// </summary>
        public override sealed void InitializeCorePropertiesDefaultValue()
        {
            // Each enum name handled by a case below gets that name as key and a string value;
            // numbers and booleans are stored as text, for example "65535" and "True".
            foreach (var propertyName in Enum.GetNames(typeof(HubCorePropertiesName)))
            {
                var propertyListItem = new KeyValuePair();

                switch (propertyName)
                {
                    case nameof(HubCorePropertiesName.BackgroundColor):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = "#0071C5";
                        break;
                    case nameof(HubCorePropertiesName.BackgroundImageUrl):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = "";
                        break;
                    case nameof(HubCorePropertiesName.BackgroundInstructions):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = "1. Install Intel Alrovel® app{n}2. Enter PIN {pin}{n}3. Click Present";
                        break;
                    case nameof(HubCorePropertiesName.BackgroundInstructionsColor):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = "#FFFFFF";
                        break;
                    case nameof(HubCorePropertiesName.BackgroundInstructionsTitle):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = "Welcome";
                        break;
                    case nameof(HubCorePropertiesName.BackgroundInstructionsFont):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = "";
                        break;
                    case nameof(HubCorePropertiesName.IsBackgroundImageStretched):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = bool.TrueString;
                        break;
                    case nameof(HubCorePropertiesName.IsBackgroundVisible):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = bool.TrueString;
                        break;
                    case nameof(HubCorePropertiesName.IsBackgroundClockVisible):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = bool.TrueString;
                        break;
                    case nameof(HubCorePropertiesName.AvailableDisplays):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = "";
                        break;
                    case nameof(HubCorePropertiesName.AvailableTouchDisplays):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = "";
                        break;
                    case nameof(HubCorePropertiesName.IsKeyboardLocked):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = bool.TrueString;
                        break;
                    case nameof(HubCorePropertiesName.IsHubPresenter):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = bool.FalseString;
                        break;
                    case nameof(HubCorePropertiesName.IsPinChangedDuringMeeting):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = bool.TrueString;
                        break;
                    case nameof(HubCorePropertiesName.IsPinVisible):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = bool.TrueString;
                        break;
                    case nameof(HubCorePropertiesName.IsQuickAccessVisible):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = bool.TrueString;
                        break;
                    case nameof(HubCorePropertiesName.MessageMaxSize):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = 65535.ToString();
                        break;
                    case nameof(HubCorePropertiesName.MessageQueueRatio):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = 4.ToString();
                        break;
                    case nameof(HubCorePropertiesName.ModerationMode):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = 0.ToString();
                        break;
                    case nameof(HubCorePropertiesName.PinColor):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = "#FFFFFF";
                        break;
                    case nameof(HubCorePropertiesName.PinSize):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = 48.ToString();
                        break;
                    case nameof(HubCorePropertiesName.PinTransparency):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = 100.ToString();
                        break;
                    case nameof(HubCorePropertiesName.ListenPort):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = 0.ToString();
                        break;
                    case nameof(HubCorePropertiesName.ToastMessageMaxVisibilityTime):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = 3.ToString();
                        break;
                    case nameof(HubCorePropertiesName.PasswordToCloseApp):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = "";
                        break;
                    case nameof(HubCorePropertiesName.IsTLS11Enabled):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = bool.TrueString;
                        break;
                    case nameof(HubCorePropertiesName.IsTLS12Enabled):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = bool.TrueString;
                        break;
                    case nameof(HubCorePropertiesName.IsReportingEnabled):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = bool.FalseString;
                        break;
                    case nameof(HubCorePropertiesName.SessionPreviewStatus):
                        propertyListItem.Key = propertyName;
                        propertyListItem.Value = (0).ToString();
                        break;
                }

                // An entry that already has the key keeps its object and only has its Value reset,
                // so its ModuleId and CredentialsModuleId stay as they were. A missing key is
                // added under the hub id, so running this on a filled list resets values without
                // duplicating keys.
                var configProp =
                    CorePropertiesList.FirstOrDefault(x => x.Property.Key == propertyListItem.Key);
                if (configProp != null)
                {
                    configProp.Property.Value = propertyListItem.Value;
                }
                else
                    CorePropertiesList.Add(new ConfigurationProperty(new Guid(MessageConstants.HubId), propertyListItem));
            }
        }

        /// <summary>
        /// Returns null when there is no value, and the raw value when CredentialsModuleId is
        /// Guid.Empty. Otherwise it returns the credentials manager's translation of the raw value
        /// for that module. If translation throws, the error is logged and the raw value is
        /// returned instead.
        /// </summary>
        private string GetPropertyValue(ConfigurationProperty property)
        {
            if (property?.Property?.Value == null) return null;
            var resultValue = property.Property.Value;

            try
            {
                if (property.CredentialsModuleId != Guid.Empty)
                {
                    resultValue = HubCoreRuntimeContext.Instance.CredentialsManager.Translate(property.Property.Value,
                        property.CredentialsModuleId);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.LogException(GetType().Name, "At GetPropertyValue, unable to translate: " + resultValue,
                    ex);
            }

            return resultValue;
        }

        /// <summary>
        /// Holds all three list locks for the whole fetch and rebuild, nested as PropertiesList,
        /// CorePropertiesList, then ModulePropertiesList; the timer handler already holds the
        /// first, which the same thread may take again. Returns Success with the lists rebuilt, or
        /// a mapped failure with the lists left unchanged.
        /// </summary>
        private GetProfileResult GetProfile(out string resultMessage)
        {
            try
            {
                lock (PropertiesList)
                {
                    lock (CorePropertiesList)
                    {
                        lock (ModulePropertiesList)
                        {
                            var rangerProfile = RangerService.GetProfile(_longToken);

                            // A null response returns ServiceError and leaves all three lists as
                            // they were.
                            if (rangerProfile == null)
                            {
                                resultMessage = "Service Error, unable to perform GetProfile()";
                                return GetProfileResult.ServiceError;
                            }

                            // A code that is not an integer skips this check, and the data is then
                            // processed as if the call had succeeded.
                            if (int.TryParse(rangerProfile.GetValue("code", StringComparison.OrdinalIgnoreCase)
                                .Value<string>(), out var statusCode))
                            {
                                if (statusCode != 200)
                                {
                                    resultMessage = rangerProfile.GetValue("data", StringComparison.OrdinalIgnoreCase)
                                        .Value<JObject>().GetValue("message", StringComparison.OrdinalIgnoreCase)
                                        .Value<string>();
                                    // The service message becomes resultMessage for the caller's
                                    // popup or log. Example: code 806 returns UnknownLongToken,
                                    // and code 404 falls to UnknownResponse.
                                    switch (statusCode)
                                    {
                                        case 1:
                                            return GetProfileResult.WrongNumberParameters;
                                        case 2:
                                            return GetProfileResult.UnknownOrgId;
                                        case 806:
                                            return GetProfileResult.UnknownLongToken;
                                        case 0:
                                            return GetProfileResult.Null;
                                        default:
                                            return GetProfileResult.UnknownResponse;
                                    }
                                }
                            }

                            // PropertiesList and ModulePropertiesList are rebuilt from scratch,
                            // but CorePropertiesList is kept and merged into. A core key absent
                            // from this profile keeps its previous or default value; for example,
                            // a profile without PinSize leaves PinSize at "48".
                            PropertiesList = new List<ConfigurationProperty>();
                            if (CorePropertiesList == null) CorePropertiesList = new List<ConfigurationProperty>();
                            ModulePropertiesList = new List<ConfigurationProperty>();

                            // Each child of "data" is cast to JObject, so an item of any other
                            // kind throws and ends in the catch below.
                            foreach (var item in rangerProfile
                                .GetValue("data", StringComparison.OrdinalIgnoreCase).Value<JArray>().Children())
                            {
                                ConfigurationProperty newConfigurationProperty;

                                var it = (JObject)item;

                                var name = it.GetValue("propertyName", StringComparison.OrdinalIgnoreCase)
                                    ?.Value<string>();
                                var value = it.GetValue("propertyValue", StringComparison.OrdinalIgnoreCase)
                                    ?.Value<string>();
                                var moduleIdString = it.GetValue("alrovelModuleId", StringComparison.OrdinalIgnoreCase)
                                    ?.Value<string>();
                                var credentialsModuleId = it
                                    .GetValue("credentialsModuleId", StringComparison.OrdinalIgnoreCase)
                                    ?.Value<string>();

                                Guid moduleId;
                                // Items whose module id string equals the hub id exactly are core
                                // properties and are stored under CoreId. Every other item must
                                // parse as a Guid, or it is left out of all three lists.
                                if (moduleIdString == MessageConstants.HubId)
                                {
                                    moduleId = MessageConstants.CoreId;
                                    newConfigurationProperty = new ConfigurationProperty(moduleId, new KeyValuePair(name, value));
                                    if (Guid.TryParse(credentialsModuleId, out var credentialsGuid)) {
                                        newConfigurationProperty.CredentialsModuleId = credentialsGuid;

                                    }

                                    // When the key already exists, the older object stays in
                                    // CorePropertiesList with the new value and credentials id
                                    // copied onto it, while the new object goes only into
                                    // PropertiesList.
                                    if (!CorePropertiesList.Exists(x => x.Property.Key == newConfigurationProperty.Property.Key))
                                    {

                                        CorePropertiesList.Add(newConfigurationProperty);

                                    }
                                    else
                                    {
                                        var existingProperty = CorePropertiesList.Find(x => x.Property.Key == newConfigurationProperty.Property.Key);
                                        existingProperty.Property.Value = newConfigurationProperty.Property.Value;
                                        existingProperty.CredentialsModuleId = newConfigurationProperty.CredentialsModuleId;
                                    }

                                    // Only core properties are checked for saving to the registry,
                                    // and the check runs for each such item on every successful
                                    // load.
                                    if (Network.ItMustBeSavedOnRegistry(newConfigurationProperty.Property))
                                    {
                                        Network.SaveOnRegistry(newConfigurationProperty.Property, ApplicationType.Hub);
                                    }
                                }
                                else
                                {
                                    if (!Guid.TryParse(moduleIdString, out moduleId)) continue;
                                    newConfigurationProperty = new ConfigurationProperty(moduleId, new KeyValuePair(name, value));
                                    if (Guid.TryParse(credentialsModuleId, out var credentialsGuid))
                                    {
                                        newConfigurationProperty.CredentialsModuleId = credentialsGuid;
                                    }

                                    ModulePropertiesList.Add(newConfigurationProperty);
                                }
                                // PropertiesList ends up holding every item kept from this
                                // profile, core and module alike, in response order.
                                PropertiesList.Add(newConfigurationProperty);
                            }

                            resultMessage = GetProfileResult.Success.GetDescription();
                            return GetProfileResult.Success;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On any failure all three lists are replaced with empty lists, the core defaults
                // are restored, and Null is returned. The startup path then shuts the app down
                // through the default branch. A timer reload only logs the failure, and the core
                // getters then return the defaults until the next successful load.
                PropertiesList = new List<ConfigurationProperty>();
                CorePropertiesList = new List<ConfigurationProperty>();
                InitializeCorePropertiesDefaultValue();
                ModulePropertiesList = new List<ConfigurationProperty>();
                LoggingManager.LogException(GetType().Name,
                    "Unable to GetProfile, properties-lists set as empty", ex);
                resultMessage = "Unable to GetProfile, properties-lists set as empty";

                return GetProfileResult.Null;
            }
        }

        /// <summary>
        /// Asks the service for the profile's last update time and returns ProfileUpdated only when
        /// it differs from the stored one, storing the new value as it does so. A non-integer code,
        /// an unchanged date and any exception all return ProfileNotUpdated, which the timer treats
        /// as no change.
        /// </summary>
        private GetProfileUpdateDateResult GetProfileUpdateDate()
        {
            try
            {
                var rangerProfile =
                    RangerService.GetProfileUpdateDate(_longToken);

                // A null response returns ServiceError without touching the stored date.
                if (rangerProfile == null) return GetProfileUpdateDateResult.ServiceError;

                if (int.TryParse(
                    rangerProfile.GetValue("code", StringComparison.OrdinalIgnoreCase)
                        .Value<string>(), out var statusCode))
                {
                    if (statusCode == 200)
                    {
                        var dataRangerProfile =
                            rangerProfile.GetValue("data", StringComparison.OrdinalIgnoreCase)
                                .Value<JObject>()
                                .GetValue("lastUpdateDateTime", StringComparison.OrdinalIgnoreCase)
                                .Value<string>();

                        // A value that does not parse leaves jsMilliseconds at 0, which gives the
                        // base date itself. Example: "1500" gives _epochTime plus 1.5 seconds.
                        long.TryParse(dataRangerProfile, out var jsMilliseconds);
                        var profileDate = _epochTime.AddMilliseconds(jsMilliseconds);

                        // On the first call the stored date is the default DateTime, so any
                        // non-zero server value counts as a change.
                        if (profileDate != _lastProfileUpdatedDateTime)
                        {
                            _lastProfileUpdatedDateTime = profileDate;

                            LoggingManager.LogMessage(LogLevel.Debug, GetType().Name,
                                $"At GetProfileUpdateDate, new profile update date: {_lastProfileUpdatedDateTime}");

                            return GetProfileUpdateDateResult.ProfileUpdated;
                        }
                    }
                    else
                    {
                        var statusMessage = rangerProfile.GetValue("data", StringComparison.OrdinalIgnoreCase)
                            .Value<JObject>().GetValue("message", StringComparison.OrdinalIgnoreCase).Value<string>();
                        // Each failure code is logged with the service message; the timer handler
                        // then logs one more generic error for these results.
                        switch (statusCode)
                        {
                            case 2:
                                LoggingManager.LogMessage(LogLevel.Error, GetType().Name, statusMessage);
                                return GetProfileUpdateDateResult.UnknownOrgId;
                            case 806:
                                LoggingManager.LogMessage(LogLevel.Error, GetType().Name, statusMessage);
                                return GetProfileUpdateDateResult.UnknownLongToken;
                            case 0:
                                LoggingManager.LogMessage(LogLevel.Error, GetType().Name, statusMessage);
                                return GetProfileUpdateDateResult.Null;
                            default:
                                LoggingManager.LogMessage(LogLevel.Error, GetType().Name, statusMessage);
                                return GetProfileUpdateDateResult.UnknownResponse;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.LogException(GetType().Name, "Error at GetProfileUpdateDate", ex);
            }

            return GetProfileUpdateDateResult.ProfileNotUpdated;
        }

        /// <summary>
        /// Replaces Modules with the manifests returned by the version check and raises
        /// ModulesUpdated. If the call or the Collection constructor throws, as it does for a null
        /// result, the failure is logged, Modules is left unassigned and no event is raised.
        /// </summary>
        private void GetModules()
        {
            try
            {
                Modules = new Collection<ManifestJson>(RangerService.CheckVersion(_longToken));

                LoggingManager.LogMessage(LogLevel.Debug, GetType().Name,
                    $"Configuration has {Modules.Count} modules. Raising ModulesUpdated event");

                RaiseModulesUpdated(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                LoggingManager.LogException(GetType().Name, "At GetModules", ex);
            }
        }

        private void UpdateOusFromMachineName()
        {
            try
            {
                var ous = HubCoreRuntimeContext.Instance.ActiveDirectoryHelper.GetOrgUnitFromMachineName();
                // An empty or null org-unit string sends nothing to the service and only logs a
                // trace message.
                if (!string.IsNullOrEmpty(ous))
                {
                    RangerService.UpdateOus(_longToken, ous);
                    LoggingManager.LogMessage(LogLevel.Trace, GetType().Name,
                        "At UpdateOusFromMachineName, Org Units updated for the Hub.");
                }
                else
                {
                    LoggingManager.LogMessage(LogLevel.Trace, GetType().Name,
                        "At UpdateOusFromMachineName, no Org Units found for the Hub.");
                }
            }
            catch (Exception ex)
            {
                LoggingManager.LogException(GetType().Name, "At UpdateOusFromMachineName", ex);
            }
        }

        /// <summary>
        /// Runs on each poll tick. Example: the stored date is D1 and the server reports D2, so
        /// GetProfileUpdateDate stores D2 and returns ProfileUpdated, and GetProfile runs. On
        /// success the event is raised or deferred. On failure D1 is restored, so the next tick
        /// sees the change again and retries.
        /// </summary>
        private void UpdateConfigurationCheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                lock (PropertiesList)
                {
                    var previousProfileUpdatedDateTime = _lastProfileUpdatedDateTime;
                    var getProfileUpdateDateResult = GetProfileUpdateDate();
                    if (getProfileUpdateDateResult == GetProfileUpdateDateResult.ProfileUpdated)
                    {
                        string resultMessage;
                        if (GetProfile(out resultMessage) == GetProfileResult.Success)
                        {
                            // During a session the lists are already updated, but only the flag is
                            // set here; EndSession raises the event later.
                            if (SessionStarted) _newConfigUpdateAvailable = true;
                            else RaiseConfigurationUpdated(this, EventArgs.Empty);
                        }
                        else
                        {
                            _lastProfileUpdatedDateTime = previousProfileUpdatedDateTime;
                            LoggingManager.LogMessage(LogLevel.Error, GetType().Name,
                                "Unable to get profile. " + resultMessage);
                        }
                    }
                    else if (getProfileUpdateDateResult == GetProfileUpdateDateResult.ProfileNotUpdated) { }
                    else LoggingManager.LogMessage(LogLevel.Error, GetType().Name, "Unable to get updated profile.");
                }
            }
            catch (Exception ex)
            {
                LoggingManager.LogException(GetType().Name, "At UpdateConfigurationCheckTimer_Elapsed", ex);
            }
        }

        #region Event Handling Methods

        /// <summary>
        /// Starts polling only after a load has raised ConfigurationLoaded, then applies the
        /// keyboard lock setting from the loaded profile.
        /// </summary>
        private void OnConfigurationLoaded(object sender, EventArgs eventArgs)
        {
            try
            {
                UpdateConfigurationCheckTimerHelper.Start();

                SetIsKeyboardLocked();
            }
            catch (Exception ex)
            {
                LoggingManager.LogException(GetType().Name, "At OnConfigurationLoaded", ex);
            }
        }

        /// <summary>
        /// Re-applies the keyboard lock setting after a reload, since the new profile may have
        /// changed IsKeyboardLocked.
        /// </summary>
        private void OnConfigurationUpdated(object sender, EventArgs eventArgs)
        {
            try
            {
                SetIsKeyboardLocked();
            }
            catch (Exception ex)
            {
                LoggingManager.LogException(GetType().Name, "At OnConfigurationUpdated", ex);
            }
        }

        /// <summary>
        /// Locks the keyboard through the dispatcher when CommonProcedures reports IsKeyboardLocked
        /// as true, and otherwise unlocks it at once on the calling thread. The lock call is
        /// queued, so its errors are logged by the inner catch or the error callback and never
        /// reach the outer catch.
        /// </summary>
        private void SetIsKeyboardLocked()
        {
            try
            {
                if (CommonProcedures.GetHubConfigurationBooleanPropertyValue(nameof(HubCorePropertiesName.IsKeyboardLocked)))
                {
                    HubCoreRuntimeContext.Instance.DispatcherHelper.BeginInvokeAction(
                        () =>
                        {
                            try
                            {
                                KeyboardLock.LockKeyboard();
                            }
                            catch (Exception ex)
                            {
                                LoggingManager.LogException(GetType().Name,
                                    "At SetIsKeyboardLocked", ex);
                            }
                        },
                        (exception) =>
                        {
                            LoggingManager.LogException(GetType().Name, "At SetIsKeyboardLocked", exception);
                        });
                }
                else
                {
                    KeyboardLock.UnlockKeyboard();
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading the setting or unlocking ends with one more unlock
                // attempt whose own errors are ignored, so a failure here leaves the keyboard
                // unlocked if that attempt works.
                LoggingManager.LogException(GetType().Name, "At SetIsKeyboardLocked", ex);

                //try to unlock if unhandled exception
                try
                {
                    KeyboardLock.UnlockKeyboard();
                }
                catch
                {
                    // ignored
                }
            }
        }

        #endregion

        #endregion
    }
}
