namespace Intel.Alrovel.Windows.Core.Connection.Ranger
{
    /// <summary>
    /// Indicates the view the Hub Launcher should show
    /// </summary>
    public enum HubLauncherView
    {
        /// <summary>   Shows the pair code window. </summary>
        PairCodeView,

        /// <summary>   Shows that a new manifest is being downloaded</summary>
        DownloadingManifestView,

        /// <summary>   Shows an error window</summary>
        ErrorView,
        
        /// <summary>   Shows loading icon</summary>
        LoadingView,

        /// <summary>   Shows none window (no window change) </summary>
        None,

        // The hub launcher's names for the same views.
        PairCode = PairCodeView,
        PinCode = PairCodeView,
        DownloadingManifest = DownloadingManifestView,
        DownloadPackage = DownloadingManifestView,
        Error = ErrorView,
        Loading = LoadingView,
        Empty = None
    }
}
