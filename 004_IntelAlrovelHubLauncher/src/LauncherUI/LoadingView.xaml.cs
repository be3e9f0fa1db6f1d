namespace Intel.Alrovel.HubLauncher.LauncherUI
{
    public partial class LoadingView
    {
        public LoadingView()
        {
            InitializeComponent();
        }
    }
}
