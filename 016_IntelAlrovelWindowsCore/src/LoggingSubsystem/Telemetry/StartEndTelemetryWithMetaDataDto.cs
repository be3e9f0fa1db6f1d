using System;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Telemetry
{
    /// <summary>
    /// A dto representing the structure of telemetry start/end events
    /// </summary>
    /// <remarks>This event has a metadata ID</remarks>
    public class StartEndTelemetryWithMetaDataDto : StartEndTelemetryDto
    {
        /// <summary>
        /// An ID for the metadata
        /// </summary>
        public int MetaDataId { get; }

        /// <summary>
        /// A name of OS the counter is coming from
        /// </summary>
        public string Os { get; }
        
        /// <summary>
        /// Constructs itself
        /// </summary>
        /// <param name="id">An ID of the event</param>
        /// <param name="startTimestamp">A timestamp for the event start</param>
        /// <param name="endTimestamp">A timestamp for the event end</param>
        /// <param name="metaDataId">An ID of the metadata</param>
        /// <param name="os">An OS name</param>
        public StartEndTelemetryWithMetaDataDto(int id, long startTimestamp, long endTimestamp, int metaDataId, string os) : base(id, startTimestamp, endTimestamp)
        {
            // The metadata ID is not checked against any stored metadata.
            MetaDataId = metaDataId;
            // Null is rejected after the base constructor has already stored the ID and
            // timestamps, so a null OS still throws before the object is usable.
            Os = os ?? throw new ArgumentNullException(nameof(os));
        }
    }
}
