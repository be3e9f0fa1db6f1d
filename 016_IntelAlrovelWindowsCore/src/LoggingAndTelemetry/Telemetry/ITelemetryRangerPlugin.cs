namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry
{
    /// <summary>
    /// This interface is to define method  to create report per session
    /// </summary>
    public interface ITelemetryRangerPlugin
    {
        /// <summary>
        /// Collect metrics registered in sqlite and send them
        /// </summary>
        /// <param name="deviceType">The type of the device</param>
        void CollectAndSendData(DeviceType deviceType);
    }
}
