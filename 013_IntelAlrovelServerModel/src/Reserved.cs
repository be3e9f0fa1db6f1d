/*
 * Pairs a client FQDN with a pin stored as a string.
 */
namespace Intel.Alrovel.Server.Model
{
    public class Reserved
    {
        public string ClientFQDN { get; set; }

        public string Pin { get; set; }
    }
}
