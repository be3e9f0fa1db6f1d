namespace Intel.Alrovel.Common.Connection
{
    /// <summary>
    /// Connection states reported while reaching the ranger service.
    /// </summary>
    public enum RangerConnectionStatus
    {
        ConnectingToRanger,
        ErrorConnectingToRanger,
        Connecting,
        /// <summary>
        /// A room was reached; the label shows its id and name.
        /// </summary>
        Connected,
        UserConnecting = Connected,
        /// <summary>
        /// Pairing with the room is under way.
        /// </summary>
        ReadyToPair,
        Pairing = ReadyToPair
    }
}
