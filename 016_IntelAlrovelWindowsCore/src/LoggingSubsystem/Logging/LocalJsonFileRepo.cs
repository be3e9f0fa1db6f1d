/*
 * Write-only repository that hands each log entry to an injected batch processor instead of
 * storing it itself. The collection overload enqueues entries in parallel, so their order is not
 * kept.
 */
using Intel.Alrovel.Windows.Core.LoggingSubsystem.Concurrent;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    public class LocalJsonFileRepo : IWriteOnlyRepository<LogEntryEntity>
    {
        private readonly IBatchProcessor<LogEntryEntity> _logEntryProcessor;

        public LocalJsonFileRepo(IBatchProcessor<LogEntryEntity> logEntryProcessor)
        {
            _logEntryProcessor = logEntryProcessor ?? throw new ArgumentNullException(nameof(logEntryProcessor));
        }

        public void Write(LogEntryEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            _logEntryProcessor.Enqueue(entity);
        }

        public void Write(IEnumerable<LogEntryEntity> entities)
        {
            if (entities == null)
            {
                throw new ArgumentNullException(nameof(entities));
            }

            // A null element throws inside Parallel.ForEach, which reaches the caller as an
            // AggregateException rather than ArgumentNullException.
            Parallel.ForEach(entities, Write);
        }
    }
}
