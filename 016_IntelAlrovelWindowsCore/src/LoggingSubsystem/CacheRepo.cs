/*
 * Keeps only the entities whose ShouldUpload returns true and puts them on a file-system queue;
 * reading drains that queue and returns whatever it held.
 */
using Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem
{
    public class CacheRepo<T> : IRepository<T> where T : UploadableEntity
    {
        private readonly IFileSystemQueue<T> _cache;

        /// <exception cref="ArgumentNullException" />
        public CacheRepo(IFileSystemQueue<T> logEntryEntities)
        {
            _cache = logEntryEntities ?? throw new ArgumentNullException(nameof(logEntryEntities));
        }

        /// <exception cref="ArgumentNullException" />
        public void Write(T entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            // An entity whose ShouldUpload returns false is dropped silently; nothing is stored
            // and no error is raised.
            if (entity.ShouldUpload())
            {
                _cache.Enqueue(entity);
            }
        }

        /// <exception cref="ArgumentNullException" />
        public void Write(IEnumerable<T> entities)
        {
            if (entities == null)
            {
                throw new ArgumentNullException(nameof(entities));
            }

            // Where is deferred, so ShouldUpload runs only as the queue enumerates the sequence,
            // not here.
            var uploadableEntities = entities.Where(entity => entity.ShouldUpload());
            _cache.Enqueue(uploadableEntities);
        }

        public IEnumerable<T> GetEntities()
        {
            // With FileSystemQueue as the queue, each file is deleted as it is read, so a second
            // call returns only entities written since the first.
            var entries = _cache.DequeueAll();
            return entries;
        }
    }
}
