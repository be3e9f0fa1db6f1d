/*
 * Exposes the hub runtime singleton through an instance object that implements the hub context
 * interface, reading every member from HubCoreRuntimeContext.Instance each time it is accessed, so
 * nothing is cached here. Setters that exist all throw AccessViolationException, so this object
 * can only read state. The base-interface ConnectionManager and FeatureModuleManager getters also
 * throw and point callers to the hub-typed members. The constructor relays the singleton's
 * ServerConfigurationUpdated event through this object's own event.
 */
using System;
using System.Collections.Generic;
using Intel.Alrovel.Common.Calendar;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Kpi;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Common.ErrorHandling;
using Intel.Alrovel.Common.Notification;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Sensor;
using Intel.Alrovel.Common.Telemetry;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.Connection;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Configuration;
using Intel.Alrovel.Windows.Core.Configuration.Hub;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Connection.Hub;
using Intel.Alrovel.Windows.Core.Utils;
using Intel.Alrovel.Windows.Core.Display.Hub;
using Intel.Alrovel.Windows.Core.Display.Hub.Background;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry;
using Intel.Alrovel.Windows.Core.Module.Background;
using Intel.Alrovel.Windows.Core.Module.Feature;
using Intel.Alrovel.Windows.Core.Module.Feature.Hub;
using Intel.Alrovel.Windows.Core.Preview.Hub;
using Intel.Alrovel.Windows.Core.Ui;

namespace Intel.Alrovel.Windows.Core.SingletonHider
{
    /// <summary>
    /// Any number of instances can exist; all of them read the same singleton, so they always agree
    /// with one another.
    /// </summary>
    public class HubCoreRuntimeContextSingletonHider : IHubCoreRuntimeContextSingletonHider
    {
        #region SuperInterface Properties

        /// <summary>
        /// Subscribers here are notified by the relay set up in the constructor, not by anything
        /// this class detects itself.
        /// </summary>
        public event EventHandler ServerConfigurationUpdated;

        #endregion

        /// <summary>
        /// Touching Instance here means the singleton must be reachable when this object is
        /// created.
        /// </summary>
        public HubCoreRuntimeContextSingletonHider()
        {
            HubCoreRuntimeContext.Instance.ServerConfigurationUpdated += (sender, args) =>
            {
                // Passes on the original sender and args unchanged, so handlers see the singleton
                // as sender, not this wrapper.
                ServerConfigurationUpdated?.Invoke(sender, args);
            };
        }

        #region IHubCoreRuntimeContextSingletonHider

        /// <summary>
        /// Hub-typed route to the feature module manager; the base-typed FeatureModuleManager
        /// member throws instead.
        /// </summary>
        public IHubFeatureModuleManager HubFeatureModuleManager
        {
            get => HubCoreRuntimeContext.Instance.FeatureModuleManager;
        }

        /// <summary>
        /// The hub-typed connection manager is reached only through this member, because
        /// ConnectionManager throws on get.
        /// </summary>
        public IHubConnectionManager HubConnectionManager
        {
            get => HubCoreRuntimeContext.Instance.ConnectionManager;
        }
        #endregion

        #region ICoreRuntimeContextSingletonHider

