/*
 * A user control that offers a disconnect action. Its click handler raises DisconnectClicked, and
 * SetDisconnectButtonCmd registers that same handler with a client hot-key manager, so key
 * combinations trigger it as well.
 */
using Intel.Alrovel.Common.HotKeys;
using Intel.Alrovel.Common.HotKeys.Client;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Intel.Alrovel.UiControls.Client.Connection
{
    /// <summary>
    /// Interaction logic for DisconnectIcon.xaml
    /// </summary>
    public partial class DisconnectIcon : UserControl
    {
        public event EventHandler DisconnectClicked;

        public DisconnectIcon()
        {
            InitializeComponent();
        }

        public void SetDisconnectButtonCmd(IClientHotKeysManager clientHotKeysManager, Guid displayViewId, params KeyModifierKeysPair[] keyModifierKeysPairs)
        {
            clientHotKeysManager.RegisterHotKey("Disconnect",
                "Disconnect", displayViewId, ButtonDisconnect_Click, keyModifierKeysPairs);
        }

        private void ButtonDisconnect_Click(object sender, RoutedEventArgs e)
        {
            // Subscribers receive null event arguments, not EventArgs.Empty.
            DisconnectClicked?.Invoke(this, null);
        }
    }
}
