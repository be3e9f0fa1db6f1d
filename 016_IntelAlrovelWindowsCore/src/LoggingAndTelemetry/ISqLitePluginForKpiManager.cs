/*
 * Stores KPI events with their type, timestamp, device id, Guid and optional data, and reads the
 * latest app-launch Guid.
 */
using System;
using Intel.Alrovel.Common.Kpi;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry
{
    public interface ISqLitePluginForKpiManager
    {
        bool InsertInto(KpiEvent eventToSave, KpiType eventType, DateTime timestamp, string deviceId, Guid guid, string data = "");
        Guid GetLatestAppLaunchStart();
    }
}
