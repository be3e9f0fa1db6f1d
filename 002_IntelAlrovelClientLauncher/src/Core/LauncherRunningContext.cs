/*
 * Runs the launcher for one process through a singleton that holds the core runtime context, the
 * UI provider, the pairing manager, the email loader, a registry helper and a version manager, and
 * wires their events together. Initialize and SetPairingManager must run before StartPairingFlow.
 * StartPairingFlow shows the email screen when the device has no pairing token, or checks the
 * stored token; an expired token is cleared and pairing starts again. When pairing finishes, the
 * version manager installs a version; a downloaded version launches the client, and a launched
 * client raises LauncherDone and shuts the launcher down. Several UI methods go through the WPF
 * application dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using Intel.Alrovel.ClientLauncher.LauncherUI;
using Intel.Alrovel.ClientLauncher.Uri;
using Intel.Alrovel.UiControls.Client.Display;
using Intel.Alrovel.UiControls.Lang;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Extensions;
using Intel.Alrovel.Windows.Core.Uri;
using Newtonsoft.Json.Linq;
using IDeviceInfo = Intel.Alrovel.Windows.Core.Context.IDeviceInfo;
using KpiEvent = Intel.Alrovel.Common.Kpi.KpiEvent;
using KpiType = Intel.Alrovel.Common.Kpi.KpiType;
using LogLevel = Intel.Alrovel.Common.Logging.LogLevel;
using OrgConnectionInfo = Intel.Alrovel.Windows.Core.Context.OrgConnectionInfo;
using PairingMode = Intel.Alrovel.Common.Core.PairingMode;

namespace Intel.Alrovel.ClientLauncher.Core
{
    /// <summary>
    /// Singleton shared for the launcher's lifetime; Instance builds it on first access, and
    /// Initialize must then supply its collaborators.
    /// </summary>
    public class LauncherRunningContext : IDisposable
    {
        /// <summary>
        /// Maps event names to milliseconds and is logged at Shutdown; Dictionary.Add throws on a
        /// duplicate key, so "Total time" can be added only once per instance.
        /// </summary>
        private readonly Dictionary<string, long> _events;
        /// <summary>
        /// Started in the constructor, so the logged total runs from the first Instance access to
        /// Shutdown.
        /// </summary>
        private readonly Stopwatch _totalTime;
        private IClientCoreRuntimeContext _coreRuntimeContext;
        private static LauncherRunningContext _instance;
        private ILauncherUiProvider _launcherUiProvider;
        private IPairingManager _pairingManager;
        private VersionManager _versionManager;
        /// <summary>
        /// Static, so the flag belongs to the process rather than the instance; it is set only when
        /// the pairing manager reports completion, and the code here never resets it.
        /// </summary>
        private static bool _pairingCompleted;
        private IEmailLoader _emailLoader;
        private IRegistryKeyHelper _registryKeyHelper;

        /// <summary>
        /// Flag to know if the email is already loaded from the UpdateConfiguration module.
        /// </summary>
        public bool EmailLoaded { get; private set; }

        /// <summary>
        /// Event raised when the Alrovel client launcher is done. Signals that this
        /// instance doesn't have work to do, but it could have a child launched.
        /// </summary>
        public event EventHandler LauncherDone;

        /// <summary>
        /// Event raised when the Alrovel client launcher begins the shutdown process.
        /// </summary>
        public event EventHandler LauncherShuttingDown;

        /// <summary>
        /// Reads ClientCoreRuntimeContext.Instance.LogManager, so that singleton must be usable
        /// before Instance is first read.
        /// </summary>
        private LauncherRunningContext()
        {
            _totalTime = new Stopwatch();
            _totalTime.Start();
            _events = new Dictionary<string, long>();
            var logManager = ClientCoreRuntimeContext.Instance.LogManager;

            //Initialize Alrovel uri handler launcher
            AlrovelUriHandlerLauncher = new ClientAlrovelUriHandlerLauncher(logManager);
        }

        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static LauncherRunningContext Instance => _instance ?? (_instance = new LauncherRunningContext());

        /// <summary>
        /// Json Object with the agreement profile
        /// </summary>
        public JObject GetProfile { get; set; }

        public Intel.Alrovel.Common.Notification.INotificationManager NotificationManager { get; set; }

        /// <summary>
        /// Before Initialize sets the provider, reading this throws a NullReferenceException.
        /// </summary>
        public ILauncherUi LauncherUi => _launcherUiProvider.LauncherUi;

        public IAlrovelUriHandlerLauncher AlrovelUriHandlerLauncher { get; set; }

        /// <summary>
        /// Informs if the Client is running the process.
        /// </summary>
        public bool IsClientAppRunning => Process.GetProcessesByName(@"Intel Alrovel Client").FirstOrDefault() != null;

        /// <summary>
        /// Informs if the Launcher to be closed
        /// </summary>
        public bool IsShuttingDown { get; set; }

        /// <summary>
        /// This property return if the pairing was completed amd false when is not
        /// </summary>
        public bool PairCompleted => _pairingCompleted;

        /// <summary>
        /// Starting the pairing flow
        /// </summary>
        public void StartPairingFlow()
        {
            // Shows the loading state first, so the window has a screen while the email loads or
            // the token is checked.
            _launcherUiProvider.LauncherUi.UpdateUi(ClientLauncherUiState.Loading);

            // With no stored token, the device must pair first. In email mode, the email screen is
            // shown once the address is loaded, which only pre-fills its field. In passcode mode,
            // the email screen is shown now and EmailLoaderOnEmailLoaded may then request the
            // token itself.
            if (string.IsNullOrEmpty(_coreRuntimeContext?.DeviceInfo?.OrgConnectionInfo?.PairingToken))
            {
                _emailLoader.StartLoadingEmailAsync();
                if (_coreRuntimeContext?.PairingMode == PairingMode.PasscodePairing)
                {
                    ShowAskEMail();
                }
            }
            else
            {
                // A stored token exists, so pairing is skipped unless the token is reported
                // expired.
                CheckAuthorizationTokenStatus();
            }
        }

        /// <summary>
        /// Sets the pairing manager to be used
        /// </summary>
        /// <param name="pairingManager"></param>
        public void SetPairingManager(IPairingManager pairingManager)
        {
            // Each call adds another handler, so passing the same manager twice would run
            // InstallVersion twice when pairing finishes.
            _pairingManager = pairingManager ?? throw new ArgumentNullException(nameof(pairingManager));
            _pairingManager.PairingProcessFinished += PairingManagerOnPairingProcessFinished;
        }

        /// <summary>
        /// Initializes the launcher running context with a particular running context
        /// </summary>
        public void Initialize(IClientCoreRuntimeContext clientCoreRuntimeContext, ILauncherUiProvider launcherUiProvider, IEmailLoader emailLoader, IRegistryKeyHelper registryKeyHelper)
        {
            // Fields are assigned in order, so if a later argument is null, the earlier fields
            // stay set when the exception is thrown.
            _launcherUiProvider = launcherUiProvider ?? throw new ArgumentNullException(nameof(launcherUiProvider));
            _emailLoader = emailLoader ?? throw new ArgumentNullException(nameof(emailLoader));
            _coreRuntimeContext = clientCoreRuntimeContext ?? throw new ArgumentNullException(nameof(clientCoreRuntimeContext));
            _registryKeyHelper = registryKeyHelper ?? throw new ArgumentNullException(nameof(registryKeyHelper));
            // The load result comes back through EmailLoaderOnEmailLoaded, which decides between
            // showing the email screen and requesting a token.
            _emailLoader.EmailLoaded += EmailLoaderOnEmailLoaded;
            // Each Initialize creates a new VersionManager: a launched client leads to shutdown,
            // and a downloaded version leads to launching the client.
            _versionManager = new VersionManager();
            _versionManager.ClientLaunched += VersionManagerOnClientStarted;
            _versionManager.VersionDownloaded += VersionManagerOnVersionDownloaded;
        }

        public void Shutdown()
        {
            _coreRuntimeContext.LogManager.LogMessage(LogLevel.Debug, GetType().Name, $"Shutting down {Assembly.GetEntryAssembly()?.Location}");
            // The flag is set before the event fires, so handlers of LauncherShuttingDown already
            // see IsShuttingDown as true.
            IsShuttingDown = true;
            // Stops the pairing manager's token-request timer so no further requests start during
            // shutdown.
            if (_pairingManager != null) _pairingManager.AuthTokenRequestingTimerEnable = false;
            LauncherShuttingDown?.Invoke(this, EventArgs.Empty);
            _totalTime.Stop();
            // Total time is added last, so it appears after the recorded events in the trace log.
            _events.Add("Total time", _totalTime.ElapsedMilliseconds);
            foreach (var kpiEvent in _events)
            {
                _coreRuntimeContext.LogManager.LogMessage(LogLevel.Trace, "LauncherRunningContext", $"EVENT->{kpiEvent.Key}. Time in ms: {kpiEvent.Value}");
            }
            //Shutting down Launcher.
            Application.Current?.Shutdown();
        }

        /// <summary>
        /// Displays application version downloading in foreground.
        /// </summary>
        public void GoToForeground()
        {
            // Invoke is synchronous, so the caller waits until the download is in the foreground
            // and the window is visible.
            Application.Current.Dispatcher.Invoke(() =>
            {
                _versionManager.UpdateDownloadForeground();
                LauncherUi.UpdateUi(ClientLauncherUiState.DownloadingManifest);
                LauncherUi.Visibility = Visibility.Visible;
            });
        }

        public void ShowDownloadManifest(string message, int progress)
        {
            // BeginInvoke queues the update without blocking, which suits frequent progress
            // reports from a download thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                LauncherUi.UpdateUi(ClientLauncherUiState.DownloadingManifest, null, message);
                LauncherUi.UpdateDownloadBar(progress);
            }));
        }

        public void ShowContactIt(string title, string message)
        {
            // The null-conditional calls make this a no-op when no WPF application is running.
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                LauncherUi.UpdateUi(ClientLauncherUiState.ContactIt, title, message);
            });
        }

        /// <summary>
        /// Shows the organizations stored in the registry.
        /// </summary>
        public void ShowMultipleOrgs()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The organization list is built inside the dispatcher call from the organizations
                // recorded in the device info.
                LauncherUi.UpdateUiWithMultipleOrgs(GetOrganizations());
            });
        }

        /// <summary>
        /// Asks for the email: Now the email is the IT Pro email and it needs to be entered manually.
        /// </summary>
        public void ShowAskEMail()
        {
            // Calls the UI directly, without the dispatcher, so it runs on the caller's thread.
            LauncherUi.UpdateUi(ClientLauncherUiState.Email);
        }

        /// <summary>
        /// Manage the asttokenresult
        /// </summary>
        /// <param name="email"></param>
        public void ManageGetAuthorizationTokenAnswer(string email)
        {
            // Requests the token synchronously and maps each result to a screen; error screens
            // show a code before the localized text, for example "0x00535 - " followed by the
            // connection message.
            var result = _pairingManager.GetAuthorizationToken(email);
            switch (result)
            {
                case GetAuthorizationTokenResult.Success:
                    // The success screen appears only in email mode; in passcode mode a success
                    // leaves the UI unchanged here.
                    if (_coreRuntimeContext.PairingMode != PairingMode.PasscodePairing)
                    {
                        LauncherUi.UpdateUi(ClientLauncherUiState.EmailPairingSucceeded);
                    }
                    break;
                case GetAuthorizationTokenResult.ExpiredToken:
                    LauncherUi.UpdateUi(ClientLauncherUiState.EmailPairingFailed);
                    break;
                case GetAuthorizationTokenResult.RangerException:
                    // 0x00535, 0x00000 and 0x00536 share the same text, so the code is what tells
                    // these three failures apart.
                    LauncherUi.UpdateUi(ClientLauncherUiState.ContactIt, StringResources.U4_Error_AnErrorHasOccurred, $"0x00535 - {StringResources.U4_Error_UnableToConnectToServerPleaseContactYourITDepartment}");
                    break;
                case GetAuthorizationTokenResult.StoredKeyMissing:
                    LauncherUi.UpdateUi(ClientLauncherUiState.ContactIt, StringResources.U4_Error_AnErrorHasOccurred, $"0x00001 - {StringResources.U4_Pairing_StoredKeyMissingMessage}");
                    break;
                case GetAuthorizationTokenResult.DefaultException:
                    LauncherUi.UpdateUi(ClientLauncherUiState.ContactIt, StringResources.U4_Error_AnErrorHasOccurred, $"0x00000 - {StringResources.U4_Error_UnableToConnectToServerPleaseContactYourITDepartment}");
                    break;
                case GetAuthorizationTokenResult.PairingDeviceTimedOut:
                    LauncherUi.UpdateUi(ClientLauncherUiState.ContactIt, StringResources.U4_Error_AnErrorHasOccurred, $"0x00536 - {StringResources.U4_Error_UnableToConnectToServerPleaseContactYourITDepartment}");
                    break;
                case GetAuthorizationTokenResult.PairingDeviceNotFound:
                    LauncherUi.UpdateUi(ClientLauncherUiState.ContactIt, StringResources.U4_Error_AnErrorHasOccurred, $"0x00002 - {StringResources.U4_Error_TheOrgIDDoesntExistPleaseContactYourITDepartment}");
                    break;
                case GetAuthorizationTokenResult.InvalidOrganizationEmail:
                    // An invalid organization email returns the user to the email screen to try
                    // again.
                    LauncherUi.UpdateUi(ClientLauncherUiState.Email);
                    break;
                case GetAuthorizationTokenResult.MissingRangerRoute:
                    LauncherUi.UpdateUi(ClientLauncherUiState.ContactIt, StringResources.U4_Setup_ServerError, $"0x0054B - {StringResources.U4_Error_UnableToPairTheDevicePleaseContactYourITDepartment}");
                    break;
                default:
                    LauncherUi.UpdateUi(ClientLauncherUiState.ContactIt, StringResources.U4_Error_AnErrorHasOccurred, $"0x00537 - {StringResources.U4_Error_UnableToPairTheDevicePleaseContactYourITDepartment}");
                    // Only results not matched above are logged, at Warn, with the enum's
                    // description.
                    _coreRuntimeContext.LogManager.LogMessage(LogLevel.Warn, GetType().Name, result.GetDescription());
                    break;
            }
        }

        public void CheckAuthorizationTokenStatus()
        {
            // Only an Expired status acts; any other status leaves the token and the UI as they
            // are.
            if (_pairingManager.CheckAuthorizationTokenStatus().Equals(ClientPairingTokenStatus.Expired))
            {
                // The token lives under a per-organization subkey named by OrgId.
                string registryKeyPath = @"SOFTWARE\Intel\Intel Alrovel\Client\" + _coreRuntimeContext.DeviceInfo.OrgConnectionInfo.OrgId;

                // The value is deleted only if the subkey exists.
                if (_registryKeyHelper.SubKeyExists(registryKeyPath, RegistryKeyType.System))
                {
                    _registryKeyHelper.DeleteValue(registryKeyPath, "PairingToken", RegistryKeyType.System);
                }
                // Clearing the in-memory token makes StartPairingFlow take the pairing branch;
                // with the token still set, it would call this method again.
                _coreRuntimeContext.DeviceInfo.OrgConnectionInfo.PairingToken = null;
                StartPairingFlow();
            }
        }

        public void AskEmailUiOnShowSettings(object sender, EventArgs eventArgs)
        {
            // Queued on the dispatcher, so the settings screen is filled and shown on the UI
            // thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // This is the version of the launcher assembly, not of the client.
                var launcherVersion = Assembly.GetExecutingAssembly().GetName().Version;
                LauncherUi.LoadSettings(_coreRuntimeContext.DeviceInfo.OrgConnectionInfo.ServerUrl, launcherVersion.ToString(), _coreRuntimeContext.DeviceInfo.OrgConnectionInfo.OrgId.ToString(), _coreRuntimeContext.DeviceInfo.OrgConnectionInfo.OrgName, _coreRuntimeContext.SupportLink);
                LauncherUi.UpdateUi(ClientLauncherUiState.Settings);
            }));
        }

        public void AskEmailUiOnSettingsUpdated(object sender, string rangerUrl)
        {
            var launcherVersion = Assembly.GetExecutingAssembly().GetName().Version;
            // A null URL reloads the settings screen with the current values; any other value
            // replaces the server URL in memory only, with no registry write here.
            if (rangerUrl == null)
            {
                LauncherUi.LoadSettings(_coreRuntimeContext.DeviceInfo.OrgConnectionInfo.ServerUrl, launcherVersion.ToString(), _coreRuntimeContext.DeviceInfo.OrgConnectionInfo.OrgId.ToString(), _coreRuntimeContext.DeviceInfo.OrgConnectionInfo.OrgName, _coreRuntimeContext.SupportLink);
            }
            else
            {
                _coreRuntimeContext.DeviceInfo.OrgConnectionInfo.ServerUrl = rangerUrl;
            }
        }

        public void Dispose()
        {
            // Only the pairing manager is disposed; the version manager and the loaders are left
            // as they are.
            _pairingManager?.Dispose();
        }

        private void EmailLoaderOnEmailLoaded(object sender, string email)
        {
            // Set before the token check, so EmailLoaded becomes true even when the device is
            // already paired.
            EmailLoaded = true;
            if (!string.IsNullOrEmpty(_coreRuntimeContext?.DeviceInfo?.OrgConnectionInfo?.PairingToken))
            {
                return;
            }

            if (_coreRuntimeContext?.PairingMode == PairingMode.PasscodePairing)
            {
                // In passcode mode the token is requested at once if an email is known or
                // addresses are generated automatically; in the latter case an empty email is
                // passed through.
                if (!string.IsNullOrEmpty(email) || _coreRuntimeContext.AutoGenerateEmailAddress)
                {
                    ManageGetAuthorizationTokenAnswer(email);
                }
                else
                {
                    ShowAskEMail();
                }
            }
            else
            {
                // Pre-fills the field only if the user has not typed an address yet.
                if (!string.IsNullOrEmpty(email) && string.IsNullOrEmpty(_launcherUiProvider.LauncherUi.Email))
                {
                    _launcherUiProvider.LauncherUi.Email = email;
                }
                ShowAskEMail();
            }
        }
        private void VersionManagerOnVersionDownloaded(object sender, EventArgs eventArgs)
        { 
            // Records a heartbeat KPI before the client is launched.
            _coreRuntimeContext.KpiManager.LogEvent(KpiEvent.LauncherVersionDownloaded, KpiType.Heartbeat);
            //The version was downloaded we need to launch the postLinkUri application since it will not be processed at the core assembly
            _versionManager.LaunchClientApp(AlrovelUriHandlerLauncher.AlrovelUri?.AbsoluteUri);
        }

        private void PairingManagerOnPairingProcessFinished(object sender, EventArgs eventArgs)
        {
            try
            {
                // Set before InstallVersion, so PairCompleted is true even if installation throws.
                _pairingCompleted = true;
                _versionManager.InstallVersion();
            }
            catch (Exception ex)
            {
                _coreRuntimeContext.LogManager.LogException(GetType().Name, "Internal Error at OnPairingProcessFinished.", ex);
                // ShowContactIt dispatches again; a Dispatcher.Invoke made from the UI thread runs
                // the delegate directly.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ShowContactIt(StringResources.U4_Error_InternalError, $"0x0053A - {StringResources.U4_Error_UnableToSetUpAppPleaseContactYourITDepartment}");
                });
            }
        }
        private void VersionManagerOnClientStarted(object sender, EventArgs e)
        {
            // Raised with null event args, then the launcher shuts itself down because the client
            // is running.
            LauncherDone?.Invoke(this, null);
            Shutdown();
        }


        private List<Organization> GetOrganizations()
        {
            var organizations = new List<Organization>();

            // Reads the global ClientCoreRuntimeContext.Instance rather than the context passed to
            // Initialize.
            foreach (var org in ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionsInRegistry)
            {
                // Copies only the id (as a string), the name and the delete permission of each
                // registered organization.
                organizations.Add(new Organization
                {
                    OrganizationId = org.OrgId.ToString(),
                    OrganizationName = org.OrgName,
                    IsDeleteAllowed = org.IsDeleteAllowed
                });
            }
            return organizations;
        }
    }
}
