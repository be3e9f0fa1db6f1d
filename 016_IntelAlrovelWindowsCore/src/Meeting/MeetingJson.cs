using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Intel.Alrovel.Windows.Core.Meeting
{
    /// <summary>
    /// Properties of a Device as defined in the OpenAPI specification of Ranger for NW4.0
    /// </summary>
    public class DeviceProperty
    {
        /// <summary>
        /// property id value
        /// </summary>
        public string DevicePropertyId { get; set; }

        /// <summary>
        /// The device id of the device this property belongs to
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// The device's key
        /// </summary>
        public string DevicePropertyKey { get; set; }

        /// <summary>
        /// The device's value
        /// </summary>
        public string DevicePropertyValue { get; set; }
    }

    /// <summary>
    /// Connection info for a device as defined by the OpenAPI specification of Ranger for NW4.0
    /// </summary>
    public class DeviceConnectionInfo
    {
        /// <summary>
        /// The device id
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// The device fqdn
        /// </summary>
        public string Fqdn { get; set; }

        /// <summary>
        /// A device's properties.  May be null.
        /// </summary>
        public List<DeviceProperty> DeviceProperties { get; set; }
    }

    /// <summary>
    /// Represents a meeting as defined in the OpenAPI specification of Ranger for NW4.0
    /// </summary>
    public class MeetingJson
    {
        /// <summary>
        /// The meeting id
        /// </summary>
        public string MeetingId { get; set; }

        /// <summary>
        /// The timestamp in UTC time of when the meeting was last updated
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// The meeting status.  Usually 200. This shows up as a string on ranger servers that don't support the new OpenAPI
        /// specification.
        /// </summary>
        public int MeetingStatusId { get; set; }

        /// <summary>
        /// Connection info for the meeting's hub device, assumed to be a single non-null item.
        /// </summary>
        public List<DeviceConnectionInfo> MeetingDevices { get; set; }
    }
}
