namespace Intel.Alrovel.Server.LogManager
{
    using System;
    using System.Net.Http;
    using System.Web.Http.Controllers;
    using Model;

    /// <summary>
    /// Interface defines the methods to log information on the server. It defines
    /// methods to log server information and transactions.
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// Sets the log entry.
        /// </summary>
        /// <param name="transId">The trans identifier.</param>
        /// <param name="orgid">The organization identifier.</param>
        /// <param name="entityId">The entity identifier.</param>
        /// <param name="consumer">The consumer.</param>
        /// <returns></returns>
        LogEntry SetEntry(string transId, string orgid, string entityId, AuthLevel consumer = default);
        /// <summary>
        /// Logs the transaction.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <param name="request">The request.</param>
        /// <param name="context">The context.</param>
        /// <param name="payload">The payload.</param>
        /// <returns></returns>
        bool LogTrans(LogEntry entry, HttpRequestMessage request, HttpRequestContext context, object payload = null);
        /// <summary>
        /// Logs the specified response.
        /// </summary>
        /// <param name="transId">The trans identifier.</param>
        /// <param name="level">The level.</param>
        /// <param name="response">The response.</param>
        /// <returns></returns>
        bool Log(string transId, LogLevel level, object response);
        /// <summary>
        /// Logs an exception.
        /// </summary>
        /// <param name="transId">The trans identifier.</param>
        /// <param name="level">The level.</param>
        /// <param name="ex">The exception to log.</param>
        /// <returns></returns>
        bool LogException(string transId, LogLevel level, Exception ex);
        /// <summary>
        /// Logs the file transfer.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="progress">The progress.</param>
        /// <param name="transferredBytes">The transferred bytes.</param>
        /// <returns></returns>
        bool LogFileTransfer(LogEntry entry, string fileName, int progress, long transferredBytes);
        /// <summary>
        /// Publishes the specified line to the specified file.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <param name="file">The file.</param>
        /// <returns></returns>
        bool Publish(string line, string file);
    }
}
