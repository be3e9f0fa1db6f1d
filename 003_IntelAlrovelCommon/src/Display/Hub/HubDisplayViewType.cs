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
        FullScreen = BackgroundView,
        AuthView,
        StatusView,
        PresentationView,
        Captured = PresentationView, // a peer-to-peer screen share
        PresentationRibbonView,
        PartialBackgroundView,
        QuickAccessAppView,
        QuickAccessAppIconView,
        QuickAccessView = QuickAccessAppIconView,
        QuickAccessApps = QuickAccessAppIconView,
        /// <summary>
        /// The lock screen shown on every display while the session is locked.
        /// </summary>
        Lock
    }
}
