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
        ModulePresentationView,
        ToolsMenuView,
        ConnectionView,
        ScreenSelectorView,
        ParticipantsView,
        RemoteView,
        TopBarScreenSharing,
        TopBar,
        LobbyView
    }
}
