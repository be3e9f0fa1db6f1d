/*
 * Disposable queue: producers call Add, and Start runs a task that hands items to a callback,
 * either one at a time or as batches, with a cancellation token.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Logging.Concurrent
{
    public interface IConcurrentQueueHandler<T> : IDisposable
    {
        void Add(T message);
        Task Start(Action<T> callback, CancellationToken cancellationToken);
        Task Start(Action<IEnumerable<T>> callback, CancellationToken cancellationToken);
    }
}
