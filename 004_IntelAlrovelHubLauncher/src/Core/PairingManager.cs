/*
 * Drives device pairing with the Ranger service. A six-digit short code, saved in the registry, is
 * used until a long pairing token is obtained. InitializePairingProcess picks the path: with a
 * stored pairing token it checks that token's status. Otherwise it makes a short code if none
 * exists and checks the code. A waiting or licensing result shows the code on the launcher UI and
 * arms a timer whose handler repeats the same choice, so polling goes on until success or an error
 * result. Success stores the token, gives it to the Ranger service, deletes the short code and
 * raises PairingProcessFinished; error results go to the UI with an origin code.
 */
using System;
using System.Security.Cryptography;
using System.Timers;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Extensions;
using Intel.Alrovel.Windows.Core.Registry;
using Intel.Alrovel.Windows.Core.Utils;

namespace Intel.Alrovel.HubLauncher.Core
{
    class PairingManager : IDisposable
    {
        /// <summary>
        /// One timer serves every retry path; its Interval starts at 3000 ms and is raised to
        /// SubscriptionsInterval after a licensing error, and nothing lowers it again.
        /// </summary>
        private readonly System.Timers.Timer _authTokenRequestingTimer;
        /// <summary>
        /// Retry interval applied after ExceededSeatLimit or LicenseExpired, replacing the 3000 ms
        /// delay for all later ticks.
        /// </summary>
        private const int SubscriptionsInterval = 10000;//10 seconds
        /// <summary>
        /// Each organization gets a subkey under this path, named by OrgId, holding the ShortToken
        /// and PairingToken values.
        /// </summary>
        private const string HubRegistryKeyPath = @"SOFTWARE\Intel\Intel Alrovel\Hub";
        /// <summary>
        /// Set on the first licensing error and never cleared, so only one such error is logged per
        /// instance even when polling meets it again every 10 seconds.
        /// </summary>
        private bool _isLicencingErrorLogged;
        /// <summary>
        /// Set true by PairingFinished; nothing in this class sets it back to false.
        /// </summary>
        public bool IsPairingFinished { get; set; }

        /// <summary>
        /// Raised with null event args after the token is handed over and the short code removed.
        /// </summary>
        public event EventHandler PairingProcessFinished;

        public PairingManager()
        {
            // The timer is not started here; StartParingTimer arms it only when a short-code check
            // returns a waiting or licensing result.
            _authTokenRequestingTimer = new System.Timers.Timer()
            {
                //First request for token happens in 3 sec after app running
                Interval = 3000
            };
            // AutoReset keeps its default of true, so the handler stops the timer itself to turn
            // each tick into a single retry.
            _authTokenRequestingTimer.Elapsed += AuthTokenRequestingTimer_Elapsed;
        }

        public void InitializePairingProcess()
        {
            // Exceptions from the Ranger calls, registry writes or UI updates are logged here
            // instead of reaching the caller.
            try
            {
                // A stored pairing token takes priority; the short code is used only when no token
                // exists.
                if (string.IsNullOrWhiteSpace(HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken))
                {
                    if (string.IsNullOrWhiteSpace(HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.ShortCode))
                    {
                        GenerateShortCode();
                    }

                    CheckShortCodeTokenStatus();
                }
                else
                {
                    CheckLongPairingTokenStatus();
                }
            }
            catch (Exception e)
            {
                HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "Error in InitializePairingProcess, at Pairing manager.", e);
            }
        }

        public void ShutDown()
        {
            _authTokenRequestingTimer.Enabled = false;
            _authTokenRequestingTimer.Stop();
        }
        private void AuthTokenRequestingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first means the timer fires again only if the check below calls
            // StartParingTimer, so a slow service call cannot overlap the next tick.
            _authTokenRequestingTimer.Stop();

            // Repeats the branch order of InitializePairingProcess on each tick.
            if (!string.IsNullOrWhiteSpace(HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken))
            {
                CheckLongPairingTokenStatus();
                return;
            }

