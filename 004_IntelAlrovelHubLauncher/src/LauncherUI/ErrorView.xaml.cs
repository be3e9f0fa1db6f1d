namespace Intel.Alrovel.HubLauncher.LauncherUI
{
    /// <summary>
    /// PairCodeWindow writes the error's title to shortDescription and its text, with the close
    /// countdown, to details.
    /// </summary>
    public partial class ErrorView
    {
        public ErrorView()
        {
            InitializeComponent();
        }
    }
}
