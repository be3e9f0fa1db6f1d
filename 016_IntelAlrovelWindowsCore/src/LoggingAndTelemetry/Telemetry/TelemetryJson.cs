/*
 * Plain data shapes: a root pairing a device type with an array of event records, each holding
 * session id, start and end timestamps as longs, source, id and metadata.
 */
using System.Collections.Generic;
using Intel.Alrovel.Common.Telemetry;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry
{
    public class TelemetryJsonRoot
    {
        public TelemetryJsonRoot()
        {
            // A new root starts with an empty array rather than null.
            Events = new TelemetryJson[0];
        }
        public TelemetryJson[] Events { get; set; }
        public DeviceType DeviceType { get; set; }
    }

    public class TelemetryJson
    {
        public string SessionId { get; set; }
        public long StartTimestamp { get; set; }
        public long EndTimestamp { get; set; }
        public string Source { get; set; }
        public int Id { get; set; }
        public List<Metadata> Metadata { get; set; }
    }
}
