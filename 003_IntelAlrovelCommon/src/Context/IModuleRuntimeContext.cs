using Intel.Alrovel.Common.Configuration;
using Intel.Alrovel.Common.Kpi;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Telemetry;
using Intel.Alrovel.Common.Ui;

namespace Intel.Alrovel.Common.Context
{
    /// <summary>
    /// Adds the module-facing services on top of the common ones. MinimumAlrovelVersion is the lowest
    /// version the module accepts.
    /// </summary>
    public interface IModuleRuntimeContext: ICommonRuntimeContext
    {
        ILookAndFeelManager LafManager { get; set; }
        IConfigurationManager ConfigurationManager { get; set; }
        IModuleTelemetry TelemetryManager { get; set; }
        IModuleLoggingManager LogManager { get; set; }
        IKpiManager KpiManager { get; set; }
        System.Version MinimumAlrovelVersion { get; set; }
    }
}
