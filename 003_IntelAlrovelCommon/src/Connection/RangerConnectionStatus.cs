namespace Intel.Alrovel.Common.Connection
{
    /// <summary>
    /// Connection states reported while reaching the ranger service.
    /// </summary>
    public enum RangerConnectionStatus
    {
        ConnectingToRanger,
        ErrorConnectingToRanger,
        Connecting
    }
}
