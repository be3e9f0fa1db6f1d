namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Client Paring mode
    /// </summary>
    public enum ClientPairingMode
    {
        /// <summary>
        /// Enhanced paring mode
        /// </summary>
        EnhancedPairing = 0x00,

        /// <summary>
        /// Legacy paring mode
        /// </summary>
        LegacyPairing = 0x01
    }
}
