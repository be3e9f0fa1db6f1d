/*
 * Write-only repository that forwards log entries to a batch processor, with one Enqueue per
 * entry. Unlike LocalJsonFileRepo, the collection overload enqueues sequentially and keeps the
 * order.
 */
using Intel.Alrovel.Windows.Core.LoggingSubsystem.Concurrent;
using System;
using System.Collections.Generic;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    public class SqliteCacheRepo : IWriteOnlyRepository<LogEntryEntity>
    {
        private readonly IBatchProcessor<LogEntryEntity> _batchProcessor;

        public SqliteCacheRepo(IBatchProcessor<LogEntryEntity> batchProcessor)
        {
            _batchProcessor = batchProcessor ?? throw new ArgumentNullException(nameof(batchProcessor));
        }

        public void Write(LogEntryEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            _batchProcessor.Enqueue(entity);
        }

        public void Write(IEnumerable<LogEntryEntity> entities)
        {
            if (entities == null)
            {
                throw new ArgumentNullException(nameof(entities));
            }

            // Elements are not null-checked here; each one goes straight to Enqueue.
            foreach (var entity in entities)
            {
                _batchProcessor.Enqueue(entity);
            }
        }
    }
}
