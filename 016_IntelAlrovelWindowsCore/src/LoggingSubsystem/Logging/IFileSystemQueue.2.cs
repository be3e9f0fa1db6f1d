using System.Collections.Generic;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    /// <summary>
    /// An interface of a file based queue.
    /// </summary>
    /// <typeparam name="T">An entity type.</typeparam>
    public interface IFileSystemQueue<T> where T : Entity
    {
        /// <summary>
        /// Enqueue a single log entry entity.
        /// </summary>
        /// <param name="logEntryEntity">The log entry to log.</param>
        /// <exception cref="ArgumentNullException" />
        void Enqueue(T logEntryEntity);


        /// <summary>
        /// Enqueue multiple log entry entities.
        /// </summary>
        /// <param name="logEntryEntities">The entities to log.</param>
        /// <exception cref="ArgumentNullException" />
        void Enqueue(IEnumerable<T> logEntryEntities);

        /// <summary>
        /// Dequeue all the available Entities.
        /// </summary>
        /// <returns>List of all available Entities</returns>
        IEnumerable<T> DequeueAll();
    }
}
