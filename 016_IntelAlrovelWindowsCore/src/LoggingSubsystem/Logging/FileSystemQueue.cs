/*
 * Persists log entries as one JSON file per entry in a folder under the temp directory, split into
 * subfolders named after the current organization id, and reads them back. Each Enqueue or
 * DequeueAll first fetches the organization id from the runtime context. When the id differs from
 * the cached one, the OrgIdChanged handler moves files from the Guid.Empty folder into the new
 * organization's folder. DequeueAll reads, deletes and deserializes every file in the current
 * folder, skipping locked or malformed ones. Read-out and move each have their own monitor, taken
 * with TryEnter so that a second caller skips the work instead of waiting.
 */
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Utilities.Wrappers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    public class FileSystemQueue : IFileSystemQueue
    {
        /// <summary>
        /// Files are matched on this extension when the folder is listed, so only .json files are
        /// read back or moved.
        /// </summary>
        private const string FileExtension = "json";
        private readonly ISystemIoWrapper _systemIoWrapper;
        private readonly string _pathToStoreFiles;
        /// <summary>
        /// Set when the startup delete of the Guid.Empty folder failed; the move on organization
        /// change is then skipped for the lifetime of the instance.
        /// </summary>
        private readonly bool _flushedErrorOccurred;
        private readonly string _defaultLogPath;
        private readonly object _knownOrgIdFolderLock = new object();
        private readonly object _unknownOrgIdFolderLock = new object();
        private readonly ISafeFileOperations _safeFileOperations;
        private readonly ICoreRuntimeContextAdapter _coreRuntimeContextAdapter;
        /// <summary>
        /// Starts at Guid.Empty, so the first fetch of a non-empty organization id triggers a move
        /// out of the Guid.Empty folder.
        /// </summary>
        private Guid _ordId = Guid.Empty;

        private event EventHandler OrgIdChanged;
        // When the ordId gets changed this will move the log files
        private Guid OrgId
        {
            get => _ordId;

            set
            {
                // Raising the event only on a real change keeps each Enqueue from scanning the
                // Guid.Empty folder.
                if (value != _ordId)
                {
                    _ordId = value;
                    OrgIdChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Example: with temp path C:\Temp\ and cache folder Logs, this gives C:\Temp\Logs\
        /// followed by the organization guid and a backslash.
        /// </summary>
        private string PathToStoreFilesWithOrgId => $"{_pathToStoreFiles}{OrgId}\\";

        public FileSystemQueue(ISystemIoWrapper systemIoWrapper, ICoreRuntimeContextAdapter coreRuntimeContextAdapter, ISafeFileOperations safeFileOperations, ISafeDirectoryOperations safeDirectoryOperations, string cacheFolderName, bool flushTempDirectory)
        {
            _systemIoWrapper = systemIoWrapper ?? throw new ArgumentNullException(nameof(systemIoWrapper));
            _safeFileOperations = safeFileOperations ?? throw new ArgumentNullException(nameof(safeFileOperations));
            var safeIoWrapper = safeDirectoryOperations ?? throw new ArgumentNullException(nameof(safeDirectoryOperations));
            _coreRuntimeContextAdapter = coreRuntimeContextAdapter ?? throw new ArgumentNullException(nameof(coreRuntimeContextAdapter));
            if (string.IsNullOrWhiteSpace(cacheFolderName)) throw new ArgumentException(nameof(cacheFolderName));
            var folderName = cacheFolderName;
            var tempPath = _systemIoWrapper.PathGetTempPath();
            _pathToStoreFiles = $"{tempPath}{folderName}\\";
            // Subscribed before OrgId is first assigned, so the first change already moves files.
            OrgIdChanged += OnOrgIdChanged;

            // Entries written while the organization id is Guid.Empty land here, because
            // PathToStoreFilesWithOrgId then equals this path.
            _defaultLogPath = $"{_pathToStoreFiles}{Guid.Empty}\\";
            if (flushTempDirectory)
            {
                // A failed delete is recorded so that later moves out of this folder are
                // suppressed.
                _flushedErrorOccurred = !safeIoWrapper.TryDeleteDirectory(_defaultLogPath);
            }
        }

        public void Enqueue(LogEntryEntity logEntryEntity)
        {
            if (logEntryEntity == null)
            {
                throw new ArgumentNullException(nameof(logEntryEntity));
            }

            var fileContent = JsonConvert.SerializeObject(logEntryEntity);

            // Refreshing the id first can move the Guid.Empty files before this write, and it
            // decides which folder receives the new file.
            SetOrgId();
            // We always look in the knownOrgId folder because we know the current orgId
            var fileName = $"{PathToStoreFilesWithOrgId}\\{logEntryEntity.Id}.{FileExtension}";
            _safeFileOperations.WriteAllTextToFile(fileName, fileContent);
        }

        public void Enqueue(IEnumerable<LogEntryEntity> logEntryEntities)
        {
            if (logEntryEntities == null)
            {
                throw new ArgumentNullException(nameof(logEntryEntities));
            }

            // Entries are written concurrently, and each parallel call fetches the organization id
            // again.
            Parallel.ForEach(logEntryEntities, Enqueue);
        }

        public IEnumerable<LogEntryEntity> DequeueAll()
        {
            var returnList = new List<LogEntryEntity>();
            var lockTaken = false;

            SetOrgId();
            try
            {
                // TryEnter without a timeout returns at once; if another DequeueAll holds the
                // lock, this call returns an empty list instead of waiting.
                Monitor.TryEnter(_knownOrgIdFolderLock, ref lockTaken);
                if (lockTaken)
                {
                    foreach (var f in ProcessFilesInOneFolder(PathToStoreFilesWithOrgId))
                    {
                        returnList.Add(f);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_knownOrgIdFolderLock);
                }
            }

            return returnList;
        }

        private void SetOrgId()
        {
            OrgId = _coreRuntimeContextAdapter.GetOrganizationId();
        }

        private void OnOrgIdChanged(object sender, EventArgs e)
        {
            // After a failed startup flush, files in the Guid.Empty folder are left where they
            // are.
            if (_flushedErrorOccurred)
            {
                return;
            }

            var lockTaken = false;
            try
            {
                // If another thread is already moving files, this change skips the move, and the
                // remaining files stay in the Guid.Empty folder until a later change.
                Monitor.TryEnter(_unknownOrgIdFolderLock, ref lockTaken);
                if (lockTaken)
                {
                    // Captured once so that every file goes to the folder of the id that was just
                    // set.
                    var nameOfDestination = PathToStoreFilesWithOrgId;
                    foreach (var fileSource in GetFilesFromPath(_defaultLogPath))
                    {
                        _safeFileOperations.MoveFile(fileSource, nameOfDestination + _systemIoWrapper.PathGetFileName(fileSource), 10);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_unknownOrgIdFolderLock);
                }
            }
        }

        private List<LogEntryEntity> ProcessFilesInOneFolder(string path)
        {
            var returnList = new List<LogEntryEntity>();
            var localDirectory = GetFilesFromPath(path);
            foreach (var file in localDirectory)
            {
                string fileContents;
                try
                {
                    // The file is deleted right after it is read and before it is parsed, so a
                    // file that fails to parse is still removed and its entry is lost.
                    fileContents = _systemIoWrapper.FileReadAllText(file);
                    _systemIoWrapper.FileDelete(file);
                }
                catch (IOException)
                {
                    // if the file is in use continue to the next file
                    continue;
                }

                // Bad JSON skips only that file instead of failing the whole read-out.
                try
                {
                    // Deserialization goes through LogEntryEntity's JsonConstructor, which keeps
                    // the stored Id.
                    var dataEntity = JsonConvert.DeserializeObject<LogEntryEntity>(fileContents);
                    returnList.Add(dataEntity);
                }
                catch (Exception)
                {
                    // Continue on bad file
                }
            }

            return returnList;
        }

        private IEnumerable<string> GetFilesFromPath(string path)
        {
            IEnumerable<string> localDirectory;
            try
            {
                localDirectory = _systemIoWrapper.DirectoryEnumerateFileSystemEntries(path, $"*.{FileExtension}");
            }
            catch (DirectoryNotFoundException)
            {
                // A missing folder, such as one for an organization with nothing queued yet, reads
                // as empty.
                localDirectory = new List<string>();
            }

            return localDirectory;
        }
    }
}
