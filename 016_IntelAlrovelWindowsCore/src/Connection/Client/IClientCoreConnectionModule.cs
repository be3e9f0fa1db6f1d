using System;
using Intel.Alrovel.UiControls.Client.Display;


namespace Intel.Alrovel.Windows.Core.Connection.Client
{
    /// <summary>
    /// Client core connection module.
    /// </summary>
    public interface IClientCoreConnectionModule : IConnectionModule
    {
        /// <summary>
        /// Disconnect by close lid.
        /// </summary>
        bool DisconnectByCloseLid { get; set; }

        /// <summary>
        /// Show peer to peer start UI.
        /// </summary>
        void ShowPeerToPeerStartUi();

        /// <summary>
        /// Hide peer to peer start UI.
        /// </summary>
        void HidePeerToPeerStartUi();

        /// <summary>
        /// Receives the Alrovel Uri loaded event passed on by the client connection manager.
        /// </summary>
        void OnAlrovelUriLoaded(object sender, EventArgs eventArgs);
        /// <summary>
        /// Refreshes the header control from the given settings.
        /// </summary>
        void UpdateHeaderControl(SettingsInfo settingsInfo);
    }
}
