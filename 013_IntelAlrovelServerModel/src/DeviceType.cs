namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    ///     Device type.
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        ///     Client.
        /// </summary>
        Client = 0x01, //1

        /// <summary>
        ///     Hub.
        /// </summary>
        Hub = 0x02, //2

        /// <summary>
        ///     Server.
        /// </summary>
        Server = 0x03, //3
    }
}
