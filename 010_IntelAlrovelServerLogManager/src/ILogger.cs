namespace Intel.Alrovel.Server.LogManager
{
    using System;

    /// <summary>
    /// This is the general logger interface. Applications and services should develop interfaces
    /// that inherit from this in order to have more specific methods and logging styles
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Logs message
        /// </summary>
        /// <param name="severity">severity level</param>
        /// <param name="source">source of error</param>
        /// <param name="message">message to log</param>
        /// <param name="timestamp">time of error</param>
        void LogMessage(LogLevel severity, string source, string message, DateTime timestamp);

        /// <summary>
        /// Log Method, but will add timestamp to the message automatically
        /// </summary>
        /// <param name="severity">severity of message</param>
        /// <param name="source">source of error</param>
        /// <param name="message">message to log</param>
        void LogMessage(LogLevel severity, string source, string message);

        /// <summary>
        /// Logs an exception
        /// </summary>
        /// <param name="source">The source of error, see logmessage source for details</param>
        /// <param name="message">message to log</param>
        /// <param name="ex">the exception object to log</param>
        void LogException(string source, string message, Exception ex);
    }
}
