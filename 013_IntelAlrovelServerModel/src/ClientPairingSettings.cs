/*
 * Bundles a client pairing mode with a flag for auto-generating email addresses; the only
 * constructor requires both values, so there is no parameterless form.
 */
namespace Intel.Alrovel.Server.Model
{
    public class ClientPairingSettings
    {
        public ClientPairingSettings(ClientPairingMode clientPairingMode, bool autoGenerateEmailAddress)
        {
            this.ClientPairingMode = clientPairingMode;
            AutoGenerateEmailAddress = autoGenerateEmailAddress;
        }

        public ClientPairingMode ClientPairingMode { get; set; }

        public bool AutoGenerateEmailAddress { get; set; }
    }
}
