namespace Intel.Alrovel.Common.Core
{
    /// <summary>
    /// Unknown is 0, the default. Hub gets the implicit value 2.
    /// </summary>
    public enum PresentationOwnerType
    {
        Unknown = 0,
        Client = 1,
        Hub
    }
}
