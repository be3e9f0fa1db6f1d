namespace Intel.Alrovel.Common.Display.Client
{
    /// <summary>
    /// specifies the type of a display view
    /// </summary>
    public enum ClientDisplayViewType
    {
        /// <summary>
        /// Members carry implicit values from 0 upward, so inserting one in the middle renumbers
        /// every later view type.
        /// </summary>
        SettingsView,
        // Each alias is placed so that ToString still gives its member's own name.
        Permanent = ModulePresentationView, // an HTML module's browser view
        ModulePresentationView = 1,
        HtmlButton = ToolsMenuView, // an HTML module's button among the tools
        ToolsMenuView = 2,
        ConnectionView,
        ScreenSelectorView,
        ParticipantsView,
        RemoteView,
        TopBarScreenSharing,
        TopBar,
        LobbyView,
        /// <summary>
        /// Centred at the bottom of the client display, as the peer-to-peer PIN view is.
        /// </summary>
        BottomCenter
    }
}
