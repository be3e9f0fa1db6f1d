using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Logging.Concurrent;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Logging
{
    /// <summary>
    ///     A Singleton class used to log messages to the Alrovel system.
    /// </summary>
    /// <seealso cref="ILoggingManager" />
    /// <seealso cref="IDisposable" />
    public class LoggingManager : MarshalByRefObjectBase, ILoggingManager, IDisposable
    {
        /// <summary>
        /// The most entries handed to LogEntries at once; also the queue length at which Add wakes
        /// the worker early.
        /// </summary>
        private const int QueueBatchSize = 1000;
        /// <summary>
        /// Milliseconds the idle worker waits before re-checking the queue. Fewer than 1000 pending
        /// entries can therefore wait about one second before they are stored.
        /// </summary>
        private const int QueueTimeOut = 1000;
        private static readonly object Sync = new object();
        private readonly IConcurrentQueueHandler<LogEntry> _logEntries;
        private readonly CancellationTokenSource _cancellationTokenSource;
        private static ILoggingManager _instance;

        /// <summary>
        ///     Used to view the Debug Window.
        /// </summary>
        private readonly DebugView _view;

        /// <summary>
        ///     Initializes a new instance of the <see cref="LoggingManager" /> class.
        /// </summary>
        private LoggingManager()
        {
            //Check if "/DEBUG" is passed as an Argument to the program
            foreach (var argument in Environment.GetCommandLineArgs())
            {
                // Upper-cased first, so "/debug" also opens the window.
                if (argument.ToUpper() != "/DEBUG")
                {
                    continue;
                }

                _view = new DebugView();
                _view.Show();
            }

            // Must exist before the worker thread starts, because the thread body reads both
            // _logEntries and the token source.
            _logEntries = new ConcurrentQueueHandler<LogEntry>(QueueBatchSize, QueueTimeOut);
            _cancellationTokenSource=new CancellationTokenSource();

            //This thread will dequeue all messages until the _CancellationTokenSource is cancelled
            var th=ThreadManager.Instance.CreateThread(
                       async () =>
                       {
                           //Builds the task
                           await _logEntries.Start(LogEntries, _cancellationTokenSource.Token);
                       },
                       "LogManager - ConcurrentQueueHandler Thread");

            // Start runs its loop synchronously and returns only after cancellation, so this
            // thread stays busy for the manager's lifetime.
            th.Start();

        }

        /// <summary>
        ///     String used for logging HTTP requests. This can be changed.
        /// </summary>
        public static string PairingToken { get; set; }

        /// <summary>
        ///     String used for logging HTTP requests. This can be changed.
        /// </summary>
        public static string OrganizationId { get; set; }


        /// <summary>
        ///     Gets the instance of the ILoggingManager.
        /// </summary>
        /// <value>The instance.</value>
        public static ILoggingManager Instance
        {
            get
            {
                // One lock guards both creation and replacement, so two first callers never build
                // two managers.
                lock(Sync)
                {
                    if (_instance==null)
                    {
                        // The logging file is started before the manager and its worker exist.
                        FilePlugin.StartFile(SqLiteTables.Logging);
                        OrganizationId="";
                        _instance=new LoggingManager();
                    }
                }
                return _instance;
            }

            // The setter skips the lock and the file start; whatever is assigned is returned as
            // is.
            set => _instance = value;
        }

        /// <summary>
        /// Update settings for Logging Manager
        /// </summary>
        public static void UpdateSettings()
        {
            lock (Sync)
            {
                // Does nothing until Instance has been read once.
                if (_instance!=null)
                {
                    FilePlugin.StartFile(SqLiteTables.Logging);
                    // The replacement has its own queue and worker thread. Entries already queued
                    // stay with the previous manager.
                    _instance=new LoggingManager();
                }
            }
        }
        private void LogEntries(System.Collections.Generic.IEnumerable<LogEntry> entries)
        {
            // Materialised once, so the database and the file receive the same entries.
            var list=entries.ToList();
            // The file is appended only after the database insert reports success. A failed insert
            // leaves the batch in neither.
            if (SqLitePlugin.Instance.InsertInto(list, UploadStatus.NotUploaded))
            {
                FilePlugin.AppendToFile(list, SqLiteTables.Logging);
            }
        }    /// <summary>
        ///     Logs the message.
        /// </summary>
        /// <param name="severity">The severity of the event being logged. ERROR | INFO | DEBUG</param>
        /// <param name="source">Class, Source, or Function generating the message.</param>
        /// <param name="message">The message to log.</param>
        public void LogMessage(LogLevel severity, string source, string message)
        {
            LogMessage(severity, source, message, DateTime.UtcNow);
        }




        /// <summary>
        ///     Logs the message.
        /// </summary>
        /// <param name="severity">The severity of the event being logged. ERROR | INFO | DEBUG</param>
        /// <param name="source">Class, Source, or Function generating the message.</param>
        /// <param name="message">The message to log.</param>
        /// <param name="timestamp">The timestamp.</param>
        public void LogMessage(LogLevel severity, string source, string message, DateTime timestamp)
        {
            //Clear the cached data so that the time stamps
            //will change across cultures
            System.Globalization.CultureInfo.CurrentCulture.ClearCachedData();
            // A Utc value is unchanged; Local or Unspecified is converted as local time, e.g.
            // 10:00 at UTC+2 becomes 08:00.
            timestamp = timestamp.ToUniversalTime();
            // The timestamp is formatted with the current culture, e.g. source "Net", message
            // "down" gives "<time> INFO - [Net] down".
            var message2 = timestamp + " " + severity + " - [" + source + "] " + message;

            LogEntry entry=new LogEntry
                           {
                               Severity = severity,
                               Source = source,
                               Message = message,
                               FullMessage = message2,
                               Timestamp = timestamp,
                               Exception = null
                           };

            // The debug window shows the entry at once, ahead of the batched stores. The view is
            // null unless /DEBUG was passed.
            _view?.AddLog (entry.Severity, entry.Source, entry.Message, entry.Timestamp);
            _logEntries.Add(entry);
        }

        /// <summary>
        ///     Logs the exception.
        /// </summary>
        /// <param name="source">Class, Source, or Function generating the message.</param>
        /// <param name="message">The message to log along with the exception.</param>
        /// <param name="ex">The exception to log.</param>
        public void LogException(string source, string message, Exception ex)
        {
            // A null exception logs nothing, not even the message. The prefix grows by one space
            // per inner level to mark depth.
            var prefix = "";
            var fullMessage = "";

            // Log all inner exceptions
            while (ex != null)
            {
                // Clear the cached data so that the time stamps
                // will change across cultures
                System.Globalization.CultureInfo.CurrentCulture.ClearCachedData();
                // Text accumulates, so an inner exception's entry repeats every outer one before
                // it. Two levels give two entries, and the second holds both blocks.
                fullMessage += DateTime.UtcNow + " " + LogLevel.ERROR + " - [" + source + "] " + prefix + "EXCEPTION: " + (string.IsNullOrEmpty(message) ? "" : message) + " - " + ex.Message + Environment.NewLine + ex.StackTrace;

                _logEntries.Add(new LogEntry
                                {
                                    Severity = LogLevel.ERROR,
                                    Source = source,
                                    Message = fullMessage,
                                    FullMessage = fullMessage,
                                    Exception = ex,
                                    Timestamp = DateTime.UtcNow
                                });

                ex = ex.InnerException;
                prefix += " ";
            }
        }

        /// <summary>
        ///     Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            // Cancelling stops the worker at its next loop check. The callback registered in Start
            // then flushes what remains.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        ///     <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only
        ///     unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            //We need to cancel the handler
            _cancellationTokenSource.Cancel();
        }
    }
}
