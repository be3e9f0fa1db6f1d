namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry
{
    /// <summary>
    /// The type of the upload
    /// </summary>
    public enum UploadType
    {
        /// <summary>
        /// The explicit values separate a monthly upload (0) from a per-session upload (1), and 0
        /// is also the default.
        /// </summary>
        Monthly = 0, PerSession = 1
    }
}
