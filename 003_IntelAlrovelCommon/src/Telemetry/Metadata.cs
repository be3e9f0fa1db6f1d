using Newtonsoft.Json;

namespace Intel.Alrovel.Common.Telemetry
{
    /// <summary>
    /// One key and value attached to a telemetry event. Index tells repeated entries apart; Id is
    /// the local database row and is not uploaded. Two entries are equal when key and value are.
    /// </summary>
    public class Metadata
    {
        [JsonIgnore]
        public int Id { get; set; }

        public string Key { get; set; }

        public object Value { get; set; }

        public int Index { get; set; }

        public override bool Equals(object obj)
        {
            return obj is Metadata other && Key == other.Key && Equals(Value, other.Value);
        }

        public override int GetHashCode()
        {
            return (Key?.GetHashCode() ?? 0) ^ (Value?.GetHashCode() ?? 0);
        }
    }
}
