/*
 * Wraps a ready-made JSON string as an entity that is always marked for upload.
 */
using System;
using Newtonsoft.Json;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Telemetry
{
    public class TelemetryJsonEntity : UploadableEntity
    {
        public string JsonString { get; }

        /// <exception cref="ArgumentNullException" />
        public TelemetryJsonEntity(string jsonString)
        {
            JsonString = jsonString ?? throw new ArgumentNullException(nameof(jsonString));
        }

        /// <exception cref="ArgumentNullException" />
        [JsonConstructor]
        public TelemetryJsonEntity(Guid id, string jsonString) : base(id)
        {
            JsonString = jsonString ?? throw new ArgumentNullException(nameof(jsonString));
        }

        /// <summary>
        /// Always true, so CacheRepo never filters these entities out.
        /// </summary>
        public override bool ShouldUpload() => true;
    }
}
