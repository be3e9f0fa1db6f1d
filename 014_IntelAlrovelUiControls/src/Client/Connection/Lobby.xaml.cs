using System;
using System.Windows;
using System.Windows.Controls;
using Intel.Alrovel.Common.Diagnostics;
using Intel.Alrovel.UiControls.Client.Display;

namespace Intel.Alrovel.UiControls.Client.Connection
{
    /// <summary>
    ///     Lobby screen.
    /// </summary>
    public partial class Lobby : UserControl
    {
        /// <summary>
        /// Only these three events are wired here. ContinueOnV4 and ChangeToV3Client must be
        /// subscribed by the caller after construction.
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

        /// <summary>
        ///     Fires when this panel is clicked and this should autoconnect with the first shortcode found in remove displays.
        /// </summary>
        public event EventHandler AutoconnectEvent;

        /// <summary>
        ///     Fires when this panel is clicked and this shows the wizard for add a new room display.
        /// </summary>
        public event EventHandler AddRoomDisplayEvent;

        /// <summary>
        ///     Fires when this panel is clicked and this should disconnect with current room.
        /// </summary>
        public event EventHandler DisconnectEvent;

        /// <summary>
        ///     Fires when this panel is clicked and this should continue on V4
        /// </summary>
        public event EventHandler ContinueOnV4;

        /// <summary>
        ///    Fires when this panel is clicked and this should change to V3 client
        /// </summary>
        public event EventHandler ChangeToV3Client;

        private void AddRoomDisplay(object sender, RoutedEventArgs e)
        {
            if (AddRoomDisplayEvent != null)
            {
                AddRoomDisplayEvent(this, EventArgs.Empty);
            }
        }

        private void Disconnect(object sender, RoutedEventArgs e)
        {
            if (DisconnectEvent != null)
            {
                DisconnectEvent(this, EventArgs.Empty);
            }
        }

        private void BttV4Hub_Click(object sender, RoutedEventArgs e)
        {
            if (ContinueOnV4 != null)
            {
                ContinueOnV4(this, EventArgs.Empty);
            }
        }

        private void BttV3Hub_Click(object sender, RoutedEventArgs e)
        {
            if (ChangeToV3Client != null)
            {
                ChangeToV3Client(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises AutoconnectEvent synchronously on the calling thread; nothing is scheduled here.
        /// </summary>
        public void StartAutconnectTimer()
        {
            if (AutoconnectEvent != null)
            {
                AutoconnectEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Posted to the UI dispatcher, so any thread may call it, but the change lands after this
        /// method returns.
        /// </summary>
        public void SetGrdChooseMeetingVisibility(bool isVisible)
        {
            Application.Current.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    // Both grids occupy row 1 and are always set opposite, so exactly one is
                    // shown. Hidden keeps the hidden grid's layout space, unlike Collapsed.
                    GrdChooseMeeting.Visibility = isVisible ? Visibility.Visible : Visibility.Hidden;
                    GrdDefault.Visibility = isVisible ? Visibility.Hidden : Visibility.Visible;
            }));
        }

        public void SetBttV3HubText(string hubName)
        {
            Application.Current.Dispatcher.BeginInvoke(
            new Action(() =>
            {
                // A null, empty or whitespace hub name falls back to the default version 3 label.
                // The version 4 button follows the same rule.
                BttV3Hub.Content = string.IsNullOrWhiteSpace(hubName) ? "Intel Alrovel® Version 3.x" : hubName;
            }));
        }

        public void SetBttV4HubText(string hubName)
        {
            Application.Current.Dispatcher.BeginInvoke(
            new Action(() =>
            {
                BttV4Hub.Content = string.IsNullOrWhiteSpace(hubName) ? "Intel Alrovel® Version 4.x": hubName;
            }));
        }
    }
}
