using System.Runtime.Serialization;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// One key and value of a device property.
    /// </summary>
    public class DeviceProperty
    {
        public string DevicePropertyId { get; set; }

        public string DeviceId { get; set; }

        public string DevicePropertyKey { get; set; }

        public string DevicePropertyValue { get; set; }

        /// <summary>
        /// Flag determining if property will be visible in Kiosk
        /// </summary>
        [IgnoreDataMember]
        public bool IsPublic { get; set; }
    }
}
