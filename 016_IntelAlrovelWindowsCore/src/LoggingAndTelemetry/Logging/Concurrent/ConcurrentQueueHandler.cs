using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Intel.Alrovel.Windows.Core.Extensions;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Logging.Concurrent
{
    /// <summary>
    ///     Handles <see cref="ConcurrentQueue{T}" /> dequeuing thread.
    /// </summary>
    /// <typeparam name="T">Object Type</typeparam>
    public class ConcurrentQueueHandler<T> : IConcurrentQueueHandler<T>, IDisposable
    {
        private readonly ConcurrentQueue<T> _queue;
        private readonly SemaphoreSlim _semaphore;
        private readonly int _batchSize;
        private readonly int _timeout;
        /// <summary>
        ///     Initializes a new instance of the <see cref="ConcurrentQueueHandler{T}" /> class.
        /// </summary>
        /// <param name="batchSize">Number of object to be dequeue at same time.</param>
        /// <param name="timeout">Timeout to wait until the dequeue thread is awake.</param>
        public ConcurrentQueueHandler(int batchSize, int timeout)
        {
            _queue = new ConcurrentQueue<T>();
            // Starts at zero, so the worker sleeps until CheckLimit or Dispose releases it, or the
            // timeout passes.
            _semaphore = new SemaphoreSlim(0);
            _timeout = timeout;
            _batchSize = batchSize;
        }


        /// <summary>
        ///     Enqueue messages in <see cref="ConcurrentQueue{T}" />.
        /// </summary>
        /// <param name="message">Message to queue.</param>
        public void Add(T message)
        {
            _queue.Enqueue(message);

            // Below the batch size no signal is sent; those items wait for the worker's timeout.
            CheckLimit();
        }

        /// <summary>
        ///     Begins the dequeue process.
        /// </summary>
        /// <param name="callback">An action that receives a only one event object to process once.</param>
        /// <param name="cancellationToken">A token to listen for cancellation requests</param>
        public Task Start(Action<T> callback, CancellationToken cancellationToken)
        {
            try
            {
                // Runs inside Cancel on the cancelling thread and drains whatever the loop has not
                // taken yet.
                cancellationToken.Register(() => FullDequeue(callback));

                while(true)
                {
                    // Checked on each pass, so the loop ends within about one timeout of
                    // cancellation.
                    if(cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    if(!_queue.IsEmpty)
                    {
                        try
                        {
                            PartialDequeue(callback);
                        }
                        catch(Exception)
                        {
                            // A failing callback loses only its own item; the loop goes on with
                            // the rest of the queue.
                        }
                    }
                    else
                    {
                        // Returns on a release or after _timeout milliseconds; either way the loop
                        // re-checks cancellation and the queue.
                        _semaphore.Wait(_timeout);
                    }
                }
            }
            catch(ThreadAbortException)
            {
                // An aborted thread still hands the remaining items to the callback.
                FullDequeue(callback);
            }
            catch
            {
                //ignored because we dont want to raise up the exception
            }

            return Task.CompletedTask;
        }

        /// <summary>
        ///     Begins the dequeue process.
        /// </summary>
        /// <param name="callback">An action that receives a collection of objects to process in batch.</param>
        /// <param name="cancellationToken">A token to listen for cancellation requests</param>
        /// <returns>Processing Task</returns>
        public Task Start(Action<IEnumerable<T>> callback, CancellationToken cancellationToken)
        {
            try
            {
                // Same drain-on-cancel as the single-item overload, but the remainder reaches the
                // callback as one collection.
                cancellationToken.Register(
                                           () =>
                                           {
                                               var result=_queue.Dequeue();
                                               callback?.Invoke(result);
                                           });

                while(true)
                {
                    if(cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    if (!_queue.IsEmpty)
                    {
                        var dequeued = _queue.Dequeue (_batchSize);
                        try
                        {
                            callback?.Invoke (dequeued);
                        }
                        catch(Exception)
                        {
                            // A failing callback loses only its own batch; the loop goes on with
                            // the rest of the queue.
                        }
                    }
                    else
                    {                        
                        _semaphore.Wait(_timeout);
                    }
                }



                return Task.CompletedTask;
            }
            catch(ThreadAbortException)
            {
                var result = _queue.Dequeue();
                callback?.Invoke(result);

                return Task.CompletedTask;
            }
            catch
            {
                // Any other exception ends the loop without rethrowing, and the caller still gets
                // a completed task.
                return Task.CompletedTask;
            }
        }

        private void FullDequeue(Action<T> callback)
        {
            foreach(var item in _queue.Dequeue())
            {
                callback?.Invoke(item);
            }
        }


        private void PartialDequeue (Action<T> callback)
        {
            foreach(var item in _queue.Dequeue(_batchSize))
            {
                callback?.Invoke(item);
            }
        }

        private void CheckLimit()
        {
            // Releases once per Add while the count is at or above the limit, so several releases
            // can build up.
            if(_queue.Count >= _batchSize)
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        ///     Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        ///     <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only
        ///     unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Released before disposal so a worker blocked in Wait wakes up; a disposed semaphore
            // can no longer be released.
            _semaphore.Release();
            if (disposing)
            {
                _semaphore.Dispose();
            }
        }
    }
}
