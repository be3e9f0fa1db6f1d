namespace Intel.Alrovel.Common.Core
{
    /// <summary>
    /// Pairing mode. Enhanced is 0 and is therefore the default.
    /// </summary>
    public enum PairingMode
    {
        Enhanced, // the user's e-mail pairs the device
        Email = Enhanced,
        Legacy, // a code pairs the device, as on a kiosk
        PasscodePairing = Legacy,
        CheckinKiosk = Legacy,
        Code = Legacy
    }
}
