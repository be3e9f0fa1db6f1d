/*
 * SQLite operations for module logging. InsertInto overloads store single log lines, log entry
 * batches, telemetry events with metadata, and KPI events. Other members add a module-tagged log
 * insert, a metric update keyed by session, timestamp and user, an identifiers update and database
 * cleanup. Several insert signatures match those in the narrower SqLite plugin interfaces, so one
 * implementing method can satisfy more than one interface.
 */
using System;
using System.Collections.Generic;
using Intel.Alrovel.Common.Kpi;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Telemetry;
using Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry
{
    public interface ISqLitePluginForModuleLoggingManager
    {
        bool InsertInto(LogLevel severity, string source, string message, DateTime timestamp, UploadStatus status);

        bool InsertInto(IEnumerable<LogEntry> entries, UploadStatus status);

        bool InsertInto(Guid sessionId, TelemetryEvent eventToSave, Guid source,
            DateTime timestamp, List<Metadata> metadata, UploadStatus status, Guid userId, string organizationId);

        bool InsertInto(KpiEvent eventToSave, KpiType eventType, DateTime timestamp, string deviceId, Guid guid, string data = "");

        bool InsertIntoModule(LogLevel severity, string source, string message, DateTime timestamp,
            UploadStatus status, Guid module);

        bool UpdateMetric(Guid sessionId, DateTime timestamp, Guid userId, TelemetryEvent telemetryEvent);

        void UpdateRegistries(Telemetry.Identifiers ids);

        void CleanDatabase();
    }
}
