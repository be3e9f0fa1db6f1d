/*
 * Stores module log messages and exception chains in the SQLite logging table, marked as not
 * uploaded and tagged with the module id. Each entry is also appended to the log file when its
 * severity value is at or below the file logging level. The file is written only after the
 * database insert reports success. The singleton starts the logging file once, under a lock,
 * before the first instance is returned.
 */
using System;
using System.Globalization;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Logging
{
    public class ModuleLoggingManager : MarshalByRefObjectBase, IModuleLoggingManager
    {
        private static readonly object Sync = new object();
        private static ModuleLoggingManager _instance;

        public static ModuleLoggingManager Instance
        {
            get
            {
                lock (Sync)
                {
                    if (_instance == null)
                    {
                        // Started before the instance exists, so the first AppendToFile call
                        // already has a file to write to.
                        FilePlugin.StartFile(SqLiteTables.Logging);
                        _instance = new ModuleLoggingManager();
                    }
                }
                return _instance;
            }
        }

        public void LogException(Guid moduleId, string source, string message, Exception ex)
        {
            Exception tempEx = ex;
            string distance = "";
            string jsonLog = "";
            // Walks the chain of inner exceptions and stores one row per level, adding one more
            // space of indent at each level.
            while (tempEx != null)
            {
                CultureInfo.CurrentCulture.ClearCachedData();

                // The text keeps growing across levels, so each row also holds the text of the
                // outer exceptions. For example, an exception with one inner exception gives two
                // rows, and the second holds both blocks.
                jsonLog += DateTime.UtcNow + " " + LogLevel.Error + " - [" + source + "] " + distance +
                           "EXCEPTION: " + (string.IsNullOrEmpty(message) ? "" : message) + " - " + tempEx.Message +
                           Environment.NewLine + tempEx.StackTrace;

                if (SqLitePlugin.Instance.InsertIntoModule(LogLevel.Error, source, jsonLog, DateTime.UtcNow,
                        UploadStatus.NotUploaded, moduleId))
                {
                    // print to file
                    if ((int) LogLevel.Error <= FilePlugin.FileLoggingLevel)
                        FilePlugin.AppendToFile(jsonLog, SqLiteTables.Logging);
                }
                tempEx = tempEx.InnerException;
                distance += " ";
            }
        }

        public void LogMessage(Guid moduleId, LogLevel severity, string source, string message, DateTime timestamp)
        {
            CultureInfo.CurrentCulture.ClearCachedData();
            // The caller's timestamp is turned into UTC before it is stored; ToUniversalTime
            // treats a Local or Unspecified kind as local time.
            timestamp = timestamp.ToUniversalTime();
            if (SqLitePlugin.Instance.InsertIntoModule(severity, source, message, timestamp, UploadStatus.NotUploaded,
                    moduleId))
            {
                // print to file
                if ((int) severity <= FilePlugin.FileLoggingLevel)
                    FilePlugin.AppendToFile(timestamp + " " + severity + " - [" + source + "] " + message,
                        SqLiteTables.Logging);
            }
        }

        public void LogMessage(Guid moduleId, LogLevel severity, string source, string message)
        {
            CultureInfo.CurrentCulture.ClearCachedData();
            // This overload stamps the entry with the current UTC time.
            if (SqLitePlugin.Instance.InsertIntoModule(severity, source, message, DateTime.UtcNow,
                    UploadStatus.NotUploaded, moduleId))
            {
                // print to file
                if ((int) severity <= FilePlugin.FileLoggingLevel)
                    FilePlugin.AppendToFile(DateTime.UtcNow + " " + severity + " - [" + source + "] " + message,
                        SqLiteTables.Logging);
            }
        }
    }
}
