using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Concurrent
{
    /// <summary>
    /// Raises DequeueCompleteHandler each time ProcessOne is called, polling every millisecond on
    /// the thread that runs Dequeue.
    /// </summary>
    public class BatchProcessorWorker : IBatchProcessorWorker
    {
        private bool _shouldBlock = true;

        public event EventHandler<BatchProcessedEventArgs> DequeueCompleteHandler;

        public void ProcessOne()
        {
            // Several calls made before the loop notices them collapse into a single event.
            _shouldBlock = false;
        }

        public void Dequeue(CancellationToken cancellationToken)
        {
            try
            {
                // Cancellation raises a ThreadCancel event through this registration, separately
                // from the loop exiting.
                cancellationToken.Register(() =>
                {
                    DequeueCompleteHandler?.Invoke(this, new BatchProcessedEventArgs(BatchProcessReason.ThreadCancel));
                });

                while (!cancellationToken.IsCancellationRequested)
                {
                    while (_shouldBlock && !cancellationToken.IsCancellationRequested)
                    {
                        Thread.Sleep(1);
                        // for tight while loop
                    }

                    if (!_shouldBlock)
                    {
                        // The flag is reset before the handler runs, so a ProcessOne call made
                        // during the handler triggers another round.
                        _shouldBlock = true;
                        try
                        {
                            DequeueCompleteHandler?.Invoke(this, new BatchProcessedEventArgs(BatchProcessReason.Normal));
                        }
                        catch (Exception)
                        {
                            // A failing round loses only its own batch; the loop goes on with
                            // later rounds.
                        }
                    }
                }
            }
            // Distinguish between different causes of thread ending for future debugging
            // This catch will never get hit because the thread is canceled, instead of aborted
            catch (ThreadAbortException)
            {
                DequeueCompleteHandler?.Invoke(this, new BatchProcessedEventArgs(BatchProcessReason.ThreadAbort));
            }
            catch
            {
                // unknown error occurred
            }
        }
    }
}
