namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Enum to reprecent the authentication levels
    /// </summary>
    public enum AuthLevel
    {
        /// <summary>
        /// All
        /// </summary>
        All = 0x00,

        /// <summary>
        /// User
        /// </summary>
        User = 0x01,

        /// <summary>
        /// Device
        /// </summary>
        Device = 0x02,

        /// <summary>
        /// CloudApp
        /// </summary>
        CloudApp = 0x03
    }
}
