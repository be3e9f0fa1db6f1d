/*
 * Shows connection progress as a status label and a spinner. Callers push status changes through
 * UpdateLabelContent and UpdateSpinnerVisibility, and both post their UI changes to the
 * application dispatcher. OnLoad tells the owner once the control has loaded.
 */
using Intel.Alrovel.Common.Connection;
using Intel.Alrovel.UiControls.Lang;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Intel.Alrovel.UiControls.Client.Connection
{
    /// <summary>
    /// Interaction logic for RangerConnection.xaml
    /// </summary>
    public partial class RangerConnection : UserControl
    {
        public event EventHandler OnLoad;
        public RangerConnection()
        {
            InitializeComponent();
        }

        public void UpdateLabelContent(RangerConnectionStatus status, string id = null, string message = null)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Any other status leaves the label unchanged. id and message are used only for
                // UserConnecting, where an id of "A1" and a message of "waiting" show "A1 -
                // waiting".
                switch (status)
                {
                    case RangerConnectionStatus.Connecting:
                        LabelContentControl.Content = StringResources.U4_Pairing_ConnectingToServer;
                        break;
                    case RangerConnectionStatus.UserConnecting:
                        LabelContentControl.Content = $"{id} - {message}";
                        break;
                    case RangerConnectionStatus.Pairing:
                        LabelContentControl.Content = StringResources.U4_Main_Connecting;
                        break;
                }
            }));
        }

        public void UpdateSpinnerVisibility(bool visible)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Spinner.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            }));
        }

        private void Connecting_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Subscribers receive null instead of EventArgs.
            OnLoad?.Invoke(this, null);
        }
    }
}
