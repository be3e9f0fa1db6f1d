/*
 * Identifies a hub by FQDN and friendly name.
 */
namespace Intel.Alrovel.Server.Model
{
    public class HubModel
    {
        public string Fqdn { get; set; }

        public string FriendlyName { get; set; }
    }
}
