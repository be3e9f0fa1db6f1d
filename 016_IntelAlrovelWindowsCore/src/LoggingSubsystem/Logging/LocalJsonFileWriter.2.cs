/*
 * Appends entities as JSON lines to a per-day log file in a folder under the system temp path, and
 * clears old log files on a timer. The constructor checks its dependencies, builds the folder path
 * and starts the cleanup timer. Write serializes each entity to one line, opens the day's file
 * through GetFileStreamSync and appends the bytes at the end. GetFileStreamSync keeps retrying
 * until the open succeeds. Dispose releases the timer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Intel.Alrovel.Utilities.Wrappers;
using Intel.Alrovel.Utilities.Helper;
using System.IO;
using System.Threading;
using Newtonsoft.Json;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    public class LocalJsonFileWriter<TEntity> : IDisposable where TEntity: Entity
    {
        /// <summary>
        /// This is both the daily file-name suffix and the filter the cleanup uses to choose which
        /// files to delete.
        /// </summary>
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

        public LocalJsonFileWriter(ISystemIoWrapper systemIoWrapper,
            IDateTimeHelper dateTimeHelper,
            IExpirationHelper expirationHelper,
            ITimerWrapperProvider timerWrapperProvider,
            string folderName,
            int fileOpenRetryMs = 50)
        {
            _systemIoWrapper = systemIoWrapper ?? throw new ArgumentNullException(nameof(systemIoWrapper));
            _dateTimeHelper = dateTimeHelper ?? throw new ArgumentNullException(nameof(dateTimeHelper));
            _expirationHelper = expirationHelper ?? throw new ArgumentNullException(nameof(expirationHelper));

            // Accepts 0 to 999 ms; a value of 0 makes each retry wait only a Sleep(0).
            if (fileOpenRetryMs <= -1 || fileOpenRetryMs >= 1000)
                throw new System.ArgumentOutOfRangeException(nameof(fileOpenRetryMs));

            _fileOpenRetryMs = fileOpenRetryMs;
            _timerWrapperProvider = timerWrapperProvider ?? throw new ArgumentNullException(nameof(timerWrapperProvider));
            _logFolderPath = Path.Combine(_systemIoWrapper.PathGetTempPath(), folderName ?? throw new ArgumentNullException(nameof(folderName)));

            MonitorAndDeleteOldLogFiles();
        }

        public void Write(IEnumerable<TEntity> entities)
        {
            if (entities == null)
            {
                throw new ArgumentNullException(nameof(entities));
            }

            // The name comes from the current day, so all writes on one day share a file and a new
            // file starts when the helper's date changes.
            string fileName = $"{_dateTimeHelper.Now:yyyyMMdd}{LogFileExtension}";
            string jsonLogPath = Path.Combine(_logFolderPath, fileName);

            var builder = new StringBuilder();
            foreach (TEntity entity in entities)
            {
                builder.AppendLine(JsonConvert.SerializeObject(entity));
            }

            using (Stream fileStream = GetFileStreamSync(jsonLogPath))
            {
                byte[] buffer = Encoding.ASCII.GetBytes(builder.ToString());
                // Seeking to the current length makes each write append after earlier lines rather
                // than overwrite them.
                fileStream.Seek(fileStream.Length, SeekOrigin.Begin);
                fileStream.Write(buffer, 0, buffer.Length);
                fileStream.Close();
            }
        }
        private void MonitorAndDeleteOldLogFiles()
        {
            _timerWrapper = _timerWrapperProvider.CreateTimerWrapper();
            // The last argument is 24 * 60 * 60 * 1000 = 86,400,000 ms, one day; each run deletes
            // matching files older than ExpiredDays (7).
            _timerWrapper.Start(o => _expirationHelper.DeleteAllFilesOlderThan(_logFolderPath, LogFileExtension, ExpiredDays), null, 0, 24 * 60 * 60 * 1000);
        }

        private Stream GetFileStreamSync(string fileName)
        {
            Stream file;

            while (true)
            {
                try
                {
                    file = _systemIoWrapper.FileOpenWrite(fileName);
                }
                catch (DirectoryNotFoundException)
                {
                    // A missing folder is created and the open tried again; this catch must come
                    // before the IOException one because DirectoryNotFoundException derives from
                    // IOException.
                    string directoryName = Path.GetDirectoryName(fileName);
                    _systemIoWrapper.DirectoryCreateDirectory(directoryName);
                    continue;
                }
                catch (IOException)
                {
                    // Any other I/O error waits and retries with no limit on attempts, so Write
                    // blocks until the open succeeds.
                    Thread.Sleep(_fileOpenRetryMs);
                    continue;
                }

                break;
            }

            return file;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;

            if (disposing)
            {
                // The constructor always creates the timer, so it is set here; this releases the
                // daily cleanup timer.
                _timerWrapper.Dispose();
            }

            _disposed = true;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
