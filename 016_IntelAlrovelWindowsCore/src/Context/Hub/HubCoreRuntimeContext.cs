/*
 * Adds hub-specific pieces to the runtime context: a lazily created shared instance, hub services,
 * and extra settings parsed from the server configuration. Its LoadServerConfiguration override
 * lets the base class fetch and parse the common properties first. It then parses the client
 * pairing mode, the plugin verification flag and the room capacity. ServerConfigurationUpdated is
 * raised only after all of them succeed. A parse failure clears the base class's baseline and
 * rethrows, so the next load reparses everything.
 */
using Intel.Alrovel.Windows.Core.Configuration.Hub;
using Intel.Alrovel.Windows.Core.Moderation.Hub;
using Intel.Alrovel.Windows.Core.Preview.Hub;
using Intel.Alrovel.Windows.Core.Uri;
using System;
using System.Diagnostics.CodeAnalysis;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Utilities.Extension;
using Intel.Alrovel.Windows.Core.Connection.Hub;
using Intel.Alrovel.Windows.Core.Credentials;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry;
using Intel.Alrovel.Windows.Core.Module.Background;
using Intel.Alrovel.Windows.Core.Module.Credentials;
using Intel.Alrovel.Windows.Core.Module.Feature.Hub;
using Intel.Alrovel.Windows.Core.Ui.Hub;
using Intel.Alrovel.Common.Notification;
using Intel.Alrovel.Common.Sensor;

namespace Intel.Alrovel.Windows.Core.Context.Hub
{
	/// <summary>
	/// Singleton like:  HubCoreRuntimeContext.Instance
	/// </summary>
	[Serializable]
	public class HubCoreRuntimeContext : CoreRuntimeContext, IHubCoreRuntimeContext
    {
        /// <summary>
        /// Capacity values that are missing, unparseable or outside 10..100 fall back to this
        /// default.
        /// </summary>
        private const int DefaultMaxCapacityAllowed = 100;

        private const int MinimumMaxCapacityAllowed = 10;

        private const int MaximumMaxCapacityAllowed = 100;

        /// <summary>
        /// Guards lazy creation in Instance so that concurrent first calls create only one object.
        /// </summary>
        private static readonly object Sync = new object();

        private static HubCoreRuntimeContext _instance;

	    /// <summary>
	    /// Returns a new context or the instance of HubCoreRuntimeContext.
	    /// </summary>
	    public static HubCoreRuntimeContext Instance
	    {
		    get
		    {
                // This property never assigns CoreRuntimeContext.Instance, so the base class's
                // static slot stays separate from this object.
                lock (Sync)
                {
                    if (_instance == null)
                    {
                        _instance = new HubCoreRuntimeContext();
                    }
                }

                // Read outside the lock; once set, _instance is never replaced.
                return _instance;
            }
        }

	    /// <summary>
	    /// Gets the value defined by Conference room administrator
	    /// </summary>
	    public int RoomCapacityAllowedPercentage { get; set; }

	    /// <summary>
	    /// Determines whether the HUB should verify the plugins signature before loading then
	    /// </summary>
	    public bool VerifyPluginsBeforeLoading { get; private set; }

        /// <summary>
        /// UiManager, SessionContext, NotificationManager, ConnectionManager, ConfigurationManager
        /// and FeatureModuleManager here hide the base properties of the same names: they have
        /// separate storage, so a value set through a CoreRuntimeContext reference is not seen
        /// through this type, and the reverse also holds.
        /// </summary>
        public IHubUiManager UiManager { get; set; }

        public IAlrovelUriHandlerApp AlrovelUriHandlerApp { get; set; }

        public IHubModerationManager ModerationManager { get; set; }

        public IHubMeetingManager MeetingManager { get; set; }

        public IHubCoreSessionContext SessionContext { get; set; }

        public IHubDeviceInfo DeviceInfo { get; set; }

        public INotificationManager NotificationManager { get; set; }

        public IHubConnectionManager ConnectionManager { get; set; }

	    public ICredentialsManager CredentialsManager { get; set; }

		/// <summary>
		/// Always Hub here; the base ApplicationType setter still exists, and its value is seen
		/// only through a base-typed reference.
		/// </summary>
		public new ApplicationType ApplicationType => ApplicationType.Hub;

		public BackgroundModuleManager BackgroundModuleManager { get; set; }

		public CredentialsModuleManager CredentialModuleManager { get; set; }

		public IHubCoreConfigurationManager ConfigurationManager { get; set; }

		public IHubFeatureModuleManager FeatureModuleManager { get; set; }

        public ISensorManager SensorManager { get; set; }

        /// <summary>
        /// Raised by ShutdownApp with a null sender and the errorTriggered flag as the argument.
        /// </summary>
        public event EventHandler<bool> Shutdown;

        public IHubCorePreviewManager HubCorePreviewManager { get; set; }

        public PairingMode ClientPairingMode { get; set; }

