/*
 * Wraps a disconnect action in a user control that a hotkey can trigger. SetDisconnectButtonCmd
 * registers the private click handler with the hotkey manager for one display view, and that
 * handler passes each trigger on as DisconnectClicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Intel.Alrovel.Common.Diagnostics;
using Intel.Alrovel.Common.HotKeys;
using Intel.Alrovel.Common.HotKeys.Client;

namespace Intel.Alrovel.UiControls.Client.Connection
{
    public partial class DisconnectIcon : UserControl
    {
        public DisconnectIcon()
        {
            InitializeComponent();
        }

        public event EventHandler DisconnectClicked;

        public void SetDisconnectButtonCmd(IClientHotKeysManager clientHotKeysManager, Guid displayViewId, params KeyModifierKeysPair[] keyModifierKeysPairs)
        {
            clientHotKeysManager.RegisterHotKey("Disconnect", "Disconnect", displayViewId, ButtonDisconnect_Click, keyModifierKeysPairs);
        }

        private void ButtonDisconnect_Click(object sender, RoutedEventArgs e)
        {
            if (DisconnectClicked != null)
            {
                // Subscribers receive null event args.
                DisconnectClicked(this, null);
            }
        }
    }
}
