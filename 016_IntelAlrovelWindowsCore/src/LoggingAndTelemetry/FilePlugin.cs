using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Utilities.Wrappers;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry;
using Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry
{
    /// <summary>
    /// Plain-text log: one line per entry whose level is at or above the file logging level (for
    /// Info: Critical, Error, Warning and Info), appended to one file per table, e.g. Logging.txt.
    /// </summary>
    public class FilePlugin : IFilePlugin
    {
        private readonly ISystemIoWrapper _systemIoWrapper;
        private readonly string _folderPath;
        private readonly object _fileLock = new object();

        public FilePlugin(ISystemIoWrapper systemIoWrapper, string folderPath, LogLevel fileLoggingLevel)
        {
            _systemIoWrapper = systemIoWrapper ?? throw new ArgumentNullException(nameof(systemIoWrapper));
            _folderPath = folderPath ?? throw new ArgumentNullException(nameof(folderPath));
            FileLoggingLevel = fileLoggingLevel;
        }

        public LogLevel FileLoggingLevel { get; }

        public void AppendToFile(string lineToLog, LogLevel logLevel, SqLiteTables table)
        {
            if (logLevel <= FileLoggingLevel)
            {
                Append(table, lineToLog + Environment.NewLine);
            }
        }

        public void AppendToFile(IEnumerable<LogEntry> entries, SqLiteTables table)
        {
            var lines = entries.Where(entry => entry.Severity <= FileLoggingLevel)
                .Select(entry => (entry.FullMessage ?? $"{entry.Timestamp} {entry.Severity} - [{entry.Source}] {entry.Message}") + Environment.NewLine);
            var text = string.Concat(lines);
            if (text.Length > 0)
            {
                Append(table, text);
            }
        }

        private void Append(SqLiteTables table, string text)
        {
            lock (_fileLock)
            {
                _systemIoWrapper.DirectoryCreateDirectory(_folderPath);
                _systemIoWrapper.FileAppendAllText(Path.Combine(_folderPath, table + ".txt"), text);
            }
        }
    }
}
