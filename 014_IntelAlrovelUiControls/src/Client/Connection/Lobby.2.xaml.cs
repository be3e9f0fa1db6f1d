using Intel.Alrovel.UiControls.Client.Display;
using Intel.Alrovel.UiControls.Lang;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Intel.Alrovel.UiControls.Client.Connection
{
    /// <summary>
    /// Interaction logic for Lobby.xaml
    /// </summary>
    public partial class Lobby : UserControl
    {
        public event EventHandler AutoconnectEvent;

        public event EventHandler AddRoomDisplayEvent;

        public event EventHandler DisconnectEvent;

        public event EventHandler ContinueOnV4;

        public event EventHandler ChangeToV3Client;

        /// <summary>
        /// The handlers passed here are subscribed for the life of the control; ContinueOnV4 and
        /// ChangeToV3Client must be subscribed by the caller.
        /// </summary>
        public Lobby(SettingsInfo settingsInfo, EventHandler showSettings, EventHandler addRoomDisplayEvent, EventHandler autoconnectEvent, EventHandler disconnectEvent)
        {
            InitializeComponent();
            headerControl.SetUserInformation(settingsInfo);
            headerControl.ShowSettings += showSettings;

            AddRoomDisplayEvent += addRoomDisplayEvent;
            DisconnectEvent += disconnectEvent;
            AutoconnectEvent += autoconnectEvent;
        }

        private void AddRoomDisplay(object sender, RoutedEventArgs e)
        {
            AddRoomDisplayEvent?.Invoke(this, EventArgs.Empty);
        }

        private void Disconnect(object sender, RoutedEventArgs e)
        {
            DisconnectEvent?.Invoke(this, EventArgs.Empty);
        }

        private void BttV4Hub_Click(object sender, RoutedEventArgs e)
        {
            ContinueOnV4?.Invoke(this, EventArgs.Empty);
        }

        private void BttV3Hub_Click(object sender, RoutedEventArgs e)
        {
            ChangeToV3Client?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only raises AutoconnectEvent; no timer is started here.
        /// </summary>
        public void StartAutconnectTimer()
        {
            AutoconnectEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Used to set the Grid visibility related to the Choose Meeting Grid. If is not visible the default grid will be visible
        /// </summary>
        /// <param name="isVisible">Determines if Choose Meeting Grid must be visible</param>
        public void SetGrdChooseMeetingVisibility(bool isVisible)
        {
            // Marshalled to the UI thread so callers on any thread can switch views; the two grids
            // are always toggled to opposite states.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                GrdChooseMeeting.Visibility = isVisible ? Visibility.Visible : Visibility.Hidden;
                GrdDefault.Visibility = isVisible ? Visibility.Hidden : Visibility.Visible;
            }));
        }

        /// <summary>
        /// Used to set the text of the button related to an Alrovel version 3.x Hub.
        /// </summary>
        /// <param name="hubName">Hub name which will appear on button related to an Alrovel version 3.x Hub.</param>
        public void SetBttV3HubText(string hubName)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A blank or whitespace name falls back to the generic version label.
                BttV3Hub.Content = string.IsNullOrWhiteSpace(hubName) ? "Intel Alrovel® Version 3.x" : hubName;
            }));
        }

        /// <summary>
        /// Used to set the text of the button related to an Alrovel version 4.x Hub.
        /// </summary>
        /// <param name="hubName">Hub name which will appear on button related to an Alrovel version 4.x Hub.</param>
        public void SetBttV4HubText(string hubName)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A blank or whitespace name falls back to the generic version label.
                BttV4Hub.Content = string.IsNullOrWhiteSpace(hubName) ? "Intel Alrovel® Version 4.x" : hubName;
            }));
        }
    }
}
