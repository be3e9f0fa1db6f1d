namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Concurrent
{
    /// <summary>
    /// The reason that caused a batch process to complete.
    /// </summary>
    public enum BatchProcessReason
    {
        /// <summary>
        /// Normal batch process.
        /// </summary>
        Normal,
        // The worker raises Normal after an enqueue asked for a round, and ThreadCancel when it
        // stops; the processor reads them as Enqueue and Flush.
        Enqueue = Normal,

        /// <summary>
        /// A batch process thread reached a thread abort status.
        /// </summary>
        ThreadAbort,

        /// <summary>
        /// A batch process thread reached a thread cancellation status.
        /// </summary>
        ThreadCancel,
        Flush = ThreadCancel,

        /// <summary>
        /// The timeout passed with items still queued.
        /// </summary>
        Timeout,
    }
}
