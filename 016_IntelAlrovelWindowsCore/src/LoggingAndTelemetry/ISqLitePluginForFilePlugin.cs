/*
 * Inserts one log row with severity, source, message, timestamp and upload status, and returns a
 * bool.
 */
using System;
using Intel.Alrovel.Common.Logging;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry
{
    public interface ISqLitePluginForFilePlugin
    {
        bool InsertInto(LogLevel severity, string source, string message, DateTime timestamp,
            UploadStatus status);
    }
}
