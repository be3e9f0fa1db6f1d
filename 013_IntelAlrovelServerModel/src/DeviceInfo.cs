/*
 * Flat device record with ids, FQDN, friendly name, last check-in time, hub value, enabled and AD
 * flags, pin, version and org unit name.
 */
using System;

namespace Intel.Alrovel.Server.Model
{
    public class DeviceInfo
    {
        public string DeviceId { get; set; }

        public string OrgId { get; set; }

        public string NodeId { get; set; }

        public string OuId { get; set; }

        public string Fqdn { get; set; }

        public string FriendlyName { get; set; }

        public long LastCheckinUtc { get; set; }

        public int IsHub { get; set; }

        /// <summary>
        /// A plain bool, unlike Device's nullable IsEnabled, so an unset value reads as false.
        /// </summary>
        public bool IsEnabled { get; set; }

        public bool FoundInAd { get; set; }

        /// <summary>
        /// Nullable, so a device may carry no pin value.
        /// </summary>
        public int? Pin { get; set; }

        public string Version { get; set; }

        public string VersionName { get; set; }

        public string OrgunitName { get; set; }
    }
}
