/*
 * SQLite operations for one logging consumer: building a command from text and name-value
 * parameters, reading stored log entries, inserting entries with an upload status, marking rows as
 * uploaded by id in a given table, and clearing the logging table.
 */
using System.Collections.Generic;
using Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging;
using Intel.Alrovel.Utilities.Wrappers;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry
{
    public interface ISqLitePluginForLoggingRangerPlugin
    {
        ISqliteCommandWrapper CreateSqlCommandWrapper(string baseString,
            List<KeyValuePair<string, object>> parameters);

        void UpdateRegistriesToUploaded(Telemetry.SqLiteTables table, List<int> ids);

        List<LogEntryEntity> GetLogEntryEntities();

        bool InsertInto(IEnumerable<LogEntry> entries, UploadStatus status);

        void ClearLoggingTable();
    }
}
