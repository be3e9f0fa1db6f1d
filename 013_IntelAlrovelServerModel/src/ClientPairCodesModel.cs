/*
 * Carries a pairing token, its short form and a token expiration time as a long.
 */
namespace Intel.Alrovel.Server.Model
{
    public class ClientPairCodesModel
    {
        public string PairingToken { get; set; }

        public string ShortPairingToken { get; set; }

        public long TokenExpirationTime { get; set; }
    }
}
