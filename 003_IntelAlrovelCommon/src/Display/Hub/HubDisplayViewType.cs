namespace Intel.Alrovel.Common.Display.Hub
{
    /// <summary>
    /// discribes the displayview type.
    /// </summary>
    public enum HubDisplayViewType
    {
        /// <summary>
        /// The value order is implicit, so reordering members changes what any stored or sent
        /// number means.
        /// </summary>
        BackgroundView,
        AuthView,
        StatusView,
        PresentationView,
        PresentationRibbonView,
        PartialBackgroundView,
        QuickAccessAppView,
        QuickAccessAppIconView
    }
}
