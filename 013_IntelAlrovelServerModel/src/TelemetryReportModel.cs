using System.Collections.Generic;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Model object that represents what kind of telemetry can be reported to the database for subsequent analysis.
    /// </summary>
    public class TelemetryReportModel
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
        /// One of possible values that describe event Key
        /// </summary>
        public Dictionary<string, string> EventValues { get; set; }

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
