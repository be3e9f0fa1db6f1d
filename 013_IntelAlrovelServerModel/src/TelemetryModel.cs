namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Model object that represents what kind of telemetry can be reported to the database for subsequent analysis.
    /// </summary>
    public class TelemetryModel
    {
        /// <summary>
        /// Unix timestamp when event occured
        /// </summary>
        public long Date { get; set; }

        /// <summary>
        /// Name of the event that occurred
        /// </summary>
        public string EventName { get; set; }
        /// <summary>
        /// One of possible keys that describe event
        /// </summary>
        public string EventKey { get; set; }

        /// <summary>
        /// One of possible values that describe event Key
        /// </summary>
        public string EventValue { get; set; }

        /// <summary>
        /// 0=unknown, 1=client,2=hub
        /// </summary>
        public DeviceType DeviceType { get; set; }

        /// <summary>
        /// Fully qualified
        /// </summary>
        public string Fqdn { get; set; }
    }
}
