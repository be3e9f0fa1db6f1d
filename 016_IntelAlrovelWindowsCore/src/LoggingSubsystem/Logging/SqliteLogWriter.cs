/*
 * Converts log entities to LogEntry records and inserts them into SQLite in a single call, marked
 * as not yet uploaded.
 */
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    public class SqliteLogWriter
    {
        private readonly ISqLitePluginForModuleLoggingManager _sqlitePlugin;

        public SqliteLogWriter(ISqLitePluginForModuleLoggingManager sqlitePlugin)
        {
            _sqlitePlugin = sqlitePlugin  ?? throw new ArgumentNullException(nameof(sqlitePlugin));
        }

        public void InsertIntoSqlite(IEnumerable<LogEntryEntity> entities)
        {
            if (entities == null)
            {
                throw new ArgumentNullException(nameof(entities));
            }

            // ToArray runs the projection once, so the Any check and the insert see the same
            // records. FullMessage and Exception stay null.
            var localEnties = entities.Select(e => new LogEntry
            {
                Severity = e.Severity,
                Source = e.Source,
                Message = e.Message,
                Timestamp = e.TimeStamp,
                ModuleId = e.Module
            }).ToArray();

            // Empty input makes no plugin call.
            if (localEnties.Any())
            {
                _sqlitePlugin.InsertInto(localEnties, UploadStatus.NotUploaded);
            }
        }
    }
}
