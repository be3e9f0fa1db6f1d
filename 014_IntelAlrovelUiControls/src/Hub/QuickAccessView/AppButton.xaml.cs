/*
 * A quick-access menu button that raises OpenAppsView when clicked and shows itself as on or off
 * by swapping btnApps between two styles looked up with FindResource. The constructor sets Active
 * to true only after InitializeComponent, because the setter needs btnApps to exist.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Intel.Alrovel.UiControls.Hub.QuickAccessView
{
    /// <summary>
    /// Interaction logic for AppButton.xaml
    /// </summary>
    public partial class AppButton : UserControl
    {
        bool active;

        public AppButton()
        {
            InitializeComponent();
            Active = true;
        }

        public event EventHandler OpenAppsView;
        public bool Active
        {
            get => active;
            set
            {
                active = value;
                btnApps.Style = active ? FindResource("QuickViewMenuOnButtonStyle") as Style : FindResource("QuickViewMenuOffButtonStyle") as Style;
            }
        }

        private void btnOpenApps_Click(object sender, RoutedEventArgs e)
        {
            OpenAppsView?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Changes only the shown style and leaves the active field as it was, so Active can report
        /// a value that differs from what is displayed.
        /// </summary>
        public void ChangeStyle(bool activate)
        {
            btnApps.Style = activate ? FindResource("QuickViewMenuOnButtonStyle") as Style : FindResource("QuickViewMenuOffButtonStyle") as Style;
        }
    }
}
