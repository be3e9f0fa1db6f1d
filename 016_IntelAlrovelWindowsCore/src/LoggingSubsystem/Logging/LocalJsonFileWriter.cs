/*
 * Appends batches of log entries, one JSON object per line, to a per-day file in a folder under
 * the temp path, and runs a daily timer that asks the expiration helper to remove log files older
 * than seven days. The constructor validates its dependencies, builds the folder path and starts
 * the timer at once. Write then opens the day's file, creating the folder when missing and
 * retrying on other IO errors, and appends at its end. Dispose stops the timer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Utilities.Wrappers;
using Newtonsoft.Json;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    public class LocalJsonFileWriter : IDisposable
    {
        private const string LogFolder = "AlrovelLog";
        private const string LogFileExtension = "_log.txt";
        private const int ExpiredDays = 7;
        private readonly ISystemIoWrapper _systemIoWrapper;
        private readonly IDateTimeHelper _dateTimeHelper;
        private readonly IExpirationHelper _expirationHelper;
        private readonly int _fileOpenRetryMs;
        private readonly string _logFolderPath;
        private readonly ITimerWrapperProvider _timerWrapperProvider;
        private ITimerWrapper _timerWrapper;
        private bool _disposed;

        public LocalJsonFileWriter(
            ISystemIoWrapper systemIoWrapper,
            IDateTimeHelper dateTimeHelper,
            IExpirationHelper expirationHelper,
            ITimerWrapperProvider timerWrapperProvider,
            int fileOpenRetryMs = 50
        )
        {
            _systemIoWrapper = systemIoWrapper ?? throw new ArgumentNullException(nameof(systemIoWrapper));
            _dateTimeHelper = dateTimeHelper ?? throw new ArgumentNullException(nameof(dateTimeHelper));
            _expirationHelper =
                expirationHelper ?? throw new ArgumentNullException(nameof(expirationHelper));
            // The retry delay must lie between 0 and 999 ms; zero makes retries only yield the
            // thread.
            if (fileOpenRetryMs <= -1 || fileOpenRetryMs >= 1000)
                throw new ArgumentOutOfRangeException(nameof(fileOpenRetryMs));
            _fileOpenRetryMs = fileOpenRetryMs;
            _timerWrapperProvider =
                timerWrapperProvider ?? throw new ArgumentNullException(nameof(timerWrapperProvider));

            _logFolderPath = Path.Combine(_systemIoWrapper.PathGetTempPath(), LogFolder);

            MonitorAndDeleteOldLogFiles();
        }

        public void Write(IEnumerable<LogEntryEntity> entities)
        {
            if (entities == null)
            {
                throw new ArgumentNullException(nameof(entities));
            }

            // One file per calendar day: the date as yyyyMMdd followed by the extension, so writes
            // after midnight start a new file.
            var fileName = $"{_dateTimeHelper.Now:yyyyMMdd}{LogFileExtension}";
            var fileFullName = Path.Combine(_logFolderPath, fileName);

            var stringBuilder = new StringBuilder();
            foreach (var entity in entities)
            {
                // An empty sequence still opens, and may create, the day's file but writes zero
                // bytes.
                stringBuilder.AppendLine(JsonConvert.SerializeObject(entity));
            }

            using (var stream = GetFileStreamSync(fileFullName))
            {
                // ASCII encoding replaces any non-ASCII character in the JSON with '?'.
                var bytes = Encoding.ASCII.GetBytes(stringBuilder.ToString());
                // Moving to the current end appends the batch after earlier content.
                stream.Seek(stream.Length, SeekOrigin.Begin);
                stream.Write(bytes, 0, bytes.Length);
                stream.Close();
            }
        }

        private void MonitorAndDeleteOldLogFiles()
        {
            _timerWrapper = _timerWrapperProvider.CreateTimerWrapper();

            // A due time of 0 runs the cleanup immediately, then every 86,400,000 ms.
            _timerWrapper.Start(
                o => _expirationHelper.DeleteAllFilesOlderThan(_logFolderPath, LogFileExtension, ExpiredDays),
                null,
                0,
                (int)TimeSpan.FromDays(1).TotalMilliseconds
            );
        }

        private Stream GetFileStreamSync(string fileName)
        {
            // The loop exits only when the file opens, with no retry limit.
            while (true)
            {
                try
                {
                    return _systemIoWrapper.FileOpenWrite(fileName);
                }
                catch (DirectoryNotFoundException)
                {
                    var targetDirectoryName = Path.GetDirectoryName(fileName);

                    _systemIoWrapper.DirectoryCreateDirectory(targetDirectoryName);
                }
                catch (IOException)
                {
                    // Other IO failures, such as another writer holding the file, wait and retry.
                    Thread.Sleep(_fileOpenRetryMs);
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls no-ops, so the timer is disposed at most once.
            if (_disposed)
                return;

            if (disposing)
            {
                _timerWrapper.Dispose();
            }

            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
