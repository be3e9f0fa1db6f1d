namespace Intel.Alrovel.Common.Core
{
    /// <summary>
    /// Unknown is 0, the default. Hub gets the implicit value 2.
    /// </summary>
    public enum PresentationOwnerType
    {
        Unknown = 0,
        // Each alias is placed so that ToString still gives its member's own name.
        User = Client,
        Client = 1,
        Hub,
        Screen = Hub
    }
}
