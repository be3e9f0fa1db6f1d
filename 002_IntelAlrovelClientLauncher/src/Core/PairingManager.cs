/*
 * Pairs this device with a remote service by exchanging a user's e-mail for an authorization
 * token, then checking the token's status until the server reports it active.
 * GetAuthorizationToken retries the request and maps the response code to a result. On success it
 * stores the token in the shared runtime context and, encrypted, in the registry, hands it to the
 * service and starts a timer. Each timer tick stops the timer and calls
 * CheckAuthorizationTokenStatus, which turns the token status into UI changes, error dialogs or
 * the PairingProcessFinished event. An inactive token restarts the timer or resubmits the e-mail,
 * so checking continues.
 */
namespace Intel.Alrovel.ClientLauncher.Core
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Threading;

	using Intel.Alrovel.ClientLauncher.LauncherUI;
	using Intel.Alrovel.Common.Core;
	using Intel.Alrovel.Common.Logging;
	using Intel.Alrovel.UiControls.Lang;
	using Intel.Alrovel.Utilities;
	using Intel.Alrovel.Utilities.Helper;
	using Intel.Alrovel.Windows.Core.Connection.Ranger;
	using Intel.Alrovel.Windows.Core.Context.Client;
	using Intel.Alrovel.Windows.Core.Context;
	using Intel.Alrovel.Windows.Core.Registry;
	using Intel.Alrovel.Windows.Core.Utils;

	using KeyValuePair = global::Intel.Alrovel.Common.Core.KeyValuePair;

	using Newtonsoft.Json.Linq;

	using Microsoft.Win32;

	public sealed class PairingManager : IPairingManager
	{
		/// <summary>
		/// One-shot poller: started after a token is obtained or while an inactive token waits, and
		/// stopped on every tick, so each start yields one status check.
		/// </summary>
		private readonly DispatcherTimer _authTokenRequestingTimer;
		/// <summary>
		/// Logger taken from the runtime context, kept apart from the injected LogManager; used for
		/// unexpected statuses and passed to the DPAPI helper.
		/// </summary>
		private readonly ILoggingManager _instanceLogManager;

		private IRangerService RangerService { get; }
		private ILoggingManager LogManager { get; }
		/// <summary>
		/// Setting IsEnabled to true starts the poll timer and false stops it, the same as Start
		/// and Stop.
		/// </summary>
		public bool AuthTokenRequestingTimerEnable { set => _authTokenRequestingTimer.IsEnabled = value; }

		public event EventHandler PairingProcessFinished;

		public PairingManager(
			IRangerService rangerService,
			double interval,
			ILoggingManager logManager)
		{
			RangerService = rangerService;
			LogManager = logManager;

			// The interval is in milliseconds, so 5000 gives one check every five seconds while
			// polling is active; Tick is raised on the dispatcher of the thread that creates this
			// object.
			_authTokenRequestingTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(interval) };
			_authTokenRequestingTimer.Tick += AuthTokenRequestingTimerOnTick;

			_instanceLogManager = ClientCoreRuntimeContext.Instance.LogManager;
		}

		private void AuthTokenRequestingTimerOnTick(object sender, EventArgs e)
		{
			// Stopped before the check so a slow request cannot overlap another tick; the status
			// handling decides whether to start it again.
			_authTokenRequestingTimer.Stop();
			CheckAuthorizationTokenStatus();
		}

		public GetAuthorizationTokenResult GetAuthorizationToken(string email)
		{
			try
			{
				byte errorCounter = 0;
				JObject response = null;
				List<KeyValuePair> parameters = new List<KeyValuePair>
				{
					new KeyValuePair("email", email),
					new KeyValuePair("machineName", Environment.MachineName)
				};

				// Up to five attempts: the loop ends at the first non-null response or after the
				// fifth null. Exceptions from the service are not retried and reach the catch
				// below.
				while (errorCounter < 5 && response == null)
				{
					response = RangerService.GetAuthorizationToken(parameters);
					errorCounter++;
				}
				if (response == null)
				{
					return GetAuthorizationTokenResult.InvalidResponse;
				}

				// The code is read as a string and parsed, so a non-numeric code is logged with
				// the whole response and reported as Error.
				if (int.TryParse(response.GetValue("code", StringComparison.OrdinalIgnoreCase).Value<string>(), out int responseCode))
				{
					switch (responseCode)
					{
						case 200:
							// The token is read from data.authorizationToken and stored in the
							// shared connection info before saving, because
							// SaveAuthorizationTokenRegistry reads it back from there.
							ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken =response.GetValue("data", StringComparison.OrdinalIgnoreCase).Value<JObject> ().GetValue("authorizationToken", StringComparison.OrdinalIgnoreCase).Value<string>();
							ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.Email = email;

							SaveAuthorizationTokenRegistry(email);

							// The service carries this token on later status requests, which the
							// timer begins to trigger.
							RangerService.AuthorizationToken = ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken;
							_authTokenRequestingTimer.Start();
							return GetAuthorizationTokenResult.Success;
						case 101:
							return GetAuthorizationTokenResult.TokenNotValid;
						case 2:
							return GetAuthorizationTokenResult.OrgIdNotFound;
						case 1:
							return GetAuthorizationTokenResult.MissingParameter;
						case 100:
							return GetAuthorizationTokenResult.InvalidEmail;
						case 0:
							return GetAuthorizationTokenResult.AuthorizationServiceFailure;
						// Both server codes 1202 and 111 map to the same inactive-organization
						// result.
						case 1202:
						case 111:
							return GetAuthorizationTokenResult.OrgIsInactive;
						default:
							return GetAuthorizationTokenResult.Error;
					}
				}
				else
				{
					LogManager.LogMessage(LogLevel.Warning, GetType().Name, response.ToString());
					return GetAuthorizationTokenResult.Error;
				}
			}
			catch (Exception exception)
			{
				LogManager.LogException("PairingManager", "Error in GetAuthorizationToken", exception);
				return GetAuthorizationTokenResult.Error;
			}

		}

		public ClientPairingTokenStatus CheckAuthorizationTokenStatus()
		{
			byte errorCounter = 0;
			JObject response = null;
			// Stays UnknownResponse for unrecognized statuses, unrecognized codes and non-numeric
			// codes, each of which has already shown an error dialog.
			ClientPairingTokenStatus result = ClientPairingTokenStatus.UnknownResponse;

			while (errorCounter < 5 && response == null)
			{
				response = RangerService.GetAuthorizationTokenStatus();
				errorCounter++;
			}
			if (response == null)
			{
				// After five null responses the user is told to contact IT and the timer is left
				// stopped.
				LauncherRunningContext.Instance.ShowContactIt(StringResources.U4_Error_AnErrorHasOccurred, $"0x00535 - {StringResources.U4_Error_UnableToConnectToServerPleaseContactYourITDepartment}");
				return ClientPairingTokenStatus.NoResponse;
			}
			if (int.TryParse(response.GetValue("code", StringComparison.OrdinalIgnoreCase).Value<string>(), out int responseCode))
			{
				if (responseCode.Equals(200))
				{
					// The status string is compared case-sensitively, so "active" in lowercase
					// falls to the default branch.
					string tokenStatus = response.GetValue("data", StringComparison.OrdinalIgnoreCase).Value<JObject>().GetValue("tokenStatus", StringComparison.OrdinalIgnoreCase).Value<string>();

					switch (tokenStatus)
					{
						case "Active":
							// Only this branch finishes pairing; the event carries null arguments
							// and the timer stays stopped.
							PairingProcessFinished?.Invoke(this, null);
							result = ClientPairingTokenStatus.Active;
							break;
						case "Inactive":
							StartFlowForInactiveTokens();
							result = ClientPairingTokenStatus.Inactive;
							break;
						case "Expired":
							// An expired token sends the user back to the e-mail screen so a new
							// token can be requested.
							LogManager.LogMessage(LogLevel.Warning, GetType().Name, "The token has expired");
							LauncherRunningContext.Instance.LauncherUi.UpdateUi(ClientLauncherUiState.Email);
							result = ClientPairingTokenStatus.Expired;
							break;
						default:
							LauncherRunningContext.Instance.ShowContactIt(StringResources.U4_Error_AnErrorHasOccurred, $"0x00536 - {StringResources.U4_Error_UnableToPairTheDevicePleaseContactYourITDepartment}");
							_instanceLogManager.LogMessage(LogLevel.Warning, GetType().Name, tokenStatus);
							break;
					}
				}
				else
				{
					switch (responseCode)
					{
						// An invalid token, like an expired one, sends the user back to the e-mail
						// screen.
						case 102:
							LogManager.LogMessage(LogLevel.Warning, GetType().Name, "The token is not valid");
							LauncherRunningContext.Instance.LauncherUi.UpdateUi(ClientLauncherUiState.Email);
							result = ClientPairingTokenStatus.Invalid;
							break;
						case 2:
							LauncherRunningContext.Instance.ShowContactIt(StringResources.U4_Error_AnErrorHasOccurred, $"0x00002 - {StringResources.U4_Error_TheOrgIDDoesntExistPleaseContactYourITDepartment}");
							result = ClientPairingTokenStatus.OrgIdNotFound;
							break;
						case 1:
							LogManager.LogMessage(LogLevel.Warning, GetType().Name, "One or more parameters are missing");
							LauncherRunningContext.Instance.ShowContactIt(StringResources.U4_Error_AnErrorHasOccurred, $"0x00001 - {StringResources.U4_Error_UnableToPairTheDevicePleaseContactYourITDepartment}");
							result = ClientPairingTokenStatus.MissingParameter;
							break;
						default:
							LauncherRunningContext.Instance.ShowContactIt(StringResources.U4_Error_AnErrorHasOccurred, $"0x00536 - {StringResources.U4_Error_UnableToPairTheDevicePleaseContactYourITDepartment}");
							var message = response.ToString();
							_instanceLogManager.LogMessage(LogLevel.Warning, GetType().Name, message);
							break;
					}
				}
			}
			else
			{
				var message = response.ToString();
				_instanceLogManager.LogMessage(LogLevel.Warning, GetType().Name, message);
				LauncherRunningContext.Instance.ShowContactIt(StringResources.U4_Error_AnErrorHasOccurred, $"0x00536 - {StringResources.U4_Error_UnableToPairTheDevicePleaseContactYourITDepartment}");
			}
			return result;
		}

		private void StartFlowForInactiveTokens()
		{
			// In e-mail mode a stored e-mail is submitted again behind a loading screen; with an
			// empty e-mail nothing happens and the timer stays stopped.
			if (ClientCoreRuntimeContext.Instance.PairingMode == PairingMode.Email)
			{
				if (!string.IsNullOrEmpty(LauncherRunningContext.Instance.LauncherUi.Email))
				{
					LauncherRunningContext.Instance.LauncherUi.UpdateUi(ClientLauncherUiState.Loading, StringResources.U4_ClientInitialState_Loading);

					LauncherRunningContext.Instance.LauncherUi.SubmitInformation();
				}
			}
			else
			{
				// Other modes resume polling, and the e-mail screen is shown only when
				// GetCurrentUiSettings returns false.
				_authTokenRequestingTimer.Start();

				if (!LauncherRunningContext.Instance.LauncherUi.GetCurrentUiSettings())
				{
					LauncherRunningContext.Instance.LauncherUi.UpdateUi(ClientLauncherUiState.Email);
				}
			}
		}

		/// <summary>
		/// Only stops the timer; the Tick handler stays attached, so a later Start would resume
		/// checks.
		/// </summary>
		public void Dispose()
		{
			_authTokenRequestingTimer?.Stop();
		}

		private void SaveAuthorizationTokenRegistry(string email)
		{
			// The token is encrypted with DPAPI before writing; the key path joins a fixed client
			// path with the organization id, giving each organization its own subkey.
			string encryptedPairingToken = DpapiHelper.Encrypt(ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken, _instanceLogManager);

			RegistryHelper.SaveRegistryStatic($"{"SOFTWARE\\Intel\\Intel Alrovel\\Client"}\\{ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.OrgId}", "PairingToken", encryptedPairingToken, RegistryKeyType.Common, RegistryValueKind.String);

			// An empty or null e-mail is not written, so any value already stored under that key
			// is kept.
			if (!string.IsNullOrEmpty(email))
			{
				RegistryHelper.SaveRegistryStatic($"{"SOFTWARE\\Intel\\Intel Alrovel\\Client"}\\{ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.OrgId}", nameof(IConnectionInfo.Email), email, RegistryKeyType.Common, RegistryValueKind.String);
			}
		}
	}
}
