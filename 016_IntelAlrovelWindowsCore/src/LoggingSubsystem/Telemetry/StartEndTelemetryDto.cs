namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Telemetry
{
    /// <summary>
    /// A dto representing the structure of telemetry start/end events
    /// </summary>
    public class StartEndTelemetryDto : Dto
    {
        /// <summary>
        /// An event ID
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Starting event timestamp
        /// </summary>
        public long StartTimestamp { get; }

        /// <summary>
        /// Ending event timestamp
        /// </summary>
        public long EndTimestamp { get; }

        /// <summary>
        /// Construct itself
        /// </summary>
        /// <param name="id">A start/end event id</param>
        /// <param name="startTimestamp">Starting event timestamp</param>
        /// <param name="endTimestamp">Ending event timestamp</param>
        public StartEndTelemetryDto(int id, long startTimestamp, long endTimestamp)
        {
            // No check that the start is at or before the end; the order of the timestamps is left
            // to the caller.
            Id = id;
            StartTimestamp = startTimestamp;
            EndTimestamp = endTimestamp;
        }
    }
}
