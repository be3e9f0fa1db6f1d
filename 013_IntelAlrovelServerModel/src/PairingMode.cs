namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Pairing mode
    /// </summary>
    public enum PairingMode
    {
        /// <summary>
        /// Enhanced pairing mode.
        /// </summary>
        EnhancedPairing = 0x00,

        /// <summary>
        /// Legacy pairing mode.
        /// </summary>
        LegacyPairing = 0x01 
    }
}
