/*
 * WPF startup for a launcher that runs as a single instance and then validates the stored
 * organization connection before pairing. A named mutex decides whether this process is the first
 * one; a later instance forwards its URI argument over a pipe to the earlier process and exits.
 * When the Hub app is already running, the URI goes to the Hub's pipe instead and the launcher
 * closes. Otherwise StartLauncher checks the connection data, loads the server configuration, may
 * ask for the privacy statement and then starts pairing. URIs that arrive over the pipe and
 * reconnects after a network failure re-enter StartLauncher through the dispatcher.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Kpi;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.HubLauncher.Core;
using Intel.Alrovel.UiControls.Common.PopUps;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Registry;
using Intel.Alrovel.Windows.Core.Uri;
using Intel.Alrovel.Windows.Core.Utils;
using Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging;
using Intel.Alrovel.Windows.Core.Kpi;
using Microsoft.Win32;
namespace Intel.Alrovel.HubLauncher
{
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App : Application
  {
    /// <summary>
    /// Both context fields are set to singletons in SetPrerequisites, which OnStartup calls first;
    /// every other member reads them after that call.
    /// </summary>
    private LauncherRunningContext _launcherRunningContext;
    private HubCoreRuntimeContext _hubCoreRuntimeContext;

    public App()
    {
    }

        /// <summary>
        /// Static, so the named mutex is created when the type initializes, with initial ownership
        /// requested. In the first process WaitOne(0, true) in OnStartup succeeds at once, while in
        /// a later process it returns false without waiting.
        /// </summary>
        private static readonly Mutex Mutex = new Mutex(true, "Intel Alrovel HubLauncher.exe Single Use Mutex");

    protected override void OnStartup(StartupEventArgs e)
    {
      try
      {
        // Only the first command-line argument is used. With no arguments an empty string is
        // passed, and SetPrerequisites then stores no URI. This runs before the mutex check, so
        // even a second instance starts its own pipe listener.
        SetPrerequisites(e.Args.Any() ? e.Args[0] : string.Empty);

        // We are using the OS like an IPC mechanism in this sample
        if (!Mutex.WaitOne(0, true))
        {
          try
          {
            _hubCoreRuntimeContext.LogManager?.LogMessage(LogLevel.Info, GetType().Name, "Another Hub Launcher is already running. Go to previous process.");
            Process previousExecutionProcess = CommonProcedures.GetPreviousExecutionProcess();
            if (previousExecutionProcess != null)
            {
              // The target pipe is named by the earlier process's id, matching the id string each
              // instance passes to PipeStreamListener.Start in SetPrerequisites. A null URI sends
              // nothing, but the earlier window is still activated.
              SendCommandToPreviousExecution(_launcherRunningContext.AlrovelUriHandlerLauncher.AlrovelUri, LauncherRunningContext.Instance.AlrovelUriHandlerLauncher.PipeStreamSender, previousExecutionProcess.Id.ToString());
              CommonProcedures.SetActiveWindow(previousExecutionProcess.MainWindowHandle);
            }
          }
          catch (Exception ex)
          {
            _hubCoreRuntimeContext.LogManager?.LogException(GetType().Name, "Another Hub Launcher is already running. Error trying to go to previous process.", ex);
            Shutdown(1);
          }

          // The return keeps a second instance from reaching pairing; it only forwards its URI and
          // exits.
          Shutdown();
          return;
        }

        base.OnStartup(e);

        _launcherRunningContext.AlrovelUriHandlerLauncher.ProcessAlrovelUriParameters();

        // When the Hub app is already running, device info, the main window and pairing are all
        // skipped: the URI goes to the Hub and this launcher exits.
        if (_launcherRunningContext.IsHubAppRunning)
        {
          SendArgsToHubAndClose();
          return;
        }

        // Runs before Initialize and StartLauncher so that OrgConnectionInfo may already be chosen
        // from the URI's OrgId when validation reads it.
        ReloadDeviceInfo();
        var main = new MainWindow();
        // Platform and vPro checks, then the pairing and version managers that StartLauncher uses.
        _launcherRunningContext.Initialize(_hubCoreRuntimeContext);
        StartLauncher();
      }
      catch (Exception ex)
      {
        // Any startup failure, including one from SetPrerequisites, ends here: it is logged and
        // the UI shows a communication error.
        _hubCoreRuntimeContext.LogManager?.LogException(GetType().Name, "At OnStartup", ex);
        _launcherRunningContext.UpdateUiSetErrorResult(GetHubPairingTokenResult.CommunicationError, "0x00000");
      }
    }

    /// <summary>
    /// Does nothing when no URI was parsed. Otherwise it sends the absolute URI to the pipe named
    /// by previousExecutionProcessId.
    /// </summary>
    public void SendCommandToPreviousExecution(AlrovelUri alrovelUri, IPipeStreamSender pipeStreamSender, string previousExecutionProcessId)
    {
      if (alrovelUri == null)
      {
        return;
      }

      pipeStreamSender.Send(alrovelUri.AbsoluteUri, previousExecutionProcessId);
    }

    #region Hub registry data validation

    /// <summary>
    /// Writes the context's OrgName under the user-root subkey named by the OrgId. StartLauncher
    /// calls it only after LoadServerConfiguration succeeds.
    /// </summary>
    private void SaveOrgName()
    {
      // OrgName non-critical data validation
      RegistryHelper.SaveRegistry($@"{"SOFTWARE\\Intel\\Intel Alrovel\\Hub"}\{_hubCoreRuntimeContext.DeviceInfo.OrgConnectionInfo.OrgId}", "OrganizationName", _hubCoreRuntimeContext.OrgName, RegistryKeyType.UserRoot, RegistryValueKind.String);
    }

    #endregion Hub registry data validation

    #region Pairing

    /// <summary>
    /// Stores 1 as a DWORD and sets the in-memory flag, so PrivacyStatementAccepted.HasValue is
    /// true and a later StartLauncher goes straight to pairing. The popup is only hidden: its
    /// Closed event is wired to PrivacyStatementPopUpOnQuit, which shuts the app down.
    /// </summary>
    private void OnPrivacyStatementYes(object sender, EventArgs e)
    {
      try
      {
        RegistryHelper.SaveRegistry($@"{"SOFTWARE\\Intel\\Intel Alrovel\\Hub"}\{_hubCoreRuntimeContext.DeviceInfo.OrgConnectionInfo.OrgId}", "PrivacyStatementAccepted", 1, RegistryKeyType.UserRoot, RegistryValueKind.DWord);
        _hubCoreRuntimeContext.DeviceInfo.OrgConnectionInfo.PrivacyStatementAccepted = true;
        _launcherRunningContext.StartPairingProcess();
        _privacyStatementPopUp.Hide();
      }
      catch (Exception ex)
      {
        Intel.Alrovel.Windows.Core.Context.Hub.HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "At OnPrivacyStatementYes", ex);
        _launcherRunningContext.UpdateUiSetErrorResult(GetHubPairingTokenResult.ServerCommunicationError, "0x00000");
      }
    }

    /// <summary>
    /// Same as the Yes handler, but it stores 0 and false. Pairing still starts; only the recorded
    /// answer differs.
    /// </summary>
    private void OnPrivacyStatementNo(object sender, EventArgs e)
    {
      try
      {
        RegistryHelper.SaveRegistry($@"{"SOFTWARE\\Intel\\Intel Alrovel\\Hub"}\{_hubCoreRuntimeContext.DeviceInfo.OrgConnectionInfo.OrgId}", "PrivacyStatementAccepted", 0, RegistryKeyType.UserRoot, RegistryValueKind.DWord);
        _hubCoreRuntimeContext.DeviceInfo.OrgConnectionInfo.PrivacyStatementAccepted = false;
        _launcherRunningContext.StartPairingProcess();
        _privacyStatementPopUp.Hide();
      }
      catch (Exception ex)
      {
        Intel.Alrovel.Windows.Core.Context.Hub.HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "At OnPrivacyStatementNo", ex);
        _launcherRunningContext.UpdateUiSetErrorResult(GetHubPairingTokenResult.ServerCommunicationError, "0x00000");
      }
    }

    #endregion Pairing

    #region Window logic

    /// <summary>
    /// Shut down the Hub Launcher only after the MainWindow is closed.
    /// </summary>
    private void OnShoutDown(object sender, EventArgs e)
    {
      // The listener stops first, so no further URIs start StartLauncher during shutdown. Shutdown
      // is queued with BeginInvoke, so it runs after this handler returns.
      _launcherRunningContext.AlrovelUriHandlerLauncher.PipeStreamListener.Stop();
      Dispatcher?.BeginInvoke((Action)Shutdown);

      _privacyStatementPopUp?.Close();
    }

    private void SendArgsToHubAndClose()
    {
      try
      {
        // Takes the first process with this name. If none exists, nothing is sent, and the finally
        // block still exits.
        var hubProcess = Process.GetProcessesByName("Intel Alrovel Hub").FirstOrDefault();
        if (hubProcess != null)
        {
          if (LauncherRunningContext.Instance.AlrovelUriHandlerLauncher.AlrovelUri != null)
          {
            // "HubListener" names the Hub's pipe, whereas launcher pipes are named by process id.
            LauncherRunningContext.Instance.AlrovelUriHandlerLauncher.PipeStreamSender.Send(_launcherRunningContext.AlrovelUriHandlerLauncher.AlrovelUri.AbsoluteUri, "HubListener");
          }

          // Activates every window that belongs to the Hub process, not only its main window.
          foreach (var windowHandle in CommonProcedures.GetWindowHandlesByPreviousExecutionId(hubProcess.Id))
          {
            CommonProcedures.SetActiveWindow(windowHandle);
          }
        }
      }
      catch (Exception ex)
      {
        Intel.Alrovel.Windows.Core.Context.Hub.HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "At SendArgsToHubAndClose. Hub Launcher will shutdown now...", ex);
      }
      finally
      {
        // The launcher exits with code 0 in every case, even after an exception.
        Shutdown(0);
      }
    }

    #endregion Window logic

    #region Error checking

    /// <returns>true of all indispensable properties have data, false if not</returns>
    private bool ExistIndispensableProperties(bool logError = true)
    {
      try
      {
        if (_hubCoreRuntimeContext.DeviceInfo?.OrgConnectionInfo == null)
        {
          throw new ArgumentNullException("OrgConnectionInfo");
        }

        // An empty GUID counts as a missing OrgId.
        if (Guid.Empty == _hubCoreRuntimeContext.DeviceInfo.OrgConnectionInfo.OrgId)
        {
          throw new ArgumentNullException("OrgId");
        }

        if (string.IsNullOrWhiteSpace(_hubCoreRuntimeContext.DeviceInfo.OrgConnectionInfo.ServerUrl))
        {
          throw new ArgumentNullException("ServerUrl");
        }

        if (string.IsNullOrWhiteSpace(_hubCoreRuntimeContext.DeviceInfo.OrgConnectionInfo.OrgName))
        {
          throw new ArgumentNullException("OrgName");
        }

        if (!ValidateHttpsUri(_hubCoreRuntimeContext.DeviceInfo.OrgConnectionInfo.ServerUrl))
        {
          var message = "ServerUrl is not using Https protocol.";
          _hubCoreRuntimeContext.LogManager.LogMessage(LogLevel.Error, GetType().Name, message);
          throw new InvalidDataException(message);
        }

        // On success there is a side effect: RangerService is rebuilt from the validated OrgId and
        // ServerUrl.
        UpdateRangerServiceWithNewKeys();

        return true;
      }
      catch (Exception ex)
      {
        if (logError)
        {
          _hubCoreRuntimeContext.LogManager?.LogException(GetType().Name, "Error when ExistIndispensableProperties. Pre-requirements missing", ex);
        }
      }

      return false;
    }

    private void UpdateRangerServiceWithNewKeys()
    {
      // Repeats the HTTPS and OrgId checks, so calling it on its own never builds a service from
      // an invalid URL or an empty GUID.
      if (ValidateHttpsUri(_hubCoreRuntimeContext.DeviceInfo.OrgConnectionInfo.ServerUrl) && Guid.Empty != _hubCoreRuntimeContext.DeviceInfo.OrgConnectionInfo.OrgId)
      {
        _hubCoreRuntimeContext.RangerService = new WindowsRangerService(_hubCoreRuntimeContext, _hubCoreRuntimeContext.DeviceInfo.OrgConnectionInfo.OrgId.ToString(), _hubCoreRuntimeContext.DeviceInfo.OrgConnectionInfo.ServerUrl);
      }
    }

    private bool ValidateHttpsUri(string uri)
    {
      System.Uri uriResult;
      return System.Uri.TryCreate(uri, UriKind.Absolute, out uriResult) && uriResult.Scheme == System.Uri.UriSchemeHttps;
    }

    private void StartLauncher()
    {
      // When validation fails, everything below is skipped and the UI reports the stored key as
      // missing.
      if (ExistIndispensableProperties())
      {
        Intel.Alrovel.Windows.Core.Context.Hub.HubCoreRuntimeContext.Instance.RangerService = new WindowsRangerService(Intel.Alrovel.Windows.Core.Context.Hub.HubCoreRuntimeContext.Instance, Intel.Alrovel.Windows.Core.Context.Hub.HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo?.OrgId.ToString(), Intel.Alrovel.Windows.Core.Context.Hub.HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo?.ServerUrl);
        try
        {
          // A WebException starts a background retry, while any other exception only logs and
          // shows the connection error. Both paths return before SaveOrgName and pairing.
          Intel.Alrovel.Windows.Core.Context.Hub.HubCoreRuntimeContext.Instance.LoadServerConfiguration();
        }
        catch (WebException we)
        {
          // The retry runs on a pool thread. On success, RetryConnectToServer queues StartLauncher
          // back on the dispatcher, so the whole flow repeats from validation.
          Task.Factory.StartNew(() => RetryConnectToServer(new ServerReconnect()));
          Intel.Alrovel.Windows.Core.Context.Hub.HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "At StartLauncher, unable to LoadServerConfiguration", we);

          _launcherRunningContext.UpdateUiSetServerConnectionError();
          return;
        }
        catch (Exception ex)
        {
          Intel.Alrovel.Windows.Core.Context.Hub.HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "At StartLauncher, unable to LoadServerConfiguration", ex);

          _launcherRunningContext.UpdateUiSetServerConnectionError();
          return;
        }

        SaveOrgName();

        // The popup appears only in UserDecision mode, and only while no answer is stored: null
        // means unanswered, while true or false go straight to pairing.
        if (Intel.Alrovel.Windows.Core.Context.Hub.HubCoreRuntimeContext.Instance.PrivacyMode == PrivacyMode.UserDecision)
        {
          if (!Intel.Alrovel.Windows.Core.Context.Hub.HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PrivacyStatementAccepted.HasValue)
          {
            ShowPrivacyStatement();

            return;
          }
        }

        _launcherRunningContext.StartPairingProcess();
        return;
      }

      // Reached for any failed validation, including a null OrgConnectionInfo left by
      // ReloadDeviceInfo.
      _launcherRunningContext.ShowStoredKeyMissing("0x0053B");
    }
    /// <summary>
    /// Kept in a field so the Yes and No handlers can hide the popup and OnShoutDown can close it.
    /// </summary>
    private PrivacyStatementPopUp _privacyStatementPopUp;
    private void ShowPrivacyStatement()
    {
      // Each call creates a new popup and wires its three events.
      _privacyStatementPopUp = new PrivacyStatementPopUp();
      _privacyStatementPopUp.Positive += OnPrivacyStatementYes;
      _privacyStatementPopUp.Negative += OnPrivacyStatementNo;
      _privacyStatementPopUp.Closed += PrivacyStatementPopUpOnQuit;
      _privacyStatementPopUp.Show();
      _privacyStatementPopUp.Focus();
    }

    /// <summary>
    /// Closing the popup without an answer shuts the launcher down.
    /// </summary>
    private void PrivacyStatementPopUpOnQuit(object sender, EventArgs e)
    {
      Shutdown();
    }

    #endregion Error checking

    #region Constructors

    private void SetPrerequisites(string arg)
    {
      // Must run before anything else reads the context: it fills the singleton with logging, KPI
      // and the helpers that HubDeviceInfo and the ranger service use.
      _hubCoreRuntimeContext = Intel.Alrovel.Windows.Core.Context.Hub.HubCoreRuntimeContext.Instance;
      _hubCoreRuntimeContext.LogManager = LoggingManager.Instance;
      _hubCoreRuntimeContext.KpiManager = KpiManager.Instance;
      var version = Assembly.GetEntryAssembly()?.GetName().Version;
      _hubCoreRuntimeContext.LogManager.LogMessage(LogLevel.Info, GetType().Name, $"Hub Launcher Version: {version}");
      // The hub device info, the ranger service and the server configuration's polling timer take
      // these from the context.
      _hubCoreRuntimeContext.RegistryKeyHelper = new RegistryHelper();
      _hubCoreRuntimeContext.DpapiHelper = new DpapiHelper();
      _hubCoreRuntimeContext.DnsRecordHelper = new DnsRecordHelper(_hubCoreRuntimeContext.LogManager);
      _hubCoreRuntimeContext.TimerHelperFactory = new TimerHelperFactory();

      _hubCoreRuntimeContext.DeviceInfo = new HubDeviceInfo(_hubCoreRuntimeContext);
      // Falls back to the first connection stored in the registry when HubDeviceInfo chose none.
      // With an empty list, the value stays null.
      if (_hubCoreRuntimeContext.DeviceInfo.OrgConnectionInfo == null && _hubCoreRuntimeContext.DeviceInfo.OrgConnectionsInRegistry.Count > 0)
      {
        _hubCoreRuntimeContext.DeviceInfo.OrgConnectionInfo = _hubCoreRuntimeContext.DeviceInfo.OrgConnectionsInRegistry[0];
      }

      _launcherRunningContext = LauncherRunningContext.Instance;
      _launcherRunningContext.LauncherShuttingDown += OnShoutDown;
      _launcherRunningContext.AlrovelUriHandlerLauncher.PipeStreamListener.ArgsReceived += OnAlrovelUriReceived;

      // The listener is named by this process's id, which is the name a later instance targets in
      // SendCommandToPreviousExecution.
      _launcherRunningContext.AlrovelUriHandlerLauncher.PipeStreamListener.Start(Process.GetCurrentProcess().Id.ToString());

      if (!string.IsNullOrWhiteSpace(arg))
      {
        _launcherRunningContext.AlrovelUriHandlerLauncher.SetAlrovelUri(arg, true);
      }
    }

    /// <summary>
    /// Called when we receive a AlrovelUri from another Launcher.
    /// </summary>
    /// <param name="args">Arguments sent from the other Launcher</param>
    private void OnAlrovelUriReceived(object sender, string[] args)
    {
      // Null or empty messages are ignored, and only the first argument is used.
      if (args == null || args.Length == 0)
      {
        return;
      }

      _launcherRunningContext.AlrovelUriHandlerLauncher.SetAlrovelUri(args[0], false);

      if (_launcherRunningContext.AlrovelUriHandlerLauncher.AlrovelUri != null)
      {
        _launcherRunningContext.AlrovelUriHandlerLauncher.ProcessAlrovelUriParameters();

        // Rebuilds device info after the URI is processed, so validation reads the current
        // registry state.
        _hubCoreRuntimeContext.DeviceInfo = new HubDeviceInfo(_hubCoreRuntimeContext);

        // An incomplete connection is dropped without logging. StartLauncher is queued rather than
        // called, so the pipe callback returns at once.
        if (ExistIndispensableProperties(logError: false))
        {
          // We need it to be async so it does not block the pipe!
          Dispatcher?.BeginInvoke((Action)StartLauncher);
        }
      }
    }

    private void ReloadDeviceInfo()
    {
      // Replaces the device info built in SetPrerequisites. Unlike that method, it has no fallback
      // to index 0: with no match, OrgConnectionInfo stays null, validation fails and
      // StartLauncher shows the missing-key error.
      _hubCoreRuntimeContext.DeviceInfo = new HubDeviceInfo(_hubCoreRuntimeContext);
      if (_hubCoreRuntimeContext.DeviceInfo.OrgConnectionInfo == null)
      {
        var connections = _hubCoreRuntimeContext.DeviceInfo.OrgConnectionsInRegistry;
        var count = connections.Count;
        // The OrgId comes from the processed URI and is compared with each GUID's string form.
        var orgId = _launcherRunningContext.AlrovelUriHandlerLauncher.OrgId;
        
        if (count > 0 && connections.Any(c => string.Equals(orgId, c.OrgId.ToString(), StringComparison.OrdinalIgnoreCase)))
        {
          // Matching is case-insensitive against the GUID string. Only when a stored connection
          // matches the URI's OrgId, every other stored connection has its registry subkey deleted.
          // Without a match, including when the URI gives no OrgId, nothing is deleted.
          foreach (var orgConnectionInfo in connections)
          {
            if (string.Equals(orgId, orgConnectionInfo.OrgId.ToString(), StringComparison.OrdinalIgnoreCase))
            {
              _hubCoreRuntimeContext.DeviceInfo.OrgConnectionInfo = orgConnectionInfo;
            }
            else
            {
              // Delete connections of other organizations
              RegistryHelper.DeleteSubKey("SOFTWARE\\Intel\\Intel Alrovel\\Hub", orgConnectionInfo.OrgId.ToString(), RegistryKeyType.UserRoot);
            }
          }
        }
      }
    }
    #endregion Constructors
    private void RetryConnectToServer(IServerReconnect serverReconnect)
    {
      // Both numbers are passed unchanged to the reconnect helper. On true, StartLauncher is
      // queued on the dispatcher; on false nothing more happens, and the connection error set by
      // StartLauncher remains.
      if (serverReconnect.RetryConnectToServerWithTimeout(Intel.Alrovel.Windows.Core.Context.Hub.HubCoreRuntimeContext.Instance.RangerService, 1800000, 10000))
      {
        Dispatcher?.BeginInvoke((Action)StartLauncher);
      }
    }
  }
}
