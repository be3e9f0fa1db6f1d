/*
 * Mutable log record with public setters; SqliteLogWriter fills Severity, Source, Message,
 * Timestamp and ModuleId from a LogEntryEntity before handing it to SQLite.
 */
using Intel.Alrovel.Common.Logging;
using System;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    public class LogEntry
    {
        public LogLevel Severity { get; set; }

        public string Message { get; set; }

        public string FullMessage { get; set; }

        public string Source { get; set; }

        public Exception Exception { get; set; }

        public DateTime Timestamp { get; set; }

        public Guid ModuleId { get; set; }

        public LogEntry()
        {
        }
    }
}
