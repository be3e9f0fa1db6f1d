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

        /// <summary>
        /// A batch process thread reached a thread abort status.
        /// </summary>
        ThreadAbort,

        /// <summary>
        /// A batch process thread reached a thread cancellation status.
        /// </summary>
        ThreadCancel,
    }
}
