/*
 * Pairs a device id with an integer pin, so leading zeros are not kept.
 */
namespace Intel.Alrovel.Server.Model
{
    public class DeviceReservePin
    {
        public string DeviceId { get; set; }

        public int Pin { get; set; }
    }
}
