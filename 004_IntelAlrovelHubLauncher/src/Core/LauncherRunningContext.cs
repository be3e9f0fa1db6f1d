using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.HubLauncher.LauncherUI;
using Intel.Alrovel.HubLauncher.Uri;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.VproAndPlatformCheck;
using Intel.Alrovel.Windows.Core.Uri;
using System.Windows.Forms;

namespace Intel.Alrovel.HubLauncher.Core
{
    public class LauncherRunningContext : IDisposable
    {
        /// <summary>
        /// Launcher context instance
        /// </summary>
        private static LauncherRunningContext _instance;

        /// <summary>
        /// Pairing manager instance
        /// </summary>
        private PairingManager _pairingManager;

        /// <summary>
        /// Version manager instance
        /// </summary>
        private VersionManager _versionManager;

        /// <summary>
        /// List that hold the display screen
        /// </summary>
        private List<PairCodeWindow> _launcherWindows;

        /// <summary>
        /// Launcher done event
        /// </summary>
        public event EventHandler LauncherDone;

        /// <summary>
        /// Launcher shutting down event
        /// </summary>
        public event EventHandler LauncherShuttingDown;

        /// <summary>
        /// Launcher windows general property
        /// Source: All Screens
        /// </summary>
        private List<PairCodeWindow> LauncherWindows
        {
            get
            {
                // Windows are created lazily, one per screen, on the first access of this
                // property, so any call that locks or iterates it shows windows. A null from the
                // factory becomes an empty list, so this never returns null.
                return _launcherWindows ??
                       (_launcherWindows = CreateHubLauncherWindows() ?? new List<PairCodeWindow>());
            }
        }

        /// <summary>
        /// Alrovel URI handler property
        /// </summary>
        public IAlrovelUriHandlerLauncher AlrovelUriHandlerLauncher { get; set; }

        /// <summary>
        /// Is Hub app running property
        /// </summary>
        public bool IsHubAppRunning => Process.GetProcessesByName("Intel Alrovel Hub").FirstOrDefault() != null;

        /// <summary>
        /// Launcher running context declaration
        /// </summary>
        private LauncherRunningContext()
        {
            // Every instance starts with the hub URI handler. Callers may replace it through the
            // public setter.
            AlrovelUriHandlerLauncher = new HubAlrovelUriHandlerLauncher();
        }

        /// <summary>
        /// Launcher running context singleton instance
        /// </summary>
        public static LauncherRunningContext Instance => _instance ?? (_instance = new LauncherRunningContext());

        /// <summary>
        /// Initialize launcher running context
        /// </summary>
        /// <param name="coreRuntimeContext"></param>
        public void Initialize(CoreRuntimeContext coreRuntimeContext)
        {
            const bool checkVpro = true;

            // If the platform and vPro managers fail to launch, the process exits with code -1 and
            // no pairing or version manager is created.
            if (!VproAndPlatformManagersLauncher.LaunchManagers(
                out var platformCheckManager, out var vproCheckManager, coreRuntimeContext, "", true, !checkVpro))
            {
                Environment.Exit(-1);
            }

            // The chain is: the pairing result starts the install, and ReadyToLaunch ends the
            // launcher. Initialize must run before StartPairingProcess, or _pairingManager is
            // still null there.
            _pairingManager = new PairingManager();
            _pairingManager.PairingProcessFinished += PairingManagerOnPairingProcessFinished;

            _versionManager = new VersionManager();
            _versionManager.HuntDownZombieProcesses();
            _versionManager.ReadyToLaunch += VersionManagerOnReadyToLaunch;
        }

        /// <summary>
        /// Create hub launcher windows
        /// </summary>
        /// <returns></returns>
        public List<PairCodeWindow> CreateHubLauncherWindows()
        {
            HubCoreRuntimeContext.Instance.LogManager?.LogMessage(LogLevel.Debug, GetType().Name, "CreateHubLauncherWindows");
            var launcherWindows = new List<PairCodeWindow>();

            // Only screens attached when this runs get a window. With no screens, the list is
            // empty.
            foreach (Screen screen in Screen.AllScreens)
            {
                launcherWindows.Add(new PairCodeWindow(screen));
            }

            return launcherWindows;
        }

        /// <summary>
        /// Shutdown launcher
        /// </summary>
        public void Shutdown()
        {
            _pairingManager?.ShutDown();
            LauncherShuttingDown?.Invoke(this, null);

            // Reading the field avoids creating windows here only to close them at once.
            if (_launcherWindows == null)
                return;

            lock (LauncherWindows)
            {
                // The list is drained rather than cleared, so it is left empty but not null. Later
                // UI updates then find no windows instead of recreating one per screen.
                while (LauncherWindows.Count > 0)
                {
                    var window = LauncherWindows.FirstOrDefault();
                    if (window == null)
                    {
                        HubCoreRuntimeContext.Instance.LogManager?.LogMessage(LogLevel.Error, GetType().Name, $"At Shutdown, LauncherWindows count is {_launcherWindows.Count} but unable to obtain a window to be removed");
                        continue;
                    }

                    // Each window is removed from the list before it is closed, and the loop
                    // repeats until no entries remain.
                    if (!LauncherWindows.Remove(window))
                    {
                        HubCoreRuntimeContext.Instance.LogManager?.LogMessage(LogLevel.Warning, GetType().Name, $"At Shutdown, LauncherWindows count is {_launcherWindows.Count} but failed removing window from list");
                    }

                    window.Close();
                }
            }
        }

