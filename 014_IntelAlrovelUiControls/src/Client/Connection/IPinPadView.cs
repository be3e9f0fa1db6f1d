/*
 * Declares the contract a PIN entry view offers its presenter. The presenter can set the PIN and
 * error message, forward key entries and paste or host-session commands, and toggle the hub and
 * peer-to-peer options. It listens for PinEntered, ShowSettings, ContinueOnV4, ChangeToV3Client
 * and PeerToPeerSelected.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Intel.Alrovel.Common.Display.Client;
using Intel.Alrovel.UiControls.Client.Display;

namespace Intel.Alrovel.UiControls.Client.Connection
{
    public interface IPinPadView
    {
        ClientDisplayView AllocatedView { get; set; }

        /// <summary>
        /// The current PIN text; PinEntered delivers the entered value to subscribers as a string.
        /// </summary>
        string Pin { get; set; }

        Visibility ErrorMessageVisibility { get; set; }

        string ErrorMessageContent { set; }

        void SendKeyEntry(string key);

        void SettingsUpdated(SettingsInfo settingsInfo);

        void ProcessKeyEntry(string key);

        void ClearPin();

        /// <summary>
        /// These members only change what the view shows; each implementation decides how the hub
        /// name and peer-to-peer option appear.
        /// </summary>
        void SetGrdChooseHubIsVisible(bool isVisible);
        void SetBttV3HubText(string hubName);
        void SetBttV4HubText(string hubName);
        void ShowPeerToPeerOption();
        void HidePeerToPeerOption();

        void PasteCommandInvoked(object sender, ExecutedRoutedEventArgs e);

        void HostSessionCommandInvoked(object sender, ExecutedRoutedEventArgs e);

        event EventHandler<string> PinEntered;

        event EventHandler ShowSettings;

        event EventHandler ContinueOnV4;

        event EventHandler ChangeToV3Client;

        event EventHandler PeerToPeerSelected;

        void ShowGuestAccessMessages(bool isGuestAccess);
    }
}
