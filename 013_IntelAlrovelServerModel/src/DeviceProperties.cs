/*
 * Holds a device's properties as a string-to-object dictionary along with a pin, pin expiration
 * time and reserved flag.
 */
using System.Collections.Generic;

namespace Intel.Alrovel.Server.Model
{
    public class DeviceProperties
    {
        private string _pin;
        public int PinExpirationTime { get; set; }

        public Dictionary<string, object> Properties { get; set; }

        public string Pin
        {
            // Same zero padding as DevicePin: "7" reads back as "000007".
            get { return _pin?.PadLeft(6, '0'); }
            set { _pin = value; }
        }

        public bool IsReserved { get; set; }
    }
}
