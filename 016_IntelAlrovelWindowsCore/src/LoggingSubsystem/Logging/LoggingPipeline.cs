using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Utilities.Wrappers;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry;
using Intel.Alrovel.Windows.Core.LoggingSubsystem.Concurrent;
using Intel.Alrovel.Windows.Core.Utils;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    /// <summary>
    /// Joins the logging parts of one process. The module logger writes the text log and, through
    /// one repository handler, the SQLite store and the daily JSON file (each batched on its own
    /// worker thread) and the upload cache, which the uploader sends to the server at the pace the
    /// runtime context polls it.
    /// </summary>
    public sealed class LoggingPipeline : IDisposable
    {
        private const int BatchSize = 1000;
        private const int BatchTimeout = 1000;
        private static readonly object Sync = new object();
        private static LoggingPipeline _current;
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private readonly List<Thread> _workerThreads = new List<Thread>();
        private readonly LocalJsonFileWriter<LogEntryEntity> _jsonFileWriter;
        private readonly ITimerWrapper _uploadTimer;

        /// <summary>
        /// The pipeline of this process, over the temp folder, the shared SQLite store and the
        /// context's server connection.
        /// </summary>
        public static LoggingPipeline Current
        {
            get
            {
                lock (Sync)
                {
                    return _current ?? (_current = new LoggingPipeline(new SystemIoWrapper(), SqLitePlugin.Instance,
                               CoreRuntimeContextAdapterProvider.ForCurrentApplication(),
                               () => CoreRuntimeContextAdapterProvider.CurrentContext()?.RangerService));
                }
            }
        }

        public LoggingPipeline(ISystemIoWrapper systemIoWrapper, ISqLitePluginForModuleLoggingManager sqLitePlugin,
            ICoreRuntimeContextAdapter coreRuntimeContextAdapter, Func<IRangerService> rangerService)
        {
            var dateTimeHelper = new DateTimeHelper();
            var expirationHelper = new ExpirationHelper();
            var sqliteLogWriter = new SqliteLogWriter(sqLitePlugin);
            _jsonFileWriter = new LocalJsonFileWriter<LogEntryEntity>(systemIoWrapper, dateTimeHelper, expirationHelper,
                new TimerWrapperProvider(), LoggingFolderNameConstants.LogFolderName);
            var cacheFolderName = ApplicationIdentifier.GetApplicationType() == ApplicationType.Hub
                ? CacheFolderNameConstants.HubFolderName
                : CacheFolderNameConstants.ClientFolderName;
            var rangerCache = new RangerCacheRepo(new FileSystemQueue<LogEntryEntity>(systemIoWrapper, coreRuntimeContextAdapter,
                new SafeFileOperations(), new SafeDirectoryOperations(), cacheFolderName, true));

            var repositories = new RepositoryHandler<IWriteOnlyRepository<LogEntryEntity>, LogEntryEntity>();
            repositories.AddRepository(new SqliteCacheRepo(StartBatchProcessor(sqliteLogWriter.InsertIntoSqlite, dateTimeHelper)))
                .AddRepository(new LocalJsonFileRepo<LogEntryEntity>(StartBatchProcessor(_jsonFileWriter.Write, dateTimeHelper)))
                .AddRepository(rangerCache);
            var filePlugin = new FilePlugin(systemIoWrapper,
                Path.Combine(systemIoWrapper.PathGetTempPath(), LoggingFolderNameConstants.LogFolderName), LogLevel.Info);
            ModuleLoggingManager = new ModuleLoggingManager(filePlugin, repositories, dateTimeHelper);

            var rangerUploader = new RangerUploader(new Network(), rangerCache, expirationHelper);
            RangerUploader = rangerUploader;
            _uploadTimer = new TimerWrapperProvider().CreateTimerWrapper();
            _uploadTimer.Start(state =>
            {
                var service = rangerService();
                if (service != null)
                {
                    rangerUploader.UploadLogs(service);
                }
            }, null, CoreRuntimeContext.LoadServerConfigurationInterval, CoreRuntimeContext.LoadServerConfigurationInterval);
        }

        public ModuleLoggingManager ModuleLoggingManager { get; }

        public IRangerUploader RangerUploader { get; }

        private IBatchProcessor<LogEntryEntity> StartBatchProcessor(Action<IEnumerable<LogEntryEntity>> callback, IDateTimeHelper dateTimeHelper)
        {
            var worker = new BatchProcessorWorker();
            var batchProcessor = new BatchProcessor<LogEntryEntity>(BatchSize, BatchTimeout, callback, worker, dateTimeHelper);
            var thread = ThreadManager.Instance.CreateThread(() => worker.Dequeue(_cancellationTokenSource.Token),
                nameof(LoggingPipeline) + " - BatchProcessorWorker Thread");
            _workerThreads.Add(thread);
            thread.Start();
            return batchProcessor;
        }

        /// <summary>
        /// Stops the upload timer and the workers; each worker first writes what is still queued.
        /// </summary>
        public void Dispose()
        {
            _uploadTimer.Dispose();
            _cancellationTokenSource.Cancel();
            foreach (var thread in _workerThreads)
            {
                thread.Join();
            }
            _jsonFileWriter.Dispose();
        }
    }
}
