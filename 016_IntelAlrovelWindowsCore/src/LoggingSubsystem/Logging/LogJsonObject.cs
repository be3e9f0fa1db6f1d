/*
 * Upload envelope: serializing it wraps the log records in a Logs array.
 */
using System.Collections.Generic;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    public class LogJsonObject
    {
        public List<LogJson> Logs { get; set; }

        public LogJsonObject()
        {
        }
    }
}
