/*
 * Code-behind for a download progress view; every update is queued onto the control's dispatcher
 * with BeginInvoke, so callers on any thread can set or reset the bar or show a package count, and
 * the hosting window (if any) closes when the launcher context raises LauncherDone.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Intel.Alrovel.UiControls.Lang;

namespace Intel.Alrovel.HubLauncher.LauncherUI
{
    public partial class DownloadingManifestView
    {
        public DownloadingManifestView()
        {
            InitializeComponent();
            Core.LauncherRunningContext.Instance.LauncherDone += LauncherDone;
        }

        private void LauncherDone(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke((Action)(() => { Window.GetWindow(this)?.Close(); }));
        }

        public void ProgressChanged(int progress)
        {
            Dispatcher.BeginInvoke((Action) (() => { DownloadProgressBar.Value = progress; }));
        }

        public void ResetValue()
        {
            Dispatcher.BeginInvoke((Action)(() => { DownloadProgressBar.Value = 0; }));
        }

        public void UpdateNumOfPackages(int numOfPackage, int totalOfPackages)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                // The current and total counts are passed as format arguments 0 and 1, in that
                // order.
                numOfPackages.Text = string.Format(StringResources.U4_Pairing_DownloadingIntelAlrovelSoftware,
                                                  numOfPackage, totalOfPackages);
            }));
        }
    }
}
