using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using Intel.Alrovel.ClientLauncher.Core;
using Intel.Alrovel.ClientLauncher.LauncherUI;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.UiControls.Lang;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Utilities.Wrappers;
using Intel.Alrovel.Windows.Core.Connection;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Kpi;
using Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging;
using Intel.Alrovel.Windows.Core.Notification;
using Intel.Alrovel.Windows.Core.Registry;
using Intel.Alrovel.Windows.Core.Utils;
namespace Intel.Alrovel.ClientLauncher
{
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App : Application
  {
    private LauncherRunningContext _launcherRunningContext;
    private ClientCoreRuntimeContext _clientCoreRuntimeContext;
    private LauncherWindow _launcherWindow;
    private PairingManager _pairingManager;

    /// <summary>
    /// Created already owned, so in the first instance the WaitOne in OnStartup succeeds at once,
    /// while a later instance gets false immediately and hands off to the running one.
    /// </summary>
    private static readonly Mutex Mutex = new Mutex(true, "Intel Alrovel ClientLauncher.exe Single Use Mutex");

    protected override void OnStartup(StartupEventArgs e)
    {
      try
      {
        // Before the single-instance check: a second instance also needs the pipe sender and the
        // URI parsed from its first argument.
        SetPrerequisites(e.Args.Any() ? e.Args[0] : string.Empty);

        if (!Mutex.WaitOne(0, true))
        {
          try
          {
            _clientCoreRuntimeContext.LogManager.LogMessage(LogLevel.Info, GetType().Name, "Another Client Launcher is already running. Go to previous process.");
            Process previousExecutionProcess = CommonProcedures.GetPreviousExecutionProcess();
            if (previousExecutionProcess != null)
            {
              // Each launcher listens on a pipe named by its own process id.
              if (_launcherRunningContext.AlrovelUriHandlerLauncher.AlrovelUri != null)
              {
                _launcherRunningContext.AlrovelUriHandlerLauncher.PipeStreamSender.Send(_launcherRunningContext.AlrovelUriHandlerLauncher.AlrovelUri.AbsoluteUri, previousExecutionProcess.Id.ToString());
              }
              CommonProcedures.SetActiveWindow(previousExecutionProcess.MainWindowHandle);
            }
          }
          catch (Exception ex)
          {
            _clientCoreRuntimeContext.LogManager.LogException(GetType().Name, "Another Client Launcher is already running. Error trying to go to previous process.", ex);
          }

          Shutdown();
          return;
        }

        base.OnStartup(e);

        // The window and Initialize come before the URI is processed: CONNECT shuts the launcher
        // down and GOTOFOREGROUND shows the download screen.
        _launcherWindow = new LauncherWindow();
        MainWindow = _launcherWindow;
        _launcherWindow.ShowSettings += _launcherRunningContext.AskEmailUiOnShowSettings;
        _launcherWindow.SettingsUpdated += _launcherRunningContext.AskEmailUiOnSettingsUpdated;
        _launcherWindow.ConnectToOrganization += OnConnectToOrganization;
        _launcherWindow.RemoveOrganization += OnRemoveOrganization;
        _launcherRunningContext.LauncherDone += _launcherWindow.OnLauncherDone;
        var emailLoader = new EmailLoader(new ActiveDirectoryHelper(new EnvironmentWrapper(), _clientCoreRuntimeContext.LogManager, new ForestWrapperProvider(), new UserPrincipalWrapper(), new WindowsIdentityWrapper()));
        _launcherRunningContext.Initialize(_clientCoreRuntimeContext, _launcherWindow, emailLoader, _clientCoreRuntimeContext.RegistryKeyHelper);
        _launcherRunningContext.NotificationManager = new NotificationManager(_clientCoreRuntimeContext);

        _launcherRunningContext.AlrovelUriHandlerLauncher.ProcessAlrovelUriParameters();
        if (_launcherRunningContext.IsShuttingDown)
        {
          return;
        }

        // REGISTER and PAIR may have stored an organization or a token.
        ReloadDeviceInfo();
        _launcherWindow.Show();
        StartLauncher();
      }
      catch (Exception ex)
      {
        _clientCoreRuntimeContext.LogManager?.LogException(GetType().Name, "At OnStartup", ex);
        if (_launcherWindow == null)
        {
          Shutdown(1);
          return;
        }

        _launcherWindow.Show();
        _launcherRunningContext.ShowContactIt(StringResources.U4_Error_InternalError, $"0x00000 - {StringResources.U4_Error_UnableToSetUpAppPleaseContactYourITDepartment}");
      }
    }

    /// <summary>
    /// The log manager is set before LauncherRunningContext.Instance is first read: its
    /// constructor builds the URI handler with it.
    /// </summary>
    private void SetPrerequisites(string arg)
    {
      _clientCoreRuntimeContext = ClientCoreRuntimeContext.Instance;
      _clientCoreRuntimeContext.LogManager = LoggingManager.Instance;
      _clientCoreRuntimeContext.KpiManager = KpiManager.Instance;
      _clientCoreRuntimeContext.RegistryKeyHelper = new RegistryHelper();
      _clientCoreRuntimeContext.DpapiHelper = new DpapiHelper();
      _clientCoreRuntimeContext.DnsRecordHelper = new DnsRecordHelper(_clientCoreRuntimeContext.LogManager);
      _clientCoreRuntimeContext.TimerHelperFactory = new TimerHelperFactory();
      var version = Assembly.GetEntryAssembly()?.GetName().Version;
      _clientCoreRuntimeContext.LogManager.LogMessage(LogLevel.Info, GetType().Name, $"Client Launcher Version: {version}");

      _clientCoreRuntimeContext.DeviceInfo = new ClientDeviceInfo(_clientCoreRuntimeContext, _clientCoreRuntimeContext.LogManager);

      _launcherRunningContext = LauncherRunningContext.Instance;
      _launcherRunningContext.LauncherShuttingDown += OnShutDown;
      _launcherRunningContext.AlrovelUriHandlerLauncher.PipeStreamListener.ArgsReceived += OnAlrovelUriReceived;

      // The pipe name is this process's id, which a later instance uses to reach it.
      _launcherRunningContext.AlrovelUriHandlerLauncher.PipeStreamListener.Start(Process.GetCurrentProcess().Id.ToString());

      if (!string.IsNullOrWhiteSpace(arg))
      {
        _launcherRunningContext.AlrovelUriHandlerLauncher.SetAlrovelUri(arg, true);
      }
    }

    /// <summary>
    /// The organization the URI named, else the one the registry or DNS gives.
    /// </summary>
    private void ReloadDeviceInfo()
    {
      _clientCoreRuntimeContext.DeviceInfo = Guid.TryParse(_launcherRunningContext.AlrovelUriHandlerLauncher.OrgId, out var orgId)
        ? new ClientDeviceInfo(_clientCoreRuntimeContext, orgId, _clientCoreRuntimeContext.LogManager)
        : new ClientDeviceInfo(_clientCoreRuntimeContext, _clientCoreRuntimeContext.LogManager);
    }

    /// <summary>
    /// Order: server connection, server configuration, pairing manager, then the pairing flow.
    /// With several organizations and none chosen, the list is shown and ConnectToOrganization
    /// comes back here.
    /// </summary>
    private void StartLauncher()
    {
      var orgConnectionInfo = _clientCoreRuntimeContext.DeviceInfo.OrgConnectionInfo;
      if (orgConnectionInfo == null)
      {
        if (_clientCoreRuntimeContext.DeviceInfo.OrgConnectionsInRegistry.Count > 1)
        {
          _launcherRunningContext.ShowMultipleOrgs();
        }
        else
        {
          _launcherRunningContext.ShowContactIt(StringResources.U4_Error_ConfigurationNeeded, $"0x0053B - {StringResources.U4_Error_IntelAlrovelAppNotConfiguredPleaseContactYourITDepartment}");
        }
        return;
      }

      var log = _clientCoreRuntimeContext.LogManager;
      _clientCoreRuntimeContext.RangerService = new WindowsRangerService(_clientCoreRuntimeContext, new RangerHelper(log, new StreamReaderWrapperProvider(), new HttpWebRequestWrapperProvider(), orgConnectionInfo.ServerUrl, orgConnectionInfo.OrgId));
      _clientCoreRuntimeContext.RangerService.AuthorizationToken = orgConnectionInfo.PairingToken;
      try
      {
        _clientCoreRuntimeContext.LoadServerConfiguration();
      }
      catch (Exception ex)
      {
        log.LogException(GetType().Name, "At StartLauncher, unable to LoadServerConfiguration", ex);
        _launcherRunningContext.ShowContactIt(StringResources.U4_Error_AnErrorHasOccurred, $"0x00535 - {StringResources.U4_Error_UnableToConnectToServerPleaseContactYourITDepartment}");
        return;
      }

      // A new start (another organization, or a URI from a later launcher) stops the earlier
      // manager's polling.
      _pairingManager?.Dispose();
      _pairingManager = new PairingManager(_clientCoreRuntimeContext.RangerService, 5000, log);
      _launcherRunningContext.SetPairingManager(_pairingManager);

      // The stored address fills an empty e-mail field: in email mode an inactive stored token is
      // submitted again with it.
      if (string.IsNullOrEmpty(_launcherWindow.Email))
      {
        _launcherWindow.Email = orgConnectionInfo.Email;
      }
      _launcherRunningContext.StartPairingFlow();
    }

    private void OnConnectToOrganization(object sender, string orgId)
    {
      try
      {
        _clientCoreRuntimeContext.DeviceInfo = new ClientDeviceInfo(_clientCoreRuntimeContext, Guid.Parse(orgId), _clientCoreRuntimeContext.LogManager);
        StartLauncher();
      }
      catch (Exception ex)
      {
        _clientCoreRuntimeContext.LogManager.LogException(GetType().Name, "At OnConnectToOrganization", ex);
        _launcherRunningContext.ShowContactIt(StringResources.U4_Error_InternalError, $"0x00000 - {StringResources.U4_Error_UnableToSetUpAppPleaseContactYourITDepartment}");
      }
    }

    /// <summary>
    /// Only organizations of the current user may be removed (IsDeleteAllowed); their key goes.
    /// </summary>
    private void OnRemoveOrganization(object sender, string orgId)
    {
      RegistryHelper.DeleteSubKey("SOFTWARE\\Intel\\Intel Alrovel\\Client", orgId, RegistryKeyType.HKCU);
    }

    /// <summary>
    /// Called when we receive a AlrovelUri from another Launcher, on the pipe's thread; it is
    /// handled on the UI thread, which CONNECT's shutdown needs.
    /// </summary>
    private void OnAlrovelUriReceived(object sender, string[] args)
    {
      if (args == null || args.Length == 0)
      {
        return;
      }

      Dispatcher?.BeginInvoke((Action)(() =>
      {
        try
        {
          _launcherRunningContext.AlrovelUriHandlerLauncher.SetAlrovelUri(args[0], false);
          var command = _launcherRunningContext.AlrovelUriHandlerLauncher.AlrovelUri?.Command.ToUpper();
          if (command == null)
          {
            return;
          }

          _launcherRunningContext.AlrovelUriHandlerLauncher.ProcessAlrovelUriParameters();

          // A registered organization or a stored token restarts the start while not yet paired.
          if ((command == "REGISTER" || command == "PAIR") && !_launcherRunningContext.PairCompleted && !_launcherRunningContext.IsShuttingDown)
          {
            ReloadDeviceInfo();
            StartLauncher();
          }
        }
        catch (Exception ex)
        {
          _clientCoreRuntimeContext.LogManager.LogException(GetType().Name, "At OnAlrovelUriReceived", ex);
        }
      }));
    }

    private void OnShutDown(object sender, EventArgs e)
    {
      _launcherRunningContext.AlrovelUriHandlerLauncher.PipeStreamListener.Stop();
    }
  }
}
