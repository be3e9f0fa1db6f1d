namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry
{
    /// <summary>
    /// Existing tables in SqLite to logging and Telemetry (Steroids)
    /// </summary>
    public enum SqLiteTables
    {
        /// <summary>
        /// The members have implicit values 0 to 3. Append new tables at the end so existing values
        /// do not shift.
        /// </summary>
        Logging, Telemetry,
        Metadata, ModuleLogging
    }
}
