/*
 * Records each log call twice: as a text line appended through the file plugin, and as a
 * LogEntryEntity written to the injected repository. Both records are tagged with the caller's
 * module id. An exception is unwound along its InnerException chain, giving one entry per level.
 * The overload without a timestamp takes the helper's local time and delegates to the timestamped
 * overload, which converts it to UTC.
 */
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Utilities.Helper;
using System;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry;
using System.Text;
using Intel.Alrovel.Utilities;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    public class ModuleLoggingManager : MarshalByRefObjectBase, IModuleLoggingManager
    {
        private readonly IFilePlugin _filePlugin;
        private readonly IWriteOnlyRepository<LogEntryEntity> _repositoryHandler;
        private readonly IDateTimeHelper _dateTimeHelper;

        public ModuleLoggingManager(IFilePlugin filePlugin, IWriteOnlyRepository<LogEntryEntity> repositoryHandler, IDateTimeHelper dateTimeHelper)
        {
            _filePlugin = filePlugin ?? throw new ArgumentNullException(nameof(filePlugin));
            _repositoryHandler = repositoryHandler ?? throw new ArgumentNullException(nameof(repositoryHandler));
            _dateTimeHelper = dateTimeHelper ?? throw new ArgumentNullException(nameof(dateTimeHelper));
        }

        public void LogException(Guid moduleId, string source, string message, Exception ex)
        {
            if (ex == null)
            {
                throw new ArgumentNullException(nameof(ex));
            }

            if (string.IsNullOrWhiteSpace(source))
            {
                throw new ArgumentException(nameof(source));
            }

            if (string.IsNullOrWhiteSpace(message))
            {
                throw new ArgumentException(nameof(message));
            }

            // sb gains one space per nesting level and indents each inner exception's text.
            // logEntry is never cleared, so each level's message repeats all outer levels.
            // Example: for an exception with one inner exception, the second entry holds the outer
            // text followed by the inner text, prefixed with one space.
            var nested = ex;
            var sb = new StringBuilder();
            var logEntry = new StringBuilder();
            while (nested != null)
            {
                // Refreshes cached culture data so that the timestamp text reflects the current
                // regional settings.
                System.Globalization.CultureInfo.CurrentCulture.ClearCachedData();
                // Each level gets its own UTC timestamp, taken at the moment that level is
                // written.
                var timestamp = _dateTimeHelper.UtcNow;

                logEntry.Append($"{timestamp} {LogLevel.Error} - [{source}] " +
                            $"{sb}EXCEPTION: {message} - " +
                            $"{nested.Message}{Environment.NewLine}{nested.StackTrace}");
                var fullMessage = logEntry.ToString();
                var logEntryEntity = new LogEntryEntity(LogLevel.Error, source, fullMessage, timestamp, moduleId);
                _filePlugin.AppendToFile(fullMessage, LogLevel.Error, SqLiteTables.Logging);

                _repositoryHandler.Write(logEntryEntity);

                nested = nested.InnerException;
                sb.Append(" ");
            }
        }

        public void LogMessage(Guid moduleId, LogLevel severity, string source, string message, DateTime timestamp)
        {
            if (string.IsNullOrWhiteSpace(source))
            {
                throw new ArgumentException(nameof(source));
            }

            if (string.IsNullOrWhiteSpace(message))
            {
                throw new ArgumentException(nameof(message));
            }

            System.Globalization.CultureInfo.CurrentCulture.ClearCachedData();
            // ToUniversalTime treats Local and Unspecified values as local time, so the Now value
            // passed by the shorter overload becomes the matching UTC instant.
            timestamp = timestamp.ToUniversalTime();
            // The file line uses the culture's default DateTime format, the severity enum name and
            // the source in brackets, while the entity keeps the bare message.
            var localLog = $"{timestamp} {severity} - [{source}] {message}";
            var logEntryEntity = new LogEntryEntity(severity, source, message, timestamp, moduleId);
            _filePlugin.AppendToFile(localLog, severity, SqLiteTables.Logging);
            _repositoryHandler.Write(logEntryEntity);
        }

        public void LogMessage(Guid moduleId, LogLevel severity, string source, string message)
        {
            if (string.IsNullOrWhiteSpace(source))
            {
                throw new ArgumentException(nameof(source));
            }

            if (string.IsNullOrWhiteSpace(message))
            {
                throw new ArgumentException(nameof(message));
            }

            // Validation is repeated in the delegate, so these checks only make the error come
            // from this overload.
            LogMessage(moduleId, severity, source, message, _dateTimeHelper.Now);
        }
    }
}
