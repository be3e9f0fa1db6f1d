namespace Intel.Alrovel.Common.Core
{
    /// <summary>
    /// Pairing mode. Enhanced is 0 and is therefore the default.
    /// </summary>
    public enum PairingMode
    {
        Enhanced,
        Legacy
    }
}
