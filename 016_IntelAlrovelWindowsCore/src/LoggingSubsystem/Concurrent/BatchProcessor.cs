using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.Extensions;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Concurrent
{
    /// <summary>
    /// Collects items and hands them to the callback in batches, either when the queue holds at
    /// least the batch size or when the timeout has passed since the last processing.
    /// </summary>
    public class BatchProcessor<T> : IBatchProcessor<T>
    {
        private readonly ConcurrentQueue<T> _queue;

        private readonly int _batchSize;

        private readonly Action<IEnumerable<T>> _callback;

        private bool _batchSizeReached;

        private bool _timeoutReached;

        private readonly TimeSpan _timeoutTimeSpan;

        private DateTime _lastTimeQueueProcessed;

        private readonly IBatchProcessorWorker _batchProcessorThread;

        private readonly IDateTimeHelper _dateTimeHelper;

        private readonly System.Threading.Timer _idleTimer;

        public BatchProcessor(int batchSize, int timeout, Action<IEnumerable<T>> callback, IBatchProcessorWorker batchProcessorThread, IDateTimeHelper dateTimeHelper)
        {
            _dateTimeHelper = dateTimeHelper ?? throw new ArgumentNullException(nameof(dateTimeHelper));

            _batchProcessorThread = batchProcessorThread ?? throw new ArgumentNullException(nameof(batchProcessorThread));

            if (batchSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(batchSize));
            }

            if (timeout < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(timeout));
            }

            _queue = new ConcurrentQueue<T>();
            _callback = callback ?? throw new ArgumentNullException(nameof(callback));
            _batchSize = batchSize;
            _batchSizeReached = false;
            _timeoutReached = false;
            // The timeout is in milliseconds; zero means every enqueue after the clock moves on
            // triggers processing.
            _timeoutTimeSpan = new TimeSpan(0, 0, 0, 0, timeout);

            _batchProcessorThread.DequeueCompleteHandler += OnDequeueCompleteHandler;
            // Starting the clock here means the first timeout is measured from construction, not
            // from the first enqueue.
            _lastTimeQueueProcessed = _dateTimeHelper.Now;
            // An idle queue is checked every timeout as well, so the last items are handed on without another enqueue.
            _idleTimer = new System.Threading.Timer(_ => { if (!_queue.IsEmpty) CheckLimit(); }, null, Math.Max(timeout, 1), Math.Max(timeout, 1));
        }

        private void OnDequeueCompleteHandler(object sender, BatchProcessedEventArgs e)
        {
            switch (e.BatchProcessReason)
            {
                case BatchProcessReason.Enqueue:
                    {
                        // Takes at most one batch, then checks again so a backlog larger than one
                        // batch keeps draining one batch per worker round.
                        ProcessQueue(_callback, _queue.Dequeue(_batchSize));
                        CheckLimit();
                        break;
                    }
                case BatchProcessReason.Timeout:
                case BatchProcessReason.Flush:
                    {
                        // Timeout and flush drain everything queued, regardless of batch size.
                        ProcessQueue(_callback, _queue.Dequeue());
                        break;
                    }
            }
        }

        public void Enqueue(T message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            _queue.Enqueue(message);
            CheckLimit();
        }

        private void ProcessQueue(Action<IEnumerable<T>> callback, IEnumerable<T> enumerable)
        {
            // The timestamp is reset even when nothing was dequeued, so an empty round still
            // restarts the timeout window.
            _lastTimeQueueProcessed = _dateTimeHelper.Now;
            // Materialising first empties the lazy dequeue once; the callback then gets a fixed
            // array and is skipped when it would be empty.
            T[] enumerable1 = enumerable.ToArray();
            if (enumerable1.Any())
            {
                callback(enumerable1);
            }
        }

        private void CheckLimit()
        {
            // The timeout is evaluated on enqueue, after a batch and on the idle timer's tick.
            _batchSizeReached = _queue.Count >= _batchSize;
            DateTime dateTimeMinusTimoutInCurrentCulture = _dateTimeHelper.Now.Subtract(_timeoutTimeSpan);
            _timeoutReached = _lastTimeQueueProcessed < dateTimeMinusTimoutInCurrentCulture;

            if (_timeoutReached || _batchSizeReached)
            {
                _batchProcessorThread.ProcessOne();
            }
        }
    }
}