            if (string.IsNullOrWhiteSpace(HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.ShortCode))
            {
                GenerateShortCode();
            }

            CheckShortCodeTokenStatus();
        }

        private void GenerateShortCode()
        {
            int additionToRelayCodeToMakeItSixDigits;
            using (var generator = RandomNumberGenerator.Create())
            {
                // Four random bytes give a uint; modulo 999999 maps it to 0..999998 and D6 pads it
                // to six digits, so 1234567 gives "234568" and 42 gives "000042".
                var randomBytes = new byte[4];
                generator.GetBytes(randomBytes);
                additionToRelayCodeToMakeItSixDigits = (int)(BitConverter.ToUInt32(randomBytes, 0) % 999999);
            }
            HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.ShortCode = $"{additionToRelayCodeToMakeItSixDigits:D6}";
            // Saved as ShortToken under the org subkey; PairingFinished deletes this value once
            // pairing succeeds.
            RegistryHelper.SaveRegistry($@"{HubRegistryKeyPath}\{HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.OrgId}", "ShortToken", HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.ShortCode);
        }

        private void CheckLongPairingTokenStatus()
        {
            var result = HubCoreRuntimeContext.Instance.RangerService.GetLongTokenStatus(HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken);

            switch (result)
            {
                case GetTokenPairingStatusResult.Successful:
                    PairingFinished();
                    break;
                // A licensing failure on the long token falls back to the short-code flow: show
                // the code, slow polling to 10 seconds, then check the code at once.
                case GetTokenPairingStatusResult.ExceededSeatLimit:
                case GetTokenPairingStatusResult.LicenseExpired:
                    LogLicensingError(nameof(CheckLongPairingTokenStatus), result);
                    if (string.IsNullOrWhiteSpace(HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.ShortCode))
                    {
                        GenerateShortCode();
                    }

                    ShowPairingCode();
                    _authTokenRequestingTimer.Interval = SubscriptionsInterval;
                    CheckShortCodeTokenStatus();
                    break;
                // Same fallback as the licensing case, but the polling interval is left unchanged.
                case GetTokenPairingStatusResult.HubWaitingForCode:
                    if (string.IsNullOrWhiteSpace(HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.ShortCode))
                    {
                        GenerateShortCode();
                    }

                    ShowPairingCode();
                    CheckShortCodeTokenStatus();
                    break;
                case GetTokenPairingStatusResult.InvalidToken:
                    SetPairResult(GetHubPairingTokenResult.TokenInvalid, "0x00002");
                    break;
                // These results do not start the timer, so polling stops with the error shown.
                case GetTokenPairingStatusResult.UnknownError:
                case GetTokenPairingStatusResult.NoResponse:
                case GetTokenPairingStatusResult.HubValidationFailed:
                    SetPairResult(GetHubPairingTokenResult.Error5xx, "0x0054A");
                    break;
                case GetTokenPairingStatusResult.ServiceNotAvailable:
                case GetTokenPairingStatusResult.WaitingForServices:
                    SetPairResult(GetHubPairingTokenResult.HubNotPaired, "0x0054A");
                    break;
                case GetTokenPairingStatusResult.TokenExpired:
                case GetTokenPairingStatusResult.HubRevoked:
                    SetPairResult(GetHubPairingTokenResult.HubNotPaired, "0x00536");
                    break;
            }
        }

        private void CheckShortCodeTokenStatus()
        {
            string localFqdn = Network.GetLocalhostFqdn();
            var result = HubCoreRuntimeContext.Instance.RangerService.GetShortCodeStatus(HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.ShortCode, localFqdn, localFqdn, out var pairingToken);

            switch (result)
            {
                case GetTokenPairingStatusResult.Successful:
                    // On success the long token arrives through the out parameter; it replaces the
                    // in-memory token and is written to the registry in the form
                    // DpapiHelper.Encrypt returns.
                    HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken = pairingToken;
                    RegistryHelper.SaveRegistry($@"{HubRegistryKeyPath}\{HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.OrgId}", "PairingToken", DpapiHelper.Encrypt(pairingToken));
                    PairingFinished();
                    break;
                // Licensing errors keep the code on screen and poll every 10 seconds instead of 3.
                case GetTokenPairingStatusResult.ExceededSeatLimit:
                case GetTokenPairingStatusResult.LicenseExpired:
                    LogLicensingError(nameof(CheckShortCodeTokenStatus), result);
                    ShowPairingCode();
                    _authTokenRequestingTimer.Interval = SubscriptionsInterval;
                    StartParingTimer();
                    break;
                // The code has not been entered yet: show it and poll again after the current
                // interval.
                case GetTokenPairingStatusResult.HubWaitingForCode:
                    ShowPairingCode();
                    StartParingTimer();
                    break;
                case GetTokenPairingStatusResult.InvalidToken:
                    SetPairResult(GetHubPairingTokenResult.TokenInvalid, "0x00002");
                    break;
                // None of these results starts the timer, so polling ends with the UI showing the
                // error.
                case GetTokenPairingStatusResult.ServiceNotAvailable:
                case GetTokenPairingStatusResult.WaitingForServices:
                case GetTokenPairingStatusResult.HubValidationFailed:
                case GetTokenPairingStatusResult.HubRevoked:
                case GetTokenPairingStatusResult.NoResponse:
                case GetTokenPairingStatusResult.UnknownError:
                    SetPairResult(GetHubPairingTokenResult.HubNotPaired, "0x00535");
                    break;
                case GetTokenPairingStatusResult.TokenExpired:
                    SetPairResult(GetHubPairingTokenResult.HubNotPaired, "0x00541");
                    break;
            }
        }

        private void LogLicensingError(string method, GetTokenPairingStatusResult result)
        {
            if (!_isLicencingErrorLogged)
            {
                _isLicencingErrorLogged = true;
                HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Error, $"Error in {method}", $" {result.GetDescription()}");
            }
        }

        private void StartParingTimer()
        {
            // Starting a stopped timer begins a full new Interval before the next tick.
            _authTokenRequestingTimer.Start();
        }

        private void PairingFinished()
        {
            // Clears the pin code screen before any handler of the finished event runs.
            CleanUi();

            IsPairingFinished = true;
            // Every path to the install comes here with the active token: the service sends it (configuration, logs).
            HubCoreRuntimeContext.Instance.RangerService.AuthorizationToken = HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken;
            // Stopped here too, so no retry follows a successful check.
            _authTokenRequestingTimer?.Stop();

            // Once a long token exists, the short code is removed so it is not reused.
            RegistryHelper.DeleteValue($@"{HubRegistryKeyPath}\{HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.OrgId}", "ShortToken");

            // Handlers run after IsPairingFinished and the service's AuthorizationToken are set,
            // so they can rely on both.
            PairingProcessFinished?.Invoke(this, null);
        }

        private void CleanUi()
        {
            LauncherRunningContext.Instance.UpdateUiShowScreen(HubLauncherView.Empty);
        }

        private void ShowPairingCode()
        {
            LauncherRunningContext.Instance.UpdateUiShowScreen(HubLauncherView.PinCode);
            LauncherRunningContext.Instance.UpdateUiSetPairCode(HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.ShortCode);
        }

        private void SetPairResult(GetHubPairingTokenResult result, string origin)
        {
            // Only reports to the UI; it does not stop the timer or change pairing state.
            LauncherRunningContext.Instance.UpdateUiSetErrorResult(result, origin);
        }

        public void Dispose()
        {
            // Releases the timer; ShutDown only stops it and leaves it allocated.
            _authTokenRequestingTimer?.Dispose();
        }
    }
}
