using System.Windows;

namespace Intel.Alrovel.HubLauncher
{
    /// <summary>
    /// App creates it and never shows it. As the application's first window it is its MainWindow,
    /// so the launcher keeps running while the per-screen windows are closed and opened again.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
