using System;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry
{
    /// <summary>
    /// Defines a session period within which to group events
    /// </summary>
    public class Session
    {
        /// <summary>
        /// The session start time
        /// </summary>
        public DateTime Start { get; set; }

        /// <summary>
        /// Session start in milliseconds
        /// </summary>
        public long StartInMilliseconds => new DateTimeOffset(Start, TimeSpan.Zero).ToUnixTimeMilliseconds();

        /// <summary>
        /// The session end time
        /// </summary>
        public DateTime End { get; set; }

        /// <summary>
        /// Session end in milliseconds
        /// </summary>
        public long EndInMilliseconds => new DateTimeOffset(End, TimeSpan.Zero).ToUnixTimeMilliseconds();

        /// <summary>
        /// The session identifier
        /// </summary>
        public Guid SessionId { get; set; }

        /// <summary>
        /// Type of the device.
        /// </summary>
        public DeviceType DeviceType { get; set; }
    }
}
