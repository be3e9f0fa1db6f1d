/*
 * Forwards entities to a batch processor, which does the writing; this class only checks
 * arguments. A collection is split into single Write calls run through Parallel.ForEach, so items
 * reach the processor in no guaranteed order.
 */
using Intel.Alrovel.Windows.Core.LoggingSubsystem.Concurrent;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    public class LocalJsonFileRepo<TEntity> : IWriteOnlyRepository<TEntity> where TEntity : Entity
    {
        private readonly IBatchProcessor<TEntity> _logEntryProcessor;

        /// <exception cref="ArgumentNullException"/>
        public LocalJsonFileRepo(IBatchProcessor<TEntity> logEntryProcessor)
        {
            _logEntryProcessor = logEntryProcessor ?? throw new ArgumentNullException(nameof(logEntryProcessor));
        }

        public void Write(TEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }
            // Returns once the entity is queued on the processor; this class does not wait for or
            // check the write.
            _logEntryProcessor.Enqueue(entity);
        }

        public void Write(IEnumerable<TEntity> entities)
        {
            if (entities == null)
            {
                throw new ArgumentNullException(nameof(entities));
            }

            // A null item makes the single Write throw, which Parallel.ForEach surfaces as an
            // AggregateException.
            _ = Parallel.ForEach(entities, Write);
        }
    }
}