        #region Simplest referrals
        public IMessageSender MessageSender
        {
            get => HubCoreRuntimeContext.Instance.MessageSender;
            // Throwing on set keeps the interface's setter while making this object read-only;
            // assignments must go to the singleton directly.
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public ICalendarManager CalendarManager
        {
            get => HubCoreRuntimeContext.Instance.CalendarManager;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public INotificationManager NotificationManager
        {
            get => HubCoreRuntimeContext.Instance.NotificationManager;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public ModuleErrorHandlingService ModuleErrorHandling
        {
            get => HubCoreRuntimeContext.Instance.ModuleErrorHandling;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public IRangerService RangerService
        {
            get => HubCoreRuntimeContext.Instance.RangerService;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        /// <summary>
        /// Returns the singleton's current value on every read, so a changed percentage shows up
        /// with no event from this class.
        /// </summary>
        public int RoomCapacityAllowedPercentage
        {
            get => HubCoreRuntimeContext.Instance.RoomCapacityAllowedPercentage;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        /// <summary>
        /// Has no setter at all, so assigning it fails at compile time rather than at run time.
        /// </summary>
        public string OrgName
        {
            get => HubCoreRuntimeContext.Instance.OrgName; 
        }

        public Dictionary<string, string> ServerConfiguration
        {
            // Returns whatever dictionary the singleton holds; ServerConfigurationUpdated is the
            // signal that it may have changed.
            get => HubCoreRuntimeContext.Instance.ServerConfiguration; 
        }

        public PrivacyMode PrivacyMode
        {
            get => HubCoreRuntimeContext.Instance.PrivacyMode; 
        }

        /// <summary>
        /// Separate from ClientPairingMode below; both have the same type but read different
        /// members of the singleton.
        /// </summary>
        public PairingMode PairingMode
        {
            get => HubCoreRuntimeContext.Instance.PairingMode; 
        }

        public bool OtaUpdateEnabled
        {
            get => HubCoreRuntimeContext.Instance.OtaUpdateEnabled; 
        }

        public IUiManager UiManager
        {
            get => HubCoreRuntimeContext.Instance.UiManager;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }
        public IBackgroundManager BackgroundManager
        {
            get => HubCoreRuntimeContext.Instance.BackgroundManager;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        #endregion

        #region Changed referrals

        // BaseInterface
        public IConnectionManager ConnectionManager
        {
            // Throws even on read, so code written against the base interface fails at run time
            // here; HubConnectionManager is the replacement.
            get => throw new System.AccessViolationException("Use HubConnectionManager property instead.");
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public IMessageRouter MessageRouter
        {
            get => HubCoreRuntimeContext.Instance.MessageRouter;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        // BaseInterface
        IHubFeatureModuleManager IHubCoreRuntimeContext.FeatureModuleManager
        {
            // Explicit implementation: callers that hold this object as IHubCoreRuntimeContext
            // reach a working manager, while the public base-typed member of the same name throws.
            get => HubCoreRuntimeContext.Instance.FeatureModuleManager;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }
        public IHubDeviceInfo DeviceInfo
        {
            // Typed as the hub device info interface, not a base type.
            get => HubCoreRuntimeContext.Instance.DeviceInfo;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        // BaseInterface
        public IFeatureModuleManager FeatureModuleManager
        {
            // Public base-typed member that always throws on read; use HubFeatureModuleManager or
            // the explicit hub interface member.
            get => throw new System.AccessViolationException("Use HubFeatureModuleManager property instead.");
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public ICommandSerializer CommandSerializer
        {
            get => HubCoreRuntimeContext.Instance.CommandSerializer;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }
        public IHubCoreConfigurationManager ConfigurationManager
        {
            // Public member typed as the hub configuration manager; the explicit
            // ICoreRuntimeContext member below returns the same object under the base type.
            get => HubCoreRuntimeContext.Instance.ConfigurationManager;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public ISensorManager SensorManager
        {
            // Hands out the singleton's sensor manager itself, not a copy, so calls through it
            // change shared state.
            get => HubCoreRuntimeContext.Instance.SensorManager;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public IHubCorePreviewManager HubCorePreviewManager
        {
            get => HubCoreRuntimeContext.Instance.HubCorePreviewManager;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public PairingMode ClientPairingMode
        {
            // Read from a different singleton member than PairingMode, even though both return a
            // PairingMode.
            get => HubCoreRuntimeContext.Instance.ClientPairingMode;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public IHubCoreDisplayManager DisplayManager
        {
            get => HubCoreRuntimeContext.Instance.DisplayManager;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public IHubCoreSessionContext SessionContext
        {
            // Returned fresh from the singleton on each read, so callers must not keep a reference
            // if the session can change.
            get => HubCoreRuntimeContext.Instance.SessionContext; 
            set => throw new System.AccessViolationException("This is not allowed to be set through this path"); 
        }

        public BackgroundModuleManager BackgroundModuleManager
        {
            // Exposes the concrete background module manager type rather than an interface.
            get => HubCoreRuntimeContext.Instance.BackgroundModuleManager; 
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        ICoreConfigurationManager ICoreRuntimeContext.ConfigurationManager
        {
            // Explicit implementation lets callers using ICoreRuntimeContext get the same
            // configuration manager as the hub-typed property.
            get => HubCoreRuntimeContext.Instance.ConfigurationManager;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }
        #endregion

        #region General referrals

        public ITelemetryManager TelemetryManager
        {
            get => HubCoreRuntimeContext.Instance.TelemetryManager;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public ILoggingManager LogManager
        {
            // The same manager HubCoreSensorManager reads, so both log through one place.
            get => HubCoreRuntimeContext.Instance.LogManager;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public IActiveDirectoryHelper ActiveDirectoryHelper
        {
            get => HubCoreRuntimeContext.Instance.ActiveDirectoryHelper;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public bool IsShuttingDown
        {
            // Read live on each access, so loops that poll this see shutdown as soon as the
            // singleton sets it.
            get => HubCoreRuntimeContext.Instance.IsShuttingDown;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public IKpiManager KpiManager
        {
            get => HubCoreRuntimeContext.Instance.KpiManager;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public ApplicationType ApplicationType
        {
            // Like OrgName, this has no setter, so assigning it is a compile-time error.
            get => HubCoreRuntimeContext.Instance.ApplicationType;
        }

        public IDispatcherHelper DispatcherHelper
        {
            get => HubCoreRuntimeContext.Instance.DispatcherHelper;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public IDateTimeHelper DateTimeHelper
        {
            get => HubCoreRuntimeContext.Instance.DateTimeHelper;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public IThreadHelper ThreadHelper
        {
            get => HubCoreRuntimeContext.Instance.ThreadHelper;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public INetwork Network
        {
            get => HubCoreRuntimeContext.Instance.Network;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public IRegistryKeyHelper RegistryKeyHelper
        {
            get => HubCoreRuntimeContext.Instance.RegistryKeyHelper;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public IDpapiHelper DpapiHelper
        {
            // Plain pass-through like the other helpers: read from the singleton on every call,
            // with a setter that always throws.
            get => HubCoreRuntimeContext.Instance.DpapiHelper;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public IDnsRecordHelper DnsRecordHelper
        {
            get => HubCoreRuntimeContext.Instance.DnsRecordHelper;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public ITimerHelperFactory TimerHelperFactory
        {
            get => HubCoreRuntimeContext.Instance.TimerHelperFactory;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public ICoreLookAndFeelManager LafManager
        {
            get => HubCoreRuntimeContext.Instance.LafManager;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public ICommandManager CommandManager
        {
            get => HubCoreRuntimeContext.Instance.CommandManager;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public IPathHelper PathHelper
        {
            get => HubCoreRuntimeContext.Instance.PathHelper;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public IFileHelper FileHelper
        {
            get => HubCoreRuntimeContext.Instance.FileHelper;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public ITaskHelper TaskHelper
        {
            get => HubCoreRuntimeContext.Instance.TaskHelper;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }

        public IRegexHelper RegexHelper
        {
            // Last of the pass-through helpers; it follows the same read-from-singleton and
            // throwing-setter pattern as the rest of this region.
            get => HubCoreRuntimeContext.Instance.RegexHelper;
            set => throw new System.AccessViolationException("This is not allowed to be set through this path");
        }
        #endregion
        #endregion
    }
}
