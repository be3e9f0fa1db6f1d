namespace Intel.Alrovel.Common.Command
{
    /// <summary>
    /// The order sets the underlying values, 0 to 3. Core is highest.
    /// </summary>
    public enum MessagePriority
    {
        Low,
        Normal,
        High,
        Core,
    }
}
