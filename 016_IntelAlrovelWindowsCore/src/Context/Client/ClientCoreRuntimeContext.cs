/*
 * Holds the client process's shared runtime state. It is a lazily created singleton that exposes
 * the client's managers and services as settable properties, along with values taken from the
 * server configuration. Server configuration arrives in one of two ways. After the base-class load
 * succeeds, the support link and the auto-generate-email flag are parsed from the
 * ServerConfiguration dictionary. Alternatively, the fields of a ServerInfo object are copied both
 * into that dictionary and straight into the properties. Guest mode skips both paths, and
 * ShutdownApp marks the context as shutting down before notifying Shutdown subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.HotKeys.Client;
using Intel.Alrovel.Common.Kpi;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Notification;
using Intel.Alrovel.Utilities.Extension;
using Intel.Alrovel.Windows.Core.Command.Client;
using Intel.Alrovel.Windows.Core.Connection;
using Intel.Alrovel.Windows.Core.Connection.Client;
using Intel.Alrovel.Windows.Core.Display.Client;
using Intel.Alrovel.Windows.Core.Module.Feature.Client;
using Intel.Alrovel.Windows.Core.Moderation.Client;
using Intel.Alrovel.Windows.Core.PeerToPeer;
using Intel.Alrovel.Windows.Core.Preview.Client;
using Intel.Alrovel.Windows.Core.Ui.Client;
using Intel.Alrovel.Windows.Core.Uri;

namespace Intel.Alrovel.Windows.Core.Context.Client
{
	/// <summary>
	/// For use in client
	/// </summary>
	public class ClientCoreRuntimeContext : CoreRuntimeContext, IClientCoreRuntimeContext
    {
		private readonly static object Sync = new object();
		private static ClientCoreRuntimeContext _instance;

		public ClientCoreRuntimeContext()
		{
		}

		public static ClientCoreRuntimeContext Instance
		{
			get
			{
				// The lock covers both the null check and the creation, so threads racing on first
				// use all receive the same object; the lock is taken on every read, not just the
				// first.
				lock (Sync)
				{
					if (_instance == null)
					{
						_instance = new ClientCoreRuntimeContext();
					}
				}

				return _instance;
			}
		}

        public bool AutoGenerateEmailAddress { get; set; }
        public string SupportLink { get; set; }
		public IClientCoreDisplayManager DisplayManager { get; set; }
		public IClientConnectionManager ConnectionManager { get; set; }
		public IClientCoreSessionContext SessionContext { get; set; }
		public IClientCommandManager CommandManager { get; set; }
		public IClientUiManager UiManager { get; set; }
		public IClientFeatureModuleManager FeatureModuleManager { get; set; }
		public override Common.Command.IMessageSender MessageSender { get; set; }
		public IAlrovelUriHandlerApp AlrovelUriHandlerApp { get; set; }
		public IClientModerationManager ModerationManager { get; set; }
		public IClientMeetingManager MeetingManager { get; set; }
		public IClientDeviceInfo DeviceInfo { get; set; }
		public INotificationManager NotificationManager { get; set; }
		public IClientMessageRouter MessageRouter { get; set; }
		public IClientHotKeysManager ClientHotKeysManager { get; set; }
		public IPeerToPeerManager PeerToPeerManager { get; set; }
		/// <summary>
		/// ApplicationType is fixed to Client and has no setter.
		/// </summary>
		public LoggingAndTelemetry.ApplicationType ApplicationType => LoggingAndTelemetry.ApplicationType.Client;
		public IKpiManager KpiManager { get; set; }

		public event EventHandler<bool> Shutdown;
	    public GuestAccessModel GuestAccessModel { get; set; }

	    public ClientAlrovelMode ClientAlrovelMode { get; set; }

	    public TaskManager TaskManager { get; set; }

	    public IClientCorePreviewRequester ClientCorePreviewRequester { get; set; }
	    public IClientCorePreviewTargetClient ClientCorePreviewTargetClient { get; set; }

		/// <summary>
		/// IsShuttingDown is set before the event fires, so handlers already see it as true; the
		/// event is raised with a null sender and errorTriggered as its argument.
		/// </summary>
		public void ShutdownApp(bool errorTriggered = false)
		{
			IsShuttingDown = true;
			Shutdown?.Invoke(null, errorTriggered);
		}

        /// <summary>
        /// Loads server configuration.
        /// </summary>
        public override bool LoadServerConfiguration()
        {
	        // In guest mode nothing is loaded and true is reported, so the caller carries on as it
	        // would after a successful load.
	        if (ClientAlrovelMode == ClientAlrovelMode.Guest)
		        return true;

	        var result = base.LoadServerConfiguration();

	        // The client-only properties are parsed only when the base load succeeded; a false
	        // result returns without raising the update notification.
	        if (result)
	        {
		        try
		        {
			        GetSupportLinkProperty();
			        GetAutoGenerateEmailAddressProperty();
		        }
		        catch
		        {
			        // Drop the baseline so the next load parses every property again.
			        CurrentServerConfiguration = null;
			        throw;
		        }
				// This is reached only when both parsers finished without throwing, so subscribers
				// never see a half-applied configuration from this path.
				OnServerConfigurationUpdated();
	        }
	        
	        return result;
        }

        public void LoadServerConfiguration(Connection.Ranger.ServerInfo serverInfo)
        {
	        // Guest mode and a null serverInfo both return silently, leaving the current
	        // configuration untouched.
	        if (ClientAlrovelMode == ClientAlrovelMode.Guest)
		        return;
			if (serverInfo == null)
				return;

			try
			{
				// A blank support link is replaced in the caller's serverInfo object itself, so
				// the default ends up in both the dictionary and SupportLink.
				if (string.IsNullOrWhiteSpace(serverInfo.SupportLink))
					serverInfo.SupportLink = "https://support.example/app-support";

				// Builds a fresh dictionary that replaces any earlier one; enum and boolean values
				// are stored as their ToString text.
				ServerConfiguration = new Dictionary<string, string>
				{
					{ "orgName", serverInfo.OrgName },
					{ "privacyMode", serverInfo.PrivacyStatementMode.ToString() },
					{ "pairingMode", serverInfo.PairingMode.ToString() },
					{ "otaUpdatesEnabled", serverInfo.OtaUpdatesEnabled.ToString() },
					{ "verifyPluginsBeforeLoading", serverInfo.VerifyPluginsBeforeLoading.ToString() },
					{ "supportLink" , serverInfo.SupportLink },
					{ "autoGenerateEmailAddress" , serverInfo.AutoGenerateEmailAddress.ToString() },
				};

				// The properties are set directly from serverInfo here rather than parsed back out
				// of the dictionary.
				SupportLink = serverInfo.SupportLink;
				PrivacyMode = serverInfo.PrivacyStatementMode;
				PairingMode = serverInfo.PairingMode;
				OrgName = serverInfo.OrgName;
				OtaUpdateEnabled = serverInfo.OtaUpdatesEnabled;
				AutoGenerateEmailAddress = serverInfo.AutoGenerateEmailAddress;
			}
			catch (Exception exception)
			{
				// The exception is logged and rethrown, so PrintServerConfiguration is skipped,
				// and any properties assigned before the failure keep their new values.
				LogManager?.LogException(GetType().Name, $"At {nameof(LoadServerConfiguration)} from serverInfo.", exception);
				throw;
			}

			PrintServerConfiguration();
		}

        protected override void GetPairingModeProperty()
        {
	       // clientPairingMode takes precedence, and pairingMode is read only when
	       // clientPairingMode is absent. A present key with an unparsable value throws rather
	       // than falling back to the other key, and having neither key throws as well.
	       if( ServerConfiguration.ContainsKey("clientPairingMode"))
	        {
		        var orgClientPairingAllowed = ServerConfiguration["clientPairingMode"];

		        if (PairingMode.TrySecureParse(orgClientPairingAllowed, true, out PairingMode result))
		        {
			        PairingMode = result;
		        }
		        else
		        {
			        throw new InvalidOperationException($"At LoadServerConfiguration. Invalid value for clientPairingMode: {orgClientPairingAllowed}");
                }
	        }
			else if (ServerConfiguration.ContainsKey("pairingMode"))
			{
				var orgClientPairingAllowed = ServerConfiguration["pairingMode"];

				if (PairingMode.TrySecureParse(orgClientPairingAllowed, true, out PairingMode result))
				{
					PairingMode = result;
				}
				else
				{
					throw new InvalidOperationException($"At LoadServerConfiguration. Missing: pairingMode and Invalid value for pairingMode: {ServerConfiguration["pairingMode"]}");
				}
			}
			else
			{
				throw new InvalidOperationException("At LoadServerConfiguration. Missing: clientPairingMode and pairingMode" );
			}
		}

		private void GetSupportLinkProperty()
		{
			if (ServerConfiguration.ContainsKey("supportLink"))
	        {
				// An empty value is skipped, leaving SupportLink as it was.
				if (!string.IsNullOrEmpty(ServerConfiguration["supportLink"]))
				{
					var supportLink = ServerConfiguration["supportLink"];
					try
					{
						// WebUtility.UrlDecode turns percent escapes and '+' back into characters,
						// so "a%20b+c" becomes "a b c"; a decoding failure is only logged, and the
						// previous value is kept.
						SupportLink = WebUtility.UrlDecode(supportLink);
					}
					catch (Exception e)
					{
						LogManager?.LogException(GetType().Name, $"At {nameof(LoadServerConfiguration)}. Unable to decode {nameof(SupportLink)}Property: {supportLink}.", e);
					}
				}
			}

			// Whichever path led here, a null or blank SupportLink is replaced by the built-in
			// default, so a successful load never leaves it empty.
			if (string.IsNullOrWhiteSpace(SupportLink))
			{
				SupportLink = "https://support.example/app-support";
			}
		}

		private void GetAutoGenerateEmailAddressProperty()
		{
			// An absent key means false. A present key must pass bool.TryParse, which accepts
			// "true" or "false" in any letter case with surrounding whitespace, so a value such as
			// "yes" or "1" throws and fails the whole load.
			if (ServerConfiguration.ContainsKey("autoGenerateEmailAddress"))
			{
				if (bool.TryParse(ServerConfiguration["autoGenerateEmailAddress"], out bool result))
				{
					AutoGenerateEmailAddress = result;
				}
				else
				{
					throw new InvalidOperationException($"At LoadServerConfiguration. Invalid value for autoGenerateEmailAddress: {ServerConfiguration["autoGenerateEmailAddress"]}");
				}
			}
			else
			{
				AutoGenerateEmailAddress = false;
			}
		}
	}
}
