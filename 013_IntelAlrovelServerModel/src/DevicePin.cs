/*
 * Ties a device id, long token, FQDN and organization to a pin, its expiration time and a reserved
 * flag.
 */
namespace Intel.Alrovel.Server.Model
{
    public class DevicePin
    {
        private string _pin;

        public string DeviceId { get; set; }

        public string LongToken { get; set; }

        public string Fqdn { get; set; }

        public string OrgId { get; set; }

        public string Pin
        {
            // Left-pads with zeros to six characters, so "42" reads back as "000042"; longer
            // values come back unchanged and null stays null.
            get { return _pin?.PadLeft(6, '0'); }
            set { _pin = value; }
        }

        public int PinExpirationTime { get; set; }

        public bool IsReserved { get; set; }
    }
}
