namespace Intel.Alrovel.Common.Logging
{
    /// <summary>
    /// Ordered from least to most verbose; a threshold check depends on this member order.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// When logging is turned off.
        /// </summary>
        None,

        /// <summary>
        /// Use when app is about to terminate, catastrophic error conditions.
        /// </summary>
        Critical,

        /// <summary>
        /// Use when app is about to terminate, recoverable error conditions.
        /// </summary>
        Error,

        /// <summary>
        /// Abnormal or unexpected event, not an error.
        /// </summary>
        Warning,

        /// <summary>
        /// Informational message.
        /// </summary>
        Info,

        /// <summary>
        /// Information used by developers.
        /// </summary>
        Debug,

        /// <summary>
        /// More detailed log of events.
        /// </summary>
        Trace
    }
}
