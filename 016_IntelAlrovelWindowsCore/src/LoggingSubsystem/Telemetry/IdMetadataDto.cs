using System;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Telemetry
{
    /// <summary>
    /// Store key-value metadata referencing an event
    /// </summary>
    /// <remarks>Multiple key-value pairs reference a single event through <code>TelemetryId</code>, but
    /// unique IDs are assigned to each key-value pair with <code>MetadataId</code> and are distinct from key and value. 
    /// </remarks>
    public class IdMetadataDto : Dto
    {
        /// <summary>
        /// The ID for the event containing the metadata
        /// </summary>
        public int TelemetryId { get; }
        
        /// <summary>
        /// The ID for a given metadata key-value pair
        /// </summary>
        public int MetadataId { get; }
        
        /// <summary>
        /// The metadata type, could be application name or operating system version etc.
        /// </summary>
        public string Key { get; }
        
        /// <summary>
        /// The data for a given metadata type, e.g. Windows 10.0.2 for Operating System Version.
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// Construct itself
        /// </summary>
        /// <param name="telemetryId">The ID for the start/end event containing the metadata</param>
        /// <param name="metadataId">The ID for a given metadata key-value pair</param>
        /// <param name="key">The metadata type, could be application name or operating system version etc.</param>
        /// <param name="value">The data for a given metadata type, e.g. Windows 10.0.2 for Operating System Version.</param>
        public IdMetadataDto(int telemetryId, int metadataId, string key, string value)
        {
            // The IDs are not validated; only key and value are required.
            TelemetryId = telemetryId;
            MetadataId = metadataId;
            // Key and value may be empty but not null.
            Key = key ?? throw new ArgumentNullException(nameof(key));
            Value = value ?? throw new ArgumentNullException(nameof(value));
        }
    }
}
