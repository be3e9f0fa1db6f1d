/*
 * Gathers in one object the services a module runs with. The abstract base carries each service as
 * a settable property, plus a settable static Instance. The concrete class hides that Instance
 * with its own lazily built singleton, so the two statics are separate and setting one leaves the
 * other unchanged.
 */
using System;
using Intel.Alrovel.Common.Module.Common;

namespace Intel.Alrovel.Common.Context
{
    [Serializable]
    public abstract class ModuleRuntimeContext : MarshalByRefObjectBase, IModuleRuntimeContext
    {
        /// <summary>
        /// A plain static slot with no creation logic; it stays null until a caller assigns it.
        /// </summary>
        public static ModuleRuntimeContext Instance { get; set; }
        public Configuration.IConfigurationManager ConfigurationManager { get; set; }
        public Command.IMessageSender MessageSender { get; set; }
        public Ui.ILookAndFeelManager LafManager { get; set; }
        public Display.Hub.IHubDisplayManager DisplayManager { get; set; }
        public Logging.IModuleLoggingManager LogManager { get; set; }
        public Telemetry.IModuleTelemetry TelemetryManager { get; set; }
        public Kpi.IKpiManager KpiManager { get; set; }
        public Calendar.ICalendarManager CalendarManager { get; set; }
        public ISessionContext SessionContext { get; set; }
        public Notification.INotificationManager NotificationManager { get; set; }
        public Module.Common.ErrorHandling.ModuleErrorHandlingService ModuleErrorHandling { get; set; }
        public System.Version MinimumAlrovelVersion { get; set; }

        protected ModuleRuntimeContext()
        {
        }
    }

    public class ModulesRuntimeContext : ModuleRuntimeContext
    {
        private static readonly object Sync = new object();

        private static ModulesRuntimeContext _instance;

        public new static ModulesRuntimeContext Instance
        {
            get
            {
                // The lock makes concurrent first reads create only one instance. Later reads
                // still take the lock.
                lock (Sync)
                {
                    if (_instance == null)
                    {
                        _instance = new ModulesRuntimeContext();
                    }
                }
                return _instance;
            }
        }
    }
}
