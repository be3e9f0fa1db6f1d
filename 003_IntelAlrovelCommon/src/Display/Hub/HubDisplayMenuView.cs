namespace Intel.Alrovel.Common.Display.Hub
{
    /// <summary>
    /// Defines the Hub menu views.
    /// </summary>
    public enum HubDisplayMenuView
    {
        /// <summary>
        /// Passed to OpenMenu to choose which menu page is shown.
        /// </summary>
        Participants,
        Applications
    }
}
