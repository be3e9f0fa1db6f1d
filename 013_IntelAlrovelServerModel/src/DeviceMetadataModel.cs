/*
 * Holds one key, value and index entry of an event's metadata; Newtonsoft.Json skips both id
 * fields.
 */
using Newtonsoft.Json;

namespace Intel.Alrovel.Server.Model
{
    public class DeviceMetadataModel
    {
        [JsonIgnore]
        public string DeviceMetadataId { get; set; }

        [JsonIgnore]
        public string DeviceEventId { get; set; }

        public string Key { get; set; }
        public string Value { get; set; }
        public int Index { get; set; }
    }
}
