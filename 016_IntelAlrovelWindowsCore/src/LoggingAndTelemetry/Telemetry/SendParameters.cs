/*
 * Carries one upload request: its time range, session, device type, upload type and the
 * Identifiers collected for it.
 */
using System;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry
{
    public class SendParameters
    {
        public long Start { get; set; }
        public long End { get; set; }
        public Guid Session { get; set; }
        public DeviceType DeviceType { get; set; }
        public UploadType SubmitType { get; set; }
        public Identifiers Identifiers { get; set; }
    }
}
