/*
 * Groups a device id with the list of DeviceProperty entries for that device.
 */
using System.Collections.Generic;

namespace Intel.Alrovel.Server.Model
{
    public class DeviceConnectionInfo
    {
        public string DeviceId { get; set; }
        public List<DeviceProperty> DeviceProperties { get; set; }
    }
}
