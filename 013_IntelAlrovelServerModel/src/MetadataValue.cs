/*
 * Links a metadata id and device id to a Metadata string and its value.
 */
namespace Intel.Alrovel.Server.Model
{
    public class MetadataValue
    {
        public string MetadataId { get; set; }

        public string DeviceId { get; set; }

        public string Metadata { get; set; }

        public string Value { get; set; }
    }
}
