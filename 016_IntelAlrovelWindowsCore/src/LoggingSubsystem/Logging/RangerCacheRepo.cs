/*
 * Filters log entries down to errors and warnings and queues those in a file-system queue;
 * GetEntities returns whatever the queue's DequeueAll yields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Intel.Alrovel.Common.Logging;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    public class RangerCacheRepo : IRepository<LogEntryEntity>
    {
        private readonly IFileSystemQueue<LogEntryEntity> _cache;

        public RangerCacheRepo(IFileSystemQueue<LogEntryEntity> logEntryEntities)
        {
            _cache = logEntryEntities ?? throw new ArgumentNullException(nameof(logEntryEntities));
        }

        public void Write(LogEntryEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            if (ShouldUpload(entity))
            {
                _cache.Enqueue(entity);
            }
        }

        public void Write(IEnumerable<LogEntryEntity> entities)
        {
            if (entities == null)
            {
                throw new ArgumentNullException(nameof(entities));
            }

            // Where is lazy, so the filter runs only as the queue enumerates the sequence.
            var filteredEntities = entities.Where(ShouldUpload);
            _cache.Enqueue(filteredEntities);
        }

        private bool ShouldUpload(LogEntryEntity entity)
        {
            // All other severities are dropped without an error.
            return entity.Severity == LogLevel.Error || entity.Severity == LogLevel.Warning;
        }

        public IEnumerable<LogEntryEntity> GetEntities()
        {
            var returnList = _cache.DequeueAll();

            return returnList;
        }
    }
}
