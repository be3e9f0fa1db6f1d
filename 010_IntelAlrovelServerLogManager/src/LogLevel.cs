/*
 * Severity levels for log lines, None through Trace; the alias names reuse the values of Error and
 * Debug.
 */
namespace Intel.Alrovel.Server.LogManager
{
    public enum LogLevel
    {
        /// <summary>
        /// None is zero, the default, so an unset level reads as None.
        /// </summary>
        None,
        Critical,
        Error,
        Warning,
        Info,
        Debug,
        Trace,

        // Other spellings that callers use.
        ERROR = Error,
        EXCEPTION = Error,
        DEBUG = Debug
    }
}
