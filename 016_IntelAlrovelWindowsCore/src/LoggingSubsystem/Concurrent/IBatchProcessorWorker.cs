using System;
using System.Threading;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Concurrent
{
    /// <summary>
    /// Defines a process worker interface.
    /// </summary>
    public interface IBatchProcessorWorker
    {
        /// <summary>
        /// Notifies that the entire IBatchProcessor has been processed.
        /// </summary>
        event EventHandler<BatchProcessedEventArgs> DequeueCompleteHandler;

        /// <summary>
        /// Processes a batch of items from the list.
        /// This method is not thread-safe.
        /// </summary>
        void ProcessOne();

        /// <summary>
        /// Dequeues each item in the queue every X seconds (where X is some predetermined interval).
        /// It then calls <see cref="ProcessOne" /> with the content it has dequeued.
        /// If the <paramref name="cancellationToken" /> is signaled it will break and return control to the caller.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token to stop the dequeue loop.</param>
        void Dequeue(CancellationToken cancellationToken);
    }
}
