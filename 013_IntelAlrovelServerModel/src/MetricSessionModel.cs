/*
 * Groups an array of device events under one device type.
 */
namespace Intel.Alrovel.Server.Model
{
    public class MetricSessionModel
    {
        public DeviceEventModel[] Events { get; set; }

        public DeviceType DeviceType { get; set; }
    }
}
