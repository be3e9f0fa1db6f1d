/*
 * Holds the services and device settings that the Windows core shares, and loads the server
 * configuration from RangerService into typed properties. LoadServerConfiguration fetches the
 * dictionary through GetServerConfiguration. The first fetched dictionary is kept as a baseline,
 * and after that a change is reported only when a key listed in _dynamicProperties differs. On a
 * change the required properties are parsed; any parse failure clears the baseline and rethrows.
 * After a load that does not throw, a timer helper is created once and restarted, and its Elapsed
 * handler calls LoadServerConfiguration again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Intel.Alrovel.Common.Calendar;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Kpi;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Common.Module.Common.ErrorHandling;
using Intel.Alrovel.Utilities.Extension;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.Configuration;
using Intel.Alrovel.Windows.Core.Connection;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Display.Hub;
using Intel.Alrovel.Windows.Core.Display.Hub.Background;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry;
using Intel.Alrovel.Windows.Core.Module.Feature;
using Intel.Alrovel.Windows.Core.Utils;
using Intel.Alrovel.Common.Telemetry;
using Intel.Alrovel.Common.File;
using Intel.Alrovel.Common.Notification;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Windows.Core.Ui;

namespace Intel.Alrovel.Windows.Core.Context
{
    /// <summary>
    /// Singleton like:  CoreRuntimeContext.Instance
    /// </summary>    
    [Serializable]
    public abstract class CoreRuntimeContext : MarshalByRefObjectBase, ICoreRuntimeContext
    {     
        /// <summary>
        /// Passed to TimerHelperFactory.Create as the interval between automatic reloads of the
        /// server configuration.
        /// </summary>
        public const int LoadServerConfigurationInterval = 60000;

	    protected CoreRuntimeContext()
	    {
            // PrivacyBasic stays in effect until a load parses privacyMode from the server
            // configuration.
            PrivacyMode = PrivacyMode.PrivacyBasic;            
	    }

        /// <summary>
        /// Nothing in this class assigns this static slot; HubCoreRuntimeContext declares its own
        /// static Instance, which hides this one.
        /// </summary>
        public static CoreRuntimeContext Instance { get; set; }

        /// <summary>
        /// Gets the dictionary of server Configuration for this device.
        /// </summary>
        public Dictionary<string, string> ServerConfiguration { get; protected set; }

        public bool OtaUpdateEnabled { get; set; }

        public IRangerService RangerService { get; set; }

        public string OrgName { get; set; }

        public PrivacyMode PrivacyMode { get; protected set; }

        public PairingMode PairingMode { get; protected set; }

		public virtual IMessageSender MessageSender { get; set; }

		public IHubCoreDisplayManager DisplayManager { get; set; }

	    public ILoggingManager LogManager { get; set; }

        public IActiveDirectoryHelper ActiveDirectoryHelper { get; set; }

        public ITelemetryManager TelemetryManager { get; set; }

        public ICalendarManager CalendarManager { get; set; }

	    public ISessionContext SessionContext { get; set; }

	    public ICommandManager CommandManager { get; set; }

	    public ModuleErrorHandlingService ModuleErrorHandling { get; set; }

	    public ICoreConfigurationManager ConfigurationManager { get; set; }

		public bool IsShuttingDown { get; set; }

	    public IKpiManager KpiManager { get; set; }

		public ApplicationType ApplicationType { get; set; }

	    /// <summary>
	    /// Raised only through OnServerConfigurationUpdated, which this class never calls, so
	    /// derived classes decide when a load is announced.
	    /// </summary>
	    public event EventHandler ServerConfigurationUpdated;

	    public IDispatcherHelper DispatcherHelper { get; set; }

	    public IDateTimeHelper DateTimeHelper { get; set; }

	    public IThreadHelper ThreadHelper { get; set; }

        public INetwork Network { get; set; }

	    public IRegistryKeyHelper RegistryKeyHelper { get; set; }

	    public IDpapiHelper DpapiHelper { get; set; }

        public IDnsRecordHelper DnsRecordHelper { get; set; }

	    public ITimerHelperFactory TimerHelperFactory { get; set; }

	    public IPathHelper PathHelper { get; set; }

	    public IFileHelper FileHelper { get; set; }

	    public ITaskHelper TaskHelper { get; set; }

	    public IRegexHelper RegexHelper { get; set; }

	    public IUiManager UiManager { get; set; }

	    public IBackgroundManager BackgroundManager { get; set; }

	    public IConnectionManager ConnectionManager { get; set; }

	    public IMessageRouter MessageRouter { get; set; }

	    public IFeatureModuleManager FeatureModuleManager { get; set; }

	    public ICommandSerializer CommandSerializer { get; set; }

	    public INotificationManager NotificationManager { get; set; }

	    public IFileManager FileManager { get; set; }

	    public ICoreLookAndFeelManager LafManager { get; set; }

        protected virtual void OnServerConfigurationUpdated()
        {
            ServerConfigurationUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Created only while null, so the Elapsed handler is subscribed once and the same timer is
        /// reused on every later load.
        /// </summary>
        private ITimerHelper LoadServerConfigurationCheckTimerHelper { get; set; }

        /// <summary>
        /// Baseline that later fetches are compared against; null makes the next fetch count as the
        /// first, so every property is parsed again.
        /// </summary>
        protected Dictionary<string, string> CurrentServerConfiguration { get; set; }

        /// <summary>
        /// Only these keys are compared after the first load; changes to any other key are ignored
        /// until the baseline is cleared.
        /// </summary>
        private List<string> _dynamicProperties = new List<string>
        {
            "maxCapacityAllowed"    //Hub
        };

		/// <summary>
		/// Virtual, so the timer's call from LocalServerConfigurationEvent reaches a derived
		/// override such as the hub's.
		/// </summary>
		public virtual bool LoadServerConfiguration()
		{
			// Runs before the timer code, so an exception from fetching or parsing escapes without
			// creating or restarting the timer.
			var isConfigurationUpdated = LoadConfigurationInternal();

            if (LoadServerConfigurationCheckTimerHelper == null)
            {
                LoadServerConfigurationCheckTimerHelper = TimerHelperFactory.Create(LoadServerConfigurationInterval);
                LoadServerConfigurationCheckTimerHelper.Elapsed += LocalServerConfigurationEvent;
            }

            // Stopping before starting resets the timer on every load, including loads triggered
            // by its own Elapsed event.
            LoadServerConfigurationCheckTimerHelper.Stop();
            LoadServerConfigurationCheckTimerHelper.Start();

            return isConfigurationUpdated;
		}

		private void LocalServerConfigurationEvent(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Exceptions from the reload are not caught here and propagate out of the Elapsed
			// handler.
			LoadServerConfiguration();
		}

		private bool LoadConfigurationInternal()
		{
			var serverConfigurationUpdated = GetServerConfiguration();

			// True on the first load, and afterwards only when a dynamic property's value changed.
			if (serverConfigurationUpdated)
		    {
                //Print out the server configuration    
                PrintServerConfiguration();

                try
                {
                    // The first missing or invalid property throws and the remaining ones are
                    // skipped, while properties parsed before it keep their new values.
                    GetPrivacyModeProperty();

                    GetPairingModeProperty();

                    GetOrgNameProperty();

                    GetOtaUpdatesEnabledProperty();
                }
                catch
                {
                    // Drop the baseline so the next load parses every property again.
                    CurrentServerConfiguration = null;
                    throw;
                }
		    }

			return serverConfigurationUpdated;
		}
        
		private bool GetServerConfiguration()
        {
            var someConfigurationUpdated = false;

			if (RangerService == null)
            {
                throw new NullReferenceException("Unable to LoadServerConfiguration if RangerService is null");
            }

            // Overwritten with the fresh fetch here; on later loads it is replaced by the baseline
            // again before returning.
            ServerConfiguration = RangerService.GetServerConfiguration();

            if (ServerConfiguration == null)
            {
                throw new InvalidOperationException("At LoadServerConfiguration, no configuration received from ranger.");
            }

            if (CurrentServerConfiguration == null)
            {
                //First time
                CurrentServerConfiguration = ServerConfiguration;
                // On the first load the fetched dictionary becomes the baseline and counts as
                // updated, so every property is parsed.
                return true;
            }

            foreach (var dynamicProperty in _dynamicProperties)
            {
                // A dynamic key missing from either the fetch or the baseline is skipped, so a key
                // that first appears after the baseline was set is not picked up.
                if (!ServerConfiguration.ContainsKey(dynamicProperty) || !CurrentServerConfiguration.ContainsKey(dynamicProperty))
                {
                    continue;
                }

                // The comparison ignores case: a baseline of "50" and a fetch of "80" differ, so
                // the baseline takes "80" and the method returns true, while "True" against "true"
                // counts as equal.
                if (string.Compare(ServerConfiguration[dynamicProperty], 
                    CurrentServerConfiguration[dynamicProperty], 
                    StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    CurrentServerConfiguration[dynamicProperty] = ServerConfiguration[dynamicProperty];
                    someConfigurationUpdated = true;
                }
            }

            // Callers see the baseline, so keys other than the dynamic ones keep their first-load
            // values even if the server later changes them.
            ServerConfiguration = CurrentServerConfiguration;

            return someConfigurationUpdated;
        }

        /// <summary>
        /// Print the current server configuration
        /// </summary>
	    protected void PrintServerConfiguration()
	    {
		    // Printing is skipped when no log manager is set.
		    if (LogManager == null)
		    {
			    return;
		    }

		    var stringBuilder = new System.Text.StringBuilder("Server Configuration:");
		    // Each entry becomes one key=value line after the header.
		    foreach (var configurationEntry in ServerConfiguration)
		    {
			    stringBuilder.Append(Environment.NewLine + configurationEntry.Key + "=" + configurationEntry.Value);
		    }
		    LogManager.LogMessage(LogLevel.Information, GetType().Name, stringBuilder.ToString());
	    }

		protected void GetPrivacyModeProperty()
        {
            if (ServerConfiguration.ContainsKey("privacyMode"))
            {
                PrivacyMode parsedValue;
                // A value that TrySecureParse rejects throws instead of keeping the previous mode.
                if (PrivacyMode.TrySecureParse(ServerConfiguration["privacyMode"], true, out parsedValue))
                {
                    PrivacyMode = parsedValue;
                }
                else
                {
                    throw new InvalidOperationException("At LoadServerConfiguration. Invalid value for privacyMode: " + ServerConfiguration["privacyMode"]);
                }
            }
            else
            {
                // privacyMode is required, and its absence fails the whole load.
                throw new InvalidOperationException("At LoadServerConfiguration. Missing: privacyMode");
            }
        }

        protected void GetOrgNameProperty()
        {
            if (ServerConfiguration.ContainsKey("orgName"))
            {
                // Any string is accepted without validation.
                OrgName = ServerConfiguration["orgName"];
            }
            else
            {
                throw new InvalidOperationException("At LoadServerConfiguration. Missing: orgName");
            }
        }

        protected void GetOtaUpdatesEnabledProperty()
        {
            if (ServerConfiguration.ContainsKey("otaUpdatesEnabled"))
            {
                bool parsedValue;
                // bool.TryParse accepts "true" or "false" in any letter case; values such as "1"
                // or "yes" fail and throw below.
                if (bool.TryParse(ServerConfiguration["otaUpdatesEnabled"], out parsedValue))
                {
                    OtaUpdateEnabled = parsedValue;
                }
                else
                {
                    throw new InvalidOperationException("At LoadServerConfiguration. Invalid value for otaUpdatesEnabled: " + ServerConfiguration["otaUpdatesEnabled"]);
                }
            }
            else
            {
                throw new InvalidOperationException("At LoadServerConfiguration. Missing: otaUpdatesEnabled");
            }
        }

        /// <summary>
        /// Called between the privacyMode and orgName parsers, so an exception thrown here also
        /// clears the baseline.
        /// </summary>
        protected abstract void GetPairingModeProperty();        
    }
}
