using System;
using System.Linq;
using Intel.Alrovel.Common;

namespace Intel.Alrovel.Common.Logging
{
    /// <summary>
    /// Logger for host code; modules use IModuleLoggingManager, which takes a module id.
    /// </summary>
    public interface ILoggingManager
    {
        /// <summary>
        /// Logs a message with a timestamp.
        /// </summary>
        /// <param name="severity">The severity level of the message.</param>
        /// <param name="source">The source of the message. Preferably the name of the method from where it is called.</param>
        /// <param name="message">The message to log.</param>
        /// <param name="timestamp">The timestamp of the message.</param>
        void LogMessage(LogLevel severity, string source, string message, DateTime timestamp);
            
        /// <summary>
        /// Logs a message.
        /// </summary>
        /// <param name="severity">The severity level of the message.</param>
        /// <param name="source">The source of the message. Preferably the name of the method from where it is called.</param>
        /// <param name="message">The message to log.</param>
        void LogMessage(LogLevel severity, string source, string message);
            
        /// <summary>
        /// Logs an exception.
        /// </summary>
        /// <param name="source">The source of the exception.</param>
        /// <param name="message">The message to log.</param>
        void LogException(string source, string message, Exception ex);
    }
}
