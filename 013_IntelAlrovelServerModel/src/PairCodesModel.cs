/*
 * Same shape as ClientPairCodesModel: pairing token, short token and expiration time.
 */
namespace Intel.Alrovel.Server.Model
{
    public class PairCodesModel
    {
        public string PairingToken { get; set; }

        public string ShortPairingToken { get; set; }

        public long TokenExpirationTime { get; set; }
    }
}
