/*
 * Shows the pairing connection state as a status label and a loading spinner. Callers push a
 * RangerConnectionStatus through UpdateLabelContent, and both update methods queue their work on
 * the application dispatcher, so they can be called from any thread. OnLoad lets a host start
 * connecting once the control has loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Intel.Alrovel.Common.Connection;
using Intel.Alrovel.UiControls.Lang;


namespace Intel.Alrovel.UiControls.Client.Connection
{
    /// <summary>
    /// Interaction logic for RangerConnection.xaml
    /// </summary>
    public partial class RangerConnection : UserControl
    {
        #region Events


        /// <summary>
        /// Triggered when the ranger connection control loads
        /// </summary>
        public event EventHandler OnLoad;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public RangerConnection()
        {
            InitializeComponent();
        }
        
        #endregion
        
        #region Methods

        /// <summary>
        /// Updates the label with relevant status.
        /// </summary>
        /// <param name="status">status of connection</param>
        /// <param name="id">ranger id (optional)</param>
        /// <param name="message">message to display</param>
        public void UpdateLabelContent(RangerConnectionStatus status, string id = null, string message = null)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Statuses other than these three leave the label unchanged. Connected shows the
                // id and message joined by " - ", so id "R1" with message "Paired" displays "R1 -
                // Paired".
                switch (status)
                {
                    case RangerConnectionStatus.Connecting:
                        LabelContentControl.Content = StringResources.U4_Pairing_ConnectingToServer;
                        break;
                    case RangerConnectionStatus.Connected:
                        LabelContentControl.Content = $"{id} - {message}";
                        break;
                    case RangerConnectionStatus.ReadyToPair:
                        LabelContentControl.Content = StringResources.U4_Main_Connecting;
                        break;
                }

            }));

        }

        public void UpdateSpinnerVisibility(bool visible)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The spinner is collapsed rather than hidden when off, so it gives up its layout
                // space.
                Spinner.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            }));
        }

        #endregion

        #region Events

        private void Connecting_OnLoaded(object sender, RoutedEventArgs e)
        {
            // OnLoad is raised with null event args.
            OnLoad?.Invoke(this, null);
        }

        #endregion

    }
}
