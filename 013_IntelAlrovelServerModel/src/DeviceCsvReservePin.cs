/*
 * Pairs a device FQDN with a pin kept as a string.
 */
namespace Intel.Alrovel.Server.Model
{
    public class DeviceCsvReservePin
    {
        public string Fqdn { get; set; }

        public string Pin { get; set; }

    }
}
