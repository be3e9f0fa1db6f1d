using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Intel.Alrovel.Common.Sensor
{
    /// <summary>
    /// A sensor reported by a module. Identity is UniqueName plus Id plus ModuleId; Type is an
    /// AlrovelSensorType value. Serializable so it can be deep-cloned and passed across domains.
    /// </summary>
    [Serializable]
    public class Sensor : ISerializable
    {
        public Guid Id { get; set; }
        public Guid ModuleId { get; set; }
        public string UniqueName { get; set; }
        public string FriendlyName { get; set; }
        public byte Type { get; set; }
        public DateTime Expiration { get; set; }
        public Dictionary<string, string> KeyValueProperties { get; set; }

        public Sensor() { }

        protected Sensor(SerializationInfo info, StreamingContext context)
        {
            Id = (Guid)info.GetValue(nameof(Id), typeof(Guid));
            ModuleId = (Guid)info.GetValue(nameof(ModuleId), typeof(Guid));
            UniqueName = info.GetString(nameof(UniqueName));
            FriendlyName = info.GetString(nameof(FriendlyName));
            Type = info.GetByte(nameof(Type));
            Expiration = info.GetDateTime(nameof(Expiration));
            KeyValueProperties = (Dictionary<string, string>)info.GetValue(nameof(KeyValueProperties), typeof(Dictionary<string, string>));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(Id), Id);
            info.AddValue(nameof(ModuleId), ModuleId);
            info.AddValue(nameof(UniqueName), UniqueName);
            info.AddValue(nameof(FriendlyName), FriendlyName);
            info.AddValue(nameof(Type), Type);
            info.AddValue(nameof(Expiration), Expiration);
            info.AddValue(nameof(KeyValueProperties), KeyValueProperties);
        }
    }
}
