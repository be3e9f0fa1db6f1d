namespace Intel.Alrovel.Server.LogManager
{
    using Model;
    using System;
    using Intel.Alrovel.Server.Globalization;
    using System.Web.Http;
    using Newtonsoft.Json;
    using System.Net.Http;
    using System.Web.Http.Controllers;
    using System.Diagnostics;
    using System.Collections.Generic;
    using System.Linq;
    using System.Resources;
    using System.IO;

    /// <summary>
    /// Handles the logging for OnPremService. It writes the log entries to the fil ServerLog.txt
    /// and TransLog.txt in the local temp directory.
    /// Implements the <see cref="Intel.Alrovel.Server.LogManager.ILog" />
    /// </summary>
    /// <seealso cref="Intel.Alrovel.Server.LogManager.ILog" />
    public class OnPremLog : ILog
    {
        /// <summary>
        /// The server log file
        /// </summary>
        private readonly string _serverLogFile;
        /// <summary>
        /// The transaction log file
        /// </summary>
        private readonly string _transLogFile;
        /// <summary>
        /// The file upload log
        /// </summary>
        private readonly string _fileUploadLog;
        /// <summary>
        /// The Localization resource manager
        /// </summary>
        private readonly ResourceManager _loc;
        /// <summary>
        /// Stores the instance
        /// </summary>
        private static ILog _instance;

        /// <summary>
        /// Prevents a default instance of the <see cref="OnPremLog"/> class from being created.
        /// </summary>
        private OnPremLog()
        {
            // Same file names as the Config constants; the two have to be changed together.
            _serverLogFile = Path.GetTempPath() + @"IntelAlrovelServerLog.txt";
            _transLogFile =  Path.GetTempPath() + @"IntelAlrovelTransactionLog.txt";
            _fileUploadLog = Path.GetTempPath() + @"IntelAlrovelFileTransferLog.txt";
            _loc = Localization.ResourceManager;
        }
        /// <summary>
        /// Calculates the response time in milliseconds.
        /// </summary>
        /// <param name="sp">Stopwatch instance.</param>
        /// <returns></returns>
        private long GetTime(Stopwatch sp)
        {
            // A stopped stopwatch has already been measured once, so a later call on the same
            // entry reports 0 rather than a time.
            if (!sp.IsRunning)
            {
                //Silently return on the server
                return 0;
            }

            // Stopping here makes the timing one-shot: it covers SetEntry up to the first LogTrans
            // or LogFileTransfer call.
            sp.Stop();
            return sp.ElapsedMilliseconds;
        }

        /// <summary>
        /// Parses the payload.
        /// </summary>
        /// <param name="payload">The payload.</param>
        /// <returns></returns>
        private string ParsePayload(object payload)
        {
            var parsedString = "";
            if (payload == null)
            {
                return parsedString;
            }

            // The type checks are exact matches, so subclasses of these collections fall through
            // to the full JSON serialization.
            if (payload is string)
            {
                parsedString = payload.ToString();

            }
            else if (payload.GetType() == typeof(Dictionary<string, string>))
            {
                var items = payload as Dictionary<string, string>;
                if (items != null)
                {
                    // Example: {"a":"1","b":"2"} becomes "{a=1,b=2}"; keys and values are not
                    // escaped, so commas or '=' inside them make the output ambiguous.
                    parsedString = "{" + String.Join(",", items.Select(kv => kv.Key + "=" + kv.Value).ToArray()) + "}";
                }
            }
            else if (payload.GetType() == typeof(List<string>))
            {
                var items = (List<string>)payload;
                parsedString = String.Join(",", items.ToArray());
            }
            else if (payload.GetType() == typeof(List<object>))
            {
                var items = new List<string>();
                foreach (var jsonObject in (List<object>)payload)
                {
                    // Each element is serialized on its own and the results are joined with
                    // commas, with no surrounding brackets.
                    items.Add(JsonConvert.SerializeObject(jsonObject));
                }
                parsedString = String.Join(",", items.ToArray());
            }
            else
            {
                // A null payload yields an empty field, keeping the tab-separated column count
                // fixed.
                parsedString = JsonConvert.SerializeObject(payload);
            }

            return parsedString;
        }


        /// <summary>
        /// Gets the instance of this class..
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static ILog Instance
        {
            get
            {
                // This lazy creation has no lock, so concurrent first calls can each build their
                // own instance.
                _instance = _instance ?? (new OnPremLog());
                return _instance;

            }
        }

        /// <summary>
        /// Sets the log entry.
        /// </summary>
        /// <param name="transId">The trans identifier.</param>
        /// <param name="orgid">The organization identifier.</param>
        /// <param name="entityId">The entity identifier.</param>
        /// <param name="consumer">The consumer.</param>
        /// <returns></returns>
        public LogEntry SetEntry(string transId, string orgid, string entityId, AuthLevel consumer = default)
        {
            // Start timer to measure response time
            var sp = new Stopwatch();
            sp.Start();

            var entry = new LogEntry() { id = transId, stopwatch = sp };
            // Timestamp for current event
            var timeString = DateTime.UtcNow;
            // UtcNow is already UTC, so this conversion leaves the value unchanged.
            timeString = timeString.ToUniversalTime();
            // Stores milliseconds since the Unix epoch; for example, 1970-01-01 00:00:01 UTC gives
            // 1000.
            entry.datetime = (long)timeString.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            
            entry.loggedinEntity = entityId;
            entry.orgid = orgid;
            entry.consumer = consumer;

            return entry;
        }

        /// <summary>
        /// Logs the transaction.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <param name="request">The request.</param>
        /// <param name="context">The context.</param>
        /// <param name="payload">The payload.</param>
        /// <returns></returns>
        public bool LogTrans(LogEntry entry, HttpRequestMessage request, HttpRequestContext context, object payload = null)
        {
            var responseTime = GetTime(entry.stopwatch);
            // Column order is id, epoch ms, path, HTTP method, payload, consumer, entity, response
            // ms; log readers depend on this order.
            return Publish(String.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}", entry.id, entry.datetime, request.RequestUri.AbsolutePath, 
                request.Method.Method, ParsePayload(payload), entry.consumer, entry.loggedinEntity, responseTime), _transLogFile);
        }

        /// <summary>
        /// Logs the specified response.
        /// </summary>
        /// <param name="transId">The trans identifier.</param>
        /// <param name="level">The level.</param>
        /// <param name="response">The response.</param>
        /// <returns></returns>
        public bool Log(string transId, LogLevel level, object response)
        {
            return Publish(String.Format("{0}\t{1}\t{2}", transId, level, ParsePayload(response)), _serverLogFile);
        }

        /// <summary>
        /// Logs an exception.
        /// </summary>
        /// <param name="transId">The trans identifier.</param>
        /// <param name="level">The log level.</param>
        /// <param name="ex">The exception.</param>
        /// <returns></returns>
        public bool LogException(string transId, LogLevel level, Exception ex)
        {
            var endpointException = ex as ApiException;
            // Exceptions that are not ApiException get a single line with the message and raw
            // stack trace.
            if(endpointException == null)
            {
                return Publish(String.Format("{0}\t{1}\t{2}\t{3}", transId, level, ex.Message, ex.StackTrace), _serverLogFile);
            }

            if(!string.IsNullOrWhiteSpace(endpointException.Message))
            {
                // For ApiException the raw message goes on its own line first, and that Publish
                // result is ignored.
                Publish(String.Format("{0}\t{1}\t{2}\t", transId, level, ex.Message), _serverLogFile);
            }


            // The error code name serves as the resource key; a name with no resource gives null,
            // which formats as an empty field.
            return Publish(String.Format("{0}\t{1}\t{2}\t{3}", transId, level, _loc.GetString(endpointException.Error.ToString()), endpointException.StackTrace), _serverLogFile);
        }

        /// <summary>
        /// Logs the file transfer.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="progress">The progress.</param>
        /// <param name="transferredBytes">The transferred bytes.</param>
        /// <returns></returns>
        public bool LogFileTransfer(LogEntry entry, string fileName, int progress, long transferredBytes)
        {
            var responseTime = GetTime(entry.stopwatch);
            // Column order is id, epoch ms, file name, progress, bytes, elapsed ms.
            return Publish(String.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}",entry.id, entry.datetime,fileName,progress.ToString(),transferredBytes.ToString(),responseTime), _fileUploadLog);
        }

        /// <summary>
        /// Publishes the specified line to the specified file.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <param name="file">The file.</param>
        /// <returns></returns>
        public bool Publish(string line, string file)
        {
            try
            {
                // AppendAllText opens and closes the file on every call, and there is no lock
                // around it, so concurrent writes can fail.
                File.AppendAllText(file, line + Environment.NewLine);
            }
            catch (DirectoryNotFoundException)
            {
                Console.WriteLine("Unable to open log file: " + file);
            }
            catch (Exception ex)
            {
                // Every failure is reduced to console output, and the method always returns true,
                // so the result never signals whether the write succeeded.
                Console.WriteLine(ex.Message);
            }
            
            return true;
        }

    }
}
