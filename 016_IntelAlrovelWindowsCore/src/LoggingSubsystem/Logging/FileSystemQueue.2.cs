/*
 * Stores each entity as a JSON file named after its Id in temp\<cacheFolderName>\<organization
 * id>\, and DequeueAll reads and deletes every such file for the current organization. Every
 * Enqueue and DequeueAll first refreshes the organization id from the runtime context. When the id
 * changes, the setter raises a private event whose handler moves the files in the empty-Guid
 * folder into the new organization's folder. The constructor can delete the empty-Guid folder
 * first; if that deletion fails, those moves are turned off. Two locks are taken with TryEnter, so
 * a caller that finds one held skips its work rather than waiting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Utilities.Wrappers;
using Newtonsoft.Json;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    public class FileSystemQueue<T> : IFileSystemQueue<T> where T : Entity
    {
        /// <summary>
        /// Used both to name written files and as the search pattern when listing, so only "*.json"
        /// files are read or moved.
        /// </summary>
        private const string FileExtension = "json";
        private readonly ISystemIoWrapper _systemIoWrapper;
        private readonly string _pathToStoreFiles;
        /// <summary>
        /// True only when a flush was requested and deleting the empty-Guid folder failed;
        /// OnOrgIdChanged then skips moving files.
        /// </summary>
        private readonly bool _flushedErrorOccurred;
        private readonly string _defaultLogPath;
        private readonly object _knownOrgIdFolderLock = new object();
        private readonly object _unknownOrgIdFolderLock = new object();
        private readonly ISafeFileOperations _safeFileOperations;
        /// <summary>
        /// Starts as Guid.Empty, so the first refresh that returns a real id raises OrgIdChanged;
        /// while the context returns Guid.Empty, files stay in the default folder.
        /// </summary>
        private Guid _ordId = Guid.Empty;
        private readonly ICoreRuntimeContextAdapter _coreRuntimeContextAdapter;

        /// <exception cref="ArgumentNullException"/>
        public FileSystemQueue(ISystemIoWrapper systemIoWrapper, ICoreRuntimeContextAdapter coreRuntimeContextAdapter,
            ISafeFileOperations safeFileOperations, ISafeDirectoryOperations safeDirectoryOperations, string cacheFolderName, bool flushTempDirectory)
        {
            _systemIoWrapper = systemIoWrapper ?? throw new ArgumentNullException(nameof(systemIoWrapper));
            _safeFileOperations = safeFileOperations ?? throw new ArgumentNullException(nameof(safeFileOperations));
            var directoryOperations = safeDirectoryOperations ?? throw new ArgumentNullException(nameof(safeDirectoryOperations));
            _coreRuntimeContextAdapter = coreRuntimeContextAdapter ?? throw new ArgumentNullException(nameof(coreRuntimeContextAdapter));

            // Throws ArgumentException whose message is the parameter name, for null, empty or
            // whitespace-only names.
            if (string.IsNullOrWhiteSpace(cacheFolderName)) throw new ArgumentException(nameof(cacheFolderName));

            var folder = cacheFolderName;

            var temp = _systemIoWrapper.PathGetTempPath();
            _pathToStoreFiles = Path.Combine(temp, folder);
            OrgIdChanged += OnOrgIdChanged;
            // Folder for records of the unknown organisation, e.g.
            // temp\AlrovelLog\00000000-0000-0000-0000-000000000000\.
            _defaultLogPath = Path.Combine(_pathToStoreFiles, Guid.Empty.ToString());
            if (flushTempDirectory)
            {
                // Only the empty-Guid folder is deleted; folders of known organizations are left
                // as they are.
                _flushedErrorOccurred = !directoryOperations.TryDeleteDirectory(_defaultLogPath);
            }
        }

        private event EventHandler OrgIdChanged;

        private Guid OrgId
        {
            get => _ordId;
            set
            {
                // The event fires only on a real change, so repeated refreshes with the same id do
                // not repeat the move.
                if (value != _ordId)
                {
                    _ordId = value;
                    // Handlers run synchronously inside the setter, so the move into the new
                    // folder finishes before the caller writes or reads.
                    OrgIdChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Recomputed from OrgId on every access rather than cached, so it follows the latest
        /// refresh.
        /// </summary>
        private string PathToStoreFilesWithOrgId => Path.Combine(_pathToStoreFiles, OrgId.ToString());

        /// <exception cref="ArgumentNullException"/>
        public void Enqueue(T logEntryEntity)
        {
            if (logEntryEntity == null)
            {
                throw new ArgumentNullException(nameof(logEntryEntity));
            }

            var json = JsonConvert.SerializeObject(logEntryEntity);
            SetOrgId();
            // For example, an entity with Id X is written to
            // temp\<cacheFolderName>\<orgId>\X.json.
            var fullPathToFile = Path.Combine(PathToStoreFilesWithOrgId, $"{logEntryEntity.Id}.{FileExtension}");
            _safeFileOperations.WriteAllTextToFile(fullPathToFile, json);
        }

        /// <exception cref="ArgumentNullException"/>
        public void Enqueue(IEnumerable<T> logEntryEntities)
        {
            if (logEntryEntities == null)
            {
                throw new ArgumentNullException(nameof(logEntryEntities));
            }
            // Each item goes through the single-entity overload, so the organization id is
            // refreshed per item; a null item throws, and Parallel.ForEach surfaces that as an
            // AggregateException.
            _ = Parallel.ForEach(logEntryEntities, Enqueue);
        }

        /// <returns>List of all available Entities</returns>
        public IEnumerable<T> DequeueAll()
        {
            var entries = new List<T>();
            var lockAcquired = false;
            // Refreshing first moves any pending empty-Guid files into the folder that is about to
            // be read.
            SetOrgId();
            try
            {
                // TryEnter without a timeout returns at once; if another DequeueAll holds the
                // lock, this call returns an empty list instead of reading the same files.
                Monitor.TryEnter(_knownOrgIdFolderLock, ref lockAcquired);
                if (lockAcquired)
                {
                    entries.AddRange(ProcessFilesInOneFolder(PathToStoreFilesWithOrgId));
                }
            }
            finally
            {
                if (lockAcquired)
                {
                    Monitor.Exit(_knownOrgIdFolderLock);
                }
            }
            return entries;
        }

        private void SetOrgId()
        {
            OrgId = _coreRuntimeContextAdapter.GetOrganizationId();
        }

        private void OnOrgIdChanged(object sender, EventArgs e)
        {
            if (_flushedErrorOccurred)
            {
                return;
            }

            var lockAcquired = false;

            try
            {
                // A change that arrives while another move holds this lock skips its own move.
                Monitor.TryEnter(_unknownOrgIdFolderLock, ref lockAcquired);
                if (lockAcquired)
                {
                    // Read after OrgId was assigned, so this is the new organization's folder.
                    var defaultLogFilesPath = PathToStoreFilesWithOrgId;
                    var filesToMove = GetFilesFromPath(_defaultLogPath);
                    foreach (var filePath in filesToMove)
                    {
                        var fileName = Path.Combine(defaultLogFilesPath, _systemIoWrapper.PathGetFileName(filePath));
                        _safeFileOperations.MoveFile(filePath, fileName, 10);
                    }
                }
            }
            finally
            {
                if (lockAcquired)
                {
                    Monitor.Exit(_unknownOrgIdFolderLock);
                }
            }
        }

        private List<T> ProcessFilesInOneFolder(string path)
        {
            var entries = new List<T>();
            var filePaths = GetFilesFromPath(path);
            foreach (var filePath in filePaths)
            {
                string json;
                try
                {
                    json = _systemIoWrapper.FileReadAllText(filePath);
                    // Delete follows the read; if either throws IOException the entity is not
                    // returned, and a file whose delete failed stays for a later call.
                    _systemIoWrapper.FileDelete(filePath);
                }
                catch (IOException)
                {
                    // File might in Hidden or Readonly state - IOException is received when 
                    // File.Delete() is untrue,also File.Read() is untrue - skip this.
                    continue;
                }

                try
                {
                    // The file is already deleted here, so JSON that cannot be deserialized is
                    // dropped for good.
                    var logEntryEntity = JsonConvert.DeserializeObject<T>(json);
                    entries.Add(logEntryEntity);
                }
                catch (Exception)
                {
                    //ignore deserialization error and skip it! Can't log to the cache repo!
                }
            }
            return entries;
        }

        private IEnumerable<string> GetFilesFromPath(string path)
        {
            IEnumerable<string> filePaths;
            try
            {
                // A missing folder yields an empty list; other exceptions from the listing reach
                // the caller.
                filePaths = _systemIoWrapper.DirectoryEnumerateFileSystemEntries(path, $"*.{FileExtension}");
            }
            catch (DirectoryNotFoundException)
            {
                filePaths = new List<string>();
            }

            return filePaths;
        }
    }
}
