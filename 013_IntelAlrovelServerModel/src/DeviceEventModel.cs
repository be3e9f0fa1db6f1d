/*
 * Describes one device event: its session, source, id, start and end timestamps, metadata entries,
 * FQDN, device type and organization.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Intel.Alrovel.Server.Model
{
    public class DeviceEventModel
    {
        /// <summary>
        /// Newtonsoft.Json skips this id in both directions, so it never appears in the JSON form.
        /// </summary>
        [JsonIgnore]
        public string DeviceEventId { get; set; }

        public string SessionId { get; set; }

        public string Source { get; set; }

        public string Id { get; set; }

        public long StartTimestamp { get; set; }

        public long EndTimestamp { get; set; }

        public IEnumerable<DeviceMetadataModel> Metadata { get; set; }

        public string Fqdn { get; set; }

        public DeviceType DeviceType { get; set; }

        public string OrgId { get; set; }
    }
}
