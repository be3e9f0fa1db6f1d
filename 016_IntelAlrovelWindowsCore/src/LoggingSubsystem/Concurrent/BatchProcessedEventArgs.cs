/*
 * Event data that carries the reason a batch-processing pass ended, set once in the constructor
 * and read-only after that.
 */
using System;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Concurrent
{
    public class BatchProcessedEventArgs : EventArgs
    {
        public BatchProcessReason BatchProcessReason { get; }

        public BatchProcessedEventArgs(BatchProcessReason batchProcessReason)
        {
            BatchProcessReason = batchProcessReason;
        }
    }
}