        /// <summary>
        /// Start pairing process
        /// </summary>
        public void StartPairingProcess()
        {
            _pairingManager.InitializePairingProcess();
        }

        /// <summary>
        /// Show missing key
        /// </summary>
        /// <param name="origin">Origin</param>
        public void ShowStoredKeyMissing(string origin)
        {
            // Like the other UI updates, this creates the windows if none exist yet.
            lock (LauncherWindows)
            {
                foreach (var window in LauncherWindows)
                {
                    window.SetErrorResult(GetHubPairingTokenResult.KeyNotFound, origin);
                }
            }
        }

        /// <summary>
        /// Update UI show screen
        /// </summary>
        /// <param name="view">HubLauncherView enum</param>
        public void UpdateUiShowScreen(HubLauncherView view)
        {
            // Checking the field rather than the property keeps an error view from creating
            // windows when none exist, as on headless hubs. Any other view creates them on demand.
            if (view == HubLauncherView.Error && _launcherWindows == null)
            {
                //In case of a server connection error suppress the error screen if there is no launcher window to show (i.e. no need to show launcher window for headless Hubs).
                return;
            }

            lock (LauncherWindows)
            {
                foreach (var window in LauncherWindows)
                {
                    window.ShowScreen(view);
                }
            }
        }

        /// <summary>
        /// Update UI set pair code
        /// </summary>
        /// <param name="pairCode">Pair code to be displayed</param>
        public void UpdateUiSetPairCode(string pairCode)
        {
            lock (LauncherWindows)
            {
                foreach (var window in LauncherWindows)
                {
                    window.SetPairCode(pairCode);
                }
            }
        }

        /// <summary>
        /// Update UI set error result
        /// </summary>
        /// <param name="result">GetHubPairingTokenResult enum</param>
        /// <param name="origin">Origin of error</param>
        public void UpdateUiSetErrorResult(GetHubPairingTokenResult result, string origin)
        {
            lock (LauncherWindows)
            {
                foreach (var window in LauncherWindows)
                {
                    window.SetErrorResult(result, origin);
                }
            }
        }

        /// <summary>
        /// Update UI set server connection error
        /// </summary>
        public void UpdateUiSetServerConnectionError()
        {
            lock (LauncherWindows)
            {
                foreach (var window in LauncherWindows)
                {
                    // Every window gets the same timeout result with a fixed origin code.
                    window.SetErrorResult(GetHubPairingTokenResult.ConnectionTimeout, "0x00535");
                }
            }
        }

        /// <summary>
        /// Update Ui set downloading packages
        /// </summary>
        /// <param name="numOfPackage">Current index</param>
        /// <param name="totalOfPackages">Total of packages</param>
        public void UpdateUiSetDownloadingPackages(int numOfPackage, int totalOfPackages)
        {
            lock (LauncherWindows)
            {
                foreach (var window in LauncherWindows)
                {
                    // Both counts are passed through unchanged to each window's download view.
                    window.downloadingManifestView.UpdateNumOfPackages(numOfPackage, totalOfPackages);
                }
            }
        }

        /// <summary>
        /// Update UI set downloading progress
        /// </summary>
        /// <param name="progress">Progress</param>
        public void UpdateUiSetDownloadingPackagesProgress(int progress)
        {
            lock (LauncherWindows)
            {
                foreach (var window in LauncherWindows)
                {
                    window.downloadingManifestView.ProgressChanged(progress);
                }
            }
        }

        /// <summary>
        /// Close launcher windows
        /// </summary>
        public void CloseLauncherWindows()
        {
            lock (LauncherWindows)
            {
                foreach (var window in LauncherWindows)
                {
                    window.Close();
                }
                // Resetting the field means the next access to LauncherWindows creates a fresh
                // window for every current screen. Shutdown instead leaves an empty list.
                _launcherWindows = null;
            }
        }

        /// <summary>
        /// Method to start the install version process once Pairing Manager has a result
        /// </summary>
        /// <param name="sender">Object instance</param>
        /// <param name="eventArgs">EventArgs instance</param>
        private void PairingManagerOnPairingProcessFinished(object sender, EventArgs eventArgs)
        {
            _versionManager.InstallVersion();
        }

        /// <summary>
        /// Handler process Ready To Launch
        /// </summary>
        /// <param name="sender">Object instance</param>
        /// <param name="e">EventArgs instance</param>
        private void VersionManagerOnReadyToLaunch(object sender, EventArgs e)
        {
            // LauncherDone fires before Shutdown, so its handlers run while the windows are still
            // open and before LauncherShuttingDown is raised.
            LauncherDone?.Invoke(this, null);
            Shutdown();
        }

        /// <summary>
        /// Dispose instance
        /// </summary>
        public void Dispose()
        {
            // Only the pairing manager is released here. Windows are closed through Shutdown or
            // CloseLauncherWindows.
            _pairingManager?.Dispose();
        }
    }
}