	    public override bool LoadServerConfiguration()
	    {
	        // The base class fetches, parses the common properties and restarts the timer; it
	        // returns true on the first load or when a dynamic property changed.
	        var isConfigurationUpdated = base.LoadServerConfiguration();

	        if (isConfigurationUpdated)
	        {
	            try
	            {
	                // Hub properties are parsed only when the base class reports an update,
	                // following the same rule.
	                GetClientPairingModeProperty();

	                GetVerifyPluginsBeforeLoadingProperty();

                    GetMaxCapacityAllowed();
                }
                catch
                {
                    // Drop the baseline so the next load parses every property again.
                    CurrentServerConfiguration = null;
                    throw;
                }

                // Raised only after every property, both base and hub, parsed without error.
                OnServerConfigurationUpdated();
            }

	        return isConfigurationUpdated;
	    }

        /// <summary>
        /// Shutdowns the application
        /// </summary>
        /// <param name="errorTriggered"> Indicates if the shutdown is caused by a error </param>
        public void ShutdownApp(bool errorTriggered = false)
        {
            // Set before Shutdown is raised, so handlers already see IsShuttingDown as true.
            IsShuttingDown = true;

            Shutdown?.Invoke(null, errorTriggered);
        }

        [SuppressMessage("ReSharper", "ConvertIfStatementToConditionalTernaryExpression")]
        private void GetMaxCapacityAllowed()
        {
            // This method never throws: "50" sets 50, "5" or "150" falls outside 10..100 and sets
            // 100, and "abc" or a missing key also sets 100.
            if (ServerConfiguration.ContainsKey("maxCapacityAllowed"))
            {
                // maxCapacityAllowed is the one dynamic key, so this is the only hub setting that
                // later reloads can change.
                var value = ServerConfiguration["maxCapacityAllowed"];

                if (int.TryParse(value, out var maxCapacity))
                {
                    if (maxCapacity >= MinimumMaxCapacityAllowed && maxCapacity <= MaximumMaxCapacityAllowed)
                    {
                        RoomCapacityAllowedPercentage = maxCapacity;
                    }
                    else
                    {
                        RoomCapacityAllowedPercentage = DefaultMaxCapacityAllowed;
                    }
                }
                else
                {
                    RoomCapacityAllowedPercentage = DefaultMaxCapacityAllowed;
                }
            }
            else
            {
                RoomCapacityAllowedPercentage = DefaultMaxCapacityAllowed;
            }
        }

        /// <summary>
        /// Gets the client Pairing mode from ServerConfiguration (ClientPairingMode or PairingMode property)
        /// </summary>
        private void GetClientPairingModeProperty()
	    {
	        // clientPairingMode takes precedence, and pairingMode is read only when
	        // clientPairingMode is absent; an invalid clientPairingMode throws without trying
	        // pairingMode.
	        if (ServerConfiguration.ContainsKey("clientPairingMode"))
	        {
	            var serverValue = ServerConfiguration["clientPairingMode"];

	            if (PairingMode.TrySecureParse(serverValue, true, out PairingMode parsedValue))
	            {
	                ClientPairingMode = parsedValue;
	            }
	            else
	            {
	                throw new InvalidOperationException("At LoadServerConfiguration. Invalid value for clientPairingMode: " + serverValue);
	            }
	        }
	        else if (ServerConfiguration.ContainsKey("pairingMode"))
	        {
	            var serverValue = ServerConfiguration["pairingMode"];

	            if (PairingMode.TrySecureParse(serverValue, true, out PairingMode parsedValue))
	            {
	                ClientPairingMode = parsedValue;
	            }
	            else
	            {
	                throw new InvalidOperationException(
	                    "At LoadServerConfiguration. Missing: pairingMode and Invalid value for pairingMode: " +
	                    ServerConfiguration["pairingMode"]);
	            }
            }
	        else
	        {
	            // A load with neither key present fails.
	            throw new InvalidOperationException("At LoadServerConfiguration. Missing: clientPairingMode and pairingMode");
	        }
	    }

	    /// <summary>
	    /// Runs inside the base parse, before the hub properties, and sets PairingMode;
	    /// ClientPairingMode is set separately and may read the same pairingMode key.
	    /// </summary>
	    protected override void GetPairingModeProperty()
	    {
            if (ServerConfiguration.ContainsKey("pairingMode"))
            {
                var serverValue = ServerConfiguration["pairingMode"];

                if (PairingMode.TrySecureParse(serverValue, true, out PairingMode parsedValue))
                {
                    PairingMode = parsedValue;
                }
                else
                {
                    throw new InvalidOperationException("At LoadServerConfiguration. Invalid value for pairingMode: " + serverValue);
                }
            }
            else
            {
                throw new InvalidOperationException("At LoadServerConfiguration. Missing: pairingMode");
            }
        }

        private void GetVerifyPluginsBeforeLoadingProperty()
	    {
	        // verifyPluginsBeforeLoading is required and must parse as a bool; otherwise the load
	        // fails and the baseline is cleared.
	        if (ServerConfiguration.ContainsKey("verifyPluginsBeforeLoading"))
	        {
	            if (bool.TryParse(ServerConfiguration["verifyPluginsBeforeLoading"], out bool parsedValue))
	            {
	                VerifyPluginsBeforeLoading = parsedValue;
	            }
	            else
	            {
	                throw new InvalidOperationException("At LoadServerConfiguration. Invalid value for verifyPluginsBeforeLoading: " + ServerConfiguration["verifyPluginsBeforeLoading"]);
	            }
	        }
	        else
	        {
	            throw new InvalidOperationException("At LoadServerConfiguration. Missing: verifyPluginsBeforeLoading");
	        }
	    }
    }
}
