using System;
using System.Linq;

namespace Intel.Alrovel.Common.Logging
{
    /// <summary>
    /// Every call must carry the calling module's id so its log entries can be told apart.
    /// </summary>
    public interface IModuleLoggingManager
    {
        /// <summary>
        /// Logs a message with a timestamp.
        /// </summary>
        /// <param name="moduleId">The GUID of the calling module. Mandatory.</param>
        /// <param name="severity">The severity level of the message. Mandatory</param>
        /// <param name="source">The source of the message. Preferably the name of the method from where it is called. Optional</param>
        /// <param name="message">The message to log. Mandatory</param>
        /// <param name="timestamp">The timestamp of the message.</param>
        void LogMessage(Guid moduleId, LogLevel severity, string source, string message, DateTime timestamp);

        /// <summary>
        /// Logs a message.
        /// </summary>
        /// <param name="moduleId">The GUID of the calling module. Mandatory.</param>
        /// <param name="severity">The severity level of the message. Mandatory</param>
        /// <param name="source">The source of the message. Preferably the name of the method from where it is called. Optional</param>
        /// <param name="message">The message to log. Mandatory</param>
        void LogMessage(Guid moduleId, LogLevel severity, string source, string message);

        /// <summary>
        /// Logs an exception.
        /// </summary>
        /// <param name="moduleId">The GUID of the calling module. Mandatory.</param>
        /// <param name="source">The source of the exception. Optional</param>
        /// <param name="message">The message to log. Mandatory</param>
        /// <param name="ex">The exception to log.</param>
        void LogException(Guid moduleId, string source, string message, Exception ex);
    }
}
