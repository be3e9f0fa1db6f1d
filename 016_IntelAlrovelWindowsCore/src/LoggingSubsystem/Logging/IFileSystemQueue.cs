using System.Collections.Generic;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    /// <summary>
    /// Defines an interface that will be responsible for storing and retrieving <see cref="LogEntryEntity" /> logs in the
    /// file system.
    /// </summary>
    public interface IFileSystemQueue
    {
        /// <summary>
        /// Enqueues a <param name="logEntryEntity"></param> item to the queue.
        /// </summary>
        /// <param name="logEntryEntity">A <see cref="LogEntryEntity" /> entity.</param>
        void Enqueue(LogEntryEntity logEntryEntity);

        /// <summary>
        /// Enqueues a batch of <param name="logEntryEntities"></param> items to the queue.
        /// </summary>
        /// <param name="logEntryEntities">A batch of <see cref="LogEntryEntity" /> entities.</param>
        void Enqueue(IEnumerable<LogEntryEntity> logEntryEntities);

        /// <summary>
        /// Dequeues all the available <see cref="LogEntryEntity" /> items in each file created locally.
        /// </summary>
        /// <returns></returns>
        IEnumerable<LogEntryEntity> DequeueAll();
    }
}
