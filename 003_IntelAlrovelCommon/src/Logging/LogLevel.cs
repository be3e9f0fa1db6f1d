namespace Intel.Alrovel.Common.Logging
{
    /// <summary>
    /// Ordered from least to most verbose; a threshold check depends on this member order.
    /// </summary>
    public enum LogLevel
    {
        // Each alias is placed so that ToString still gives its member's own name.
        Off = None,
        /// <summary>
        /// When logging is turned off.
        /// </summary>
        None = 0,

        Fatal = Critical,
        /// <summary>
        /// Use when app is about to terminate, catastrophic error conditions.
        /// </summary>
        Critical = 1,

        ERROR = Error,
        /// <summary>
        /// Use when app is about to terminate, recoverable error conditions.
        /// </summary>
        Error = 2,

        Warn = Warning,
        /// <summary>
        /// Abnormal or unexpected event, not an error.
        /// </summary>
        Warning = 3,

        Information = Info,
        /// <summary>
        /// Informational message.
        /// </summary>
        Info = 4,
        Notice = Info,

        /// <summary>
        /// Information used by developers.
        /// </summary>
        Debug,
        Fine = Debug,

        /// <summary>
        /// More detailed log of events.
        /// </summary>
        Trace,
        Verbose = Trace
    }
}
