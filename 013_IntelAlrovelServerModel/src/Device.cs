using System;
using System.Runtime.Serialization;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Device model 
    /// </summary>
    public class Device
    {
        /// <summary>
        /// Device GUID
        /// </summary>
        public string DeviceId { get; set; }
        
        /// <summary>
        /// Organization GUID
        /// </summary>
        public string OrgId { get; set; }

        /// <summary>
        /// Active directory tree node GUID
        /// </summary>
        public string NodeId { get; set; }

        /// <summary>
        /// Organization Unit GUID
        /// </summary>
        public string OuId { get; set; }

        /// <summary>
        /// Device Fully Qualified DOmain name
        /// </summary>
        public string Fqdn { get; set; }

        /// <summary>
        /// Device Friendly name
        /// </summary>
        public string FriendlyName { get; set; }

        /// <summary>
        /// Long token value
        /// </summary>
        public string LongToken { get; set; }

        /// <summary>
        /// Flag determining if device is paired
        /// </summary>
        public int IsPaired { get; set; }

        /// <summary>
        /// Datetimestamp of last checkin
        /// </summary>
        public Int64 LastCheckinUtc { get; set; }

        /// <summary>
        /// Datetimestamp of pair token expiration
        /// </summary>
        public Int64 ExpireDatetimeUtc { get; set; }

        /// <summary>
        /// One time code
        /// </summary>
        public string ShortCode { get; set; }

        /// <summary>
        /// Flag determining if device is a hub
        /// </summary>
        public int IsHub { get; set; }

        /// <summary>
        /// Device owner
        /// </summary>
        public string Owner { get; set; }

        /// <summary>
        /// Flag determining if device has beed enabled
        /// </summary>
        public bool? IsEnabled { get; set; }

        /// <summary>
        /// Flag determining if device was found in AD
        /// </summary>
        public bool FoundInAd { get; set; }

        /// <summary>
        /// AD node name associated with this device
        /// </summary>
        public string NodeName { get; set; }

        /// <summary>
        /// Version identifier number
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Version identifier name
        /// </summary>
        public string VersionName { get; set; }

        /// <summary>
        /// Device pin number. Pin has 6 digits 
        /// </summary>
        public int? Pin { get; set; }
       
        /// <summary>
        /// Kept off data-contract serialization.
        /// </summary>
        [IgnoreDataMember]
        public string MachineName { get; set; }

        public string OrgunitName { get; set; }
    }
}
