namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Alrovel Permission Level
    /// </summary>
    public enum PermLevel
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0x00,

        /// <summary>
        /// Read
        /// </summary>
        Read = 0x01,

        /// <summary>
        /// Write
        /// </summary>
        Write = 0x02
    }
}
