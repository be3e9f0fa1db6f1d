namespace Intel.Alrovel.Common.Command
{
    /// <summary>
    /// The order sets the underlying values, 0 to 3. Core is highest.
    /// </summary>
    public enum MessagePriority
    {
        // Each alias is placed so that ToString still gives its member's own name.
        Notify = Low,
        Low = 0,
        Medium = Normal,
        Normal = 1,
        Urgent = High,
        High = 2,
        Core,
        Critical = Core,
    }
}
