/*
 * Appends log output to a file, either as one line with a level or as a batch of entries, each
 * call naming a SqLite table.
 */
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Telemetry;
using Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging;
using System.Collections.Generic;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry
{
    public interface IFilePlugin
    {
        void AppendToFile(string lineToLog, LogLevel logLevel, Telemetry.SqLiteTables table);
        void AppendToFile(IEnumerable<LogEntry> entries, Telemetry.SqLiteTables table);
    }
}
