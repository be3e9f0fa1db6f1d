namespace Intel.Alrovel.Server.LogManager
{
    using System;
    using System.Text;
    using System.IO;

    /// <summary>
    /// Simple singleton logger.
    /// Will log message to the temp directory as text file.
    /// </summary>
    public class Log : ILogger
    {
        /// <summary>
        /// Private sync object
        /// </summary>
        private static readonly object Sync = new object();

        /// <summary>
        /// Private static instance (singleton)
        /// </summary>
        private static Log _instance;

        /// <summary>
        /// Path of the server log file in the temp directory
        /// </summary>
        private static string _fileLogging;

        /// <summary>
        /// Private constructor.
        /// </summary>
        private Log()
        {
        }

        /// <summary>
        /// Static instance of <c>Log</c> for Maintenance Service.
        /// </summary>
        private static Log _maintenanceServiceInstance;

        /// <summary>
        /// Path of the maintenance service log file in the temp directory
        /// </summary>
        private static string _maintenanceServiceFileLogging;

        /// <summary>
        /// Gets instance of Log for Server.
        /// </summary>
        public static Log Instance
        {
            get
            {
                // Both singletons share this lock with AppendToFile, so creating an instance and
                // writing to a file never overlap.
                lock (Sync)
                {
                    if (_instance == null)
                    {
                        // GetTempPath already ends in a separator, so the path gets a doubled
                        // separator; file opening on Windows accepts it.
                        _fileLogging = System.IO.Path.GetTempPath() + @"\AlrovelServerLog.txt";
                        _instance = new Log();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Gets instance of Log for Maintenance Service.
        /// </summary>
        public static Log MaintenanceInstance
        {
            get
            {
                lock (Sync)
                {
                    if (_maintenanceServiceInstance == null)
                    {
                        // This path is used only while _fileLogging is still null; once Instance
                        // has been read, every Log writes to the server file.
                        _maintenanceServiceFileLogging = System.IO.Path.GetTempPath() + @"\MaintenanceServiceLog.txt";
                        _maintenanceServiceInstance = new Log();
                    }
                }

                return _maintenanceServiceInstance;
            }
        }

        /// <summary>
        /// Logs a message
        /// </summary>
        /// <param name="severity">The important level of the message - bad, danger, info, success or warning.</param>
        /// <param name="source">The source of the message... for local windsor class its typeof(classname)</param>
        /// <param name="message">The message</param>
        /// <param name="timestamp">The time the message was logged.</param>
        /// <returns></returns>
        public void LogMessage(LogLevel severity, string source, string message, DateTime timestamp)
        {
            // Line format is "<timestamp> <severity> - [<source>] <message>", with the timestamp
            // in the current culture's format.
            AppendToFile(timestamp.ToString() + " " + severity.ToString() + " - " + "[" + source + "] " + message);
        }

        /// <summary>
        /// Logs a message with automatic timestamp. Alist should use this method if possible...
        /// </summary>
        /// <param name="severity">The importance level of the message - bad, danger, info, success or warning.</param>
        /// <param name="source">The source of the message... for local windsor class its typeof(classname)</param>
        /// <param name="message">The message</param>
        /// <returns></returns>
        public void LogMessage(LogLevel severity, string source, string message)
        {
            AppendToFile(DateTime.Now.ToString() + " " + severity.ToString() + " - " + "[" + source + "] " + message);
        }

        /// <summary>
        /// Logs an exception message
        /// </summary>
        /// <param name="source">The source of the exception... for local windsor class its typeof(classname)</param>
        /// <param name="message">Lead in message to exception</param>
        /// <param name="ex">The exception</param>
        /// <returns></returns>
        public void LogException(string source, string message, Exception ex)
        {
            var exception = ex;
            var space = "";

            StringBuilder errorBuilder = new StringBuilder();
            // Walks the InnerException chain from outermost to innermost; a null ex writes one
            // empty line and nothing to the console.
            while (null != exception) 
            {
                // Each inner level is indented one more space, so the third exception gets two
                // leading spaces before "EXCEPTION:".
                string errorMessage = DateTime.Now.ToString() + " " + LogLevel.Error.ToString() + " - " + "[" + source + "] " + space + "EXCEPTION: " + (string.IsNullOrEmpty(message) ? "" : message) + " - " + exception.Message + System.Environment.NewLine + exception.StackTrace;
                errorBuilder.AppendLine(errorMessage);
                // Each level is echoed to the console at once, while the file gets the whole chain
                // in one write below.
                Console.WriteLine(errorMessage);

                exception = exception.InnerException;
                space += " ";
            }

            // A single append keeps the whole chain together in the file, with no lines from other
            // writers between its parts.
            AppendToFile(errorBuilder.ToString());
        }

        /// <summary>
        /// Logs message to log file
        /// </summary>
        /// <param name="lineToLog">message to log</param>
        public static void AppendToFile(string lineToLog)
        {
            try
            {
                // The lock serializes appends within this process only; other processes writing
                // the same file are not covered.
                lock (Sync)
                {
                    // If neither instance has been created, both paths are null and AppendText
                    // throws ArgumentNullException, which is not caught here.
                    using (StreamWriter stream = File.AppendText(_fileLogging == null ? _maintenanceServiceFileLogging : _fileLogging))
                    {
                        stream.WriteLine(lineToLog);
                        stream.Close();
                    }
                }
            }
            catch (DirectoryNotFoundException)
            {
                // Only a missing directory is handled; other IO errors propagate to the caller.
                Console.WriteLine("Unable to open log file: " + _fileLogging);
            }
        }
    }
}
