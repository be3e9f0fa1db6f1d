/*
 * Full-screen WPF launcher window that covers one given screen and switches between loading,
 * pair-code, error and manifest-download views. Its public methods queue their work through
 * Dispatcher.BeginInvoke, so they can be called from threads other than the UI thread. Some
 * pairing failures start a one-second countdown that rewrites the seconds figure in the error
 * details and shuts the launcher down when it reaches zero. Closing the window by any route other
 * than Window.Close also shuts the launcher down.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using Intel.Alrovel.HubLauncher.Core;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.UiControls.Lang;
using Timer = System.Windows.Forms.Timer;

namespace Intel.Alrovel.HubLauncher.LauncherUI
{
    public partial class PairCodeWindow : Window
    {
        readonly Screen _currentScreen;
        private Timer _decreaseTime;

        /// <summary>
        /// The timer is created on first use, which happens inside a dispatcher callback, and its
        /// Tick handler is attached only once.
        /// </summary>
        private Timer DecreaseTime
        {
            get
            {
                if (_decreaseTime == null)
                {
                    _decreaseTime = new Timer { Interval = 1000 };
                    _decreaseTime.Tick += DecreaseTime_Tick;
                }
                return _decreaseTime;
            }
        }

        /// <summary>
        /// Device-pixel-per-DIP scale factors from the composition target; they stay 1 when no
        /// HwndSource is available.
        /// </summary>
        private double _dpiX = 1;
        private double _dpiY = 1;
        /// <summary>
        /// Shared countdown: it is formatted into the error messages and decremented by
        /// SplitMessage on each tick.
        /// </summary>
        private short _secondsBeforeAutoCloseWindow = 30;

        public PairCodeWindow(Screen currentScreen)
        {
            InitializeComponent();
            _currentScreen = currentScreen;
            PositionWindow();
        }

        /// <summary>
        /// Exactly one matching view is made visible, and the others are Hidden so they keep their
        /// layout space; a view value not listed here hides all four.
        /// </summary>
        public void ShowScreen(HubLauncherView view)
        {
            Dispatcher.BeginInvoke((System.Action) (() =>
            {
                loadingView.Visibility = view == HubLauncherView.Loading ? Visibility.Visible : Visibility.Hidden;
                pairCodeView.Visibility = view == HubLauncherView.PairCode ? Visibility.Visible : Visibility.Hidden;
                errorView.Visibility = view == HubLauncherView.Error ? Visibility.Visible : Visibility.Hidden;
                downloadingManifestView.Visibility = view == HubLauncherView.DownloadingManifest ? Visibility.Visible : Visibility.Hidden;
            }));
        }

        public void SetPairCode(string pairCode)
        {
            Dispatcher.BeginInvoke((System.Action) (() =>
            {
                pairCodeView.PairCode = pairCode; 
            }));
        }

        /// <summary>
        /// The details always start with the origin followed by " - ". SplitMessage relies on that
        /// first dash to leave the origin untouched. PrivateKeyMissing and
        /// FailedToConnectToRangerServer show a static error, the other listed results start the
        /// countdown, and any unlisted result leaves the window unchanged.
        /// </summary>
        public void SetErrorResult(GetHubPairingTokenResult result, string origin)
        {
            Dispatcher.BeginInvoke((System.Action) (() =>
            {
                switch (result)
                {
                    case GetHubPairingTokenResult.PrivateKeyMissing:
                        ShowErrorMessage(StringResources.U4_Pairing_StoredKeyMissing, $"{origin} - {StringResources.U4_Pairing_StoredKeyMissingMessage}");
                        break;
                    case GetHubPairingTokenResult.InternalError:
                        ShowDecrementTimeErrorMessage(StringResources.U4_Pairing_PairingFailed, $"{origin} - {string.Format(StringResources.U4_Pairing_InternalErrorAlrovelWillClose, _secondsBeforeAutoCloseWindow)}");
                        break;
                    case GetHubPairingTokenResult.HubVersionMissing:
                        ShowDecrementTimeErrorMessage(StringResources.U4_Pairing_HubVersionMissing, $"{origin} - {string.Format(StringResources.U4_Pairing_UnassignedVersionAlrovelWillClose, _secondsBeforeAutoCloseWindow)}");
                        break;
                    case GetHubPairingTokenResult.HubMissingCacheVersion:
                        ShowDecrementTimeErrorMessage(StringResources.U4_ErroDialog_U4_Pairing_HubMissingCacheVersion, $"{origin} - {string.Format(StringResources.U4_Pairing_UnassignedVersionAlrovelWillClose, _secondsBeforeAutoCloseWindow)}");
                        break;
                    case GetHubPairingTokenResult.BadRequest:
                        ShowDecrementTimeErrorMessage(StringResources.U4_Setup_ServerError, $"{origin} - {string.Format(StringResources.U4_Pairing_StartInstallationOverAlrovelWillClosed, _secondsBeforeAutoCloseWindow)}");
                        break;
                    case GetHubPairingTokenResult.FailedToConnectToRangerServer:
                        ShowErrorMessage(StringResources.U4_Setup_ServerError, $"{origin} - {StringResources.U4_Connection_EnterpriseServerNotFound}");
                        break;
                    case GetHubPairingTokenResult.UnableToDownloadHubVersion:
                        ShowDecrementTimeErrorMessage(StringResources.U4_Pairing_UnableToDownloadHubVersion, $"{origin} - {string.Format(StringResources.U4_Error_UnableToDownloadTheCurrentVersionPleaseTryAgainOrContactYourITDepartment, _secondsBeforeAutoCloseWindow)}");
                        break;
                    case GetHubPairingTokenResult.AlrovelInternalIssue:
                        ShowDecrementTimeErrorMessage(StringResources.U4_Error_InternalError, $"{origin} - {string.Format(StringResources.U4_Error_UnableToSetUpAppPleaseContactYourITDepartment, _secondsBeforeAutoCloseWindow)}");
                        break;
                }
            }));
        }

        public void ClosePairCodeWindow()
        {
            // Going through Window.Close puts that method on the call stack, so
            // PairCodeWindow_OnClose finds it and skips the launcher shutdown.
            Dispatcher.BeginInvoke((System.Action) Close);
        }

        private void PositionWindow()
        {
            // The window must be shown first, because it has no HwndSource to read the DPI
            // transform from until then.
            Show();
            if (PresentationSource.FromVisual(this) is HwndSource source && source.CompositionTarget != null)
            {
                Matrix m = source.CompositionTarget.TransformToDevice;
                _dpiX = m.M11;
                _dpiY = m.M22;
            }

            // Screen bounds are in device pixels, so dividing by the scale gives WPF units; for
            // example, a 2880-pixel width at a scale of 1.5 becomes 1920.
            Top = _currentScreen.Bounds.Top / _dpiX;
            Left = _currentScreen.Bounds.Left / _dpiY;
            Width = _currentScreen.Bounds.Width / _dpiX;
            Height = _currentScreen.Bounds.Height / _dpiY;
        }

        private void PairCodeWindow_OnClose(object sender, EventArgs eventArgs)
        {
            StackTrace stackTrace = new StackTrace();
            // Searches the current call stack for the public parameterless Window.Close; when it
            // is absent, the close came from some other route and the whole launcher is shut down.
            StackFrame frame = stackTrace.GetFrames()?.FirstOrDefault(x => x.GetMethod() == typeof(Window).GetMethod("Close"));
            if (frame == null)
            {
                LauncherRunningContext.Instance.Shutdown();
            }
        }

        private void DecreaseTime_Tick(object sender, EventArgs e)
        {
            // Each one-second tick lowers the counter by one through SplitMessage; starting from
            // 30, shutdown happens on the 30th tick.
            errorView.details.Text = SplitMessage(errorView.details.Text);
            if (_secondsBeforeAutoCloseWindow == 0)
            {
                LauncherRunningContext.Instance.Shutdown();
            }
        }

        private string SplitMessage(string message)
        {
            // The message is split only at its first '-', so only the text after the origin is
            // rewritten. For example, with the counter at 30, "Setup 30 - closes in 30 s" becomes
            // "Setup 30 - closes in 29 s".
            string[] split = message.Split(new[] { '-' }, 2);
            if (split.Count() > 1)
            {
                string a = split[0];
                string sign = "-";
                string b = split[1];

                // The decremented value is computed once before Replace runs, so each call lowers
                // the counter exactly once. This holds even when the number appears several times
                // or not at all.
                return string.Concat(a, sign, b.Replace($"{_secondsBeforeAutoCloseWindow}", $"{--_secondsBeforeAutoCloseWindow}"));
            }
            // When there is no dash, every occurrence of the current count in the whole message is
            // replaced.
            return message.Replace($"{_secondsBeforeAutoCloseWindow}", $"{--_secondsBeforeAutoCloseWindow}");
        }

        private void ShowDecrementTimeErrorMessage(string shortDescription, string details)
        {
            Dispatcher.BeginInvoke((System.Action) (() =>
            {
                // ShowScreen queues its own dispatcher callback, so the view switch runs after
                // this callback has set the texts.
                ShowScreen(HubLauncherView.Error);
                errorView.shortDescription.Text = shortDescription;
                errorView.details.Text = details;
                DecreaseTime.Start();
            }));
        }

        /// <summary>
        /// Same error display without starting the timer, so the window stays open until it is
        /// closed.
        /// </summary>
        private void ShowErrorMessage(string shortDescription, string details)
        {
            Dispatcher.BeginInvoke((System.Action) (() =>
            {
                ShowScreen(HubLauncherView.Error);
                errorView.shortDescription.Text = shortDescription;
                errorView.details.Text = details;
            }));
        }

    }
}
