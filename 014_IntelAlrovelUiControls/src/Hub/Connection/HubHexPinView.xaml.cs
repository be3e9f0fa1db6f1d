/*
 * Shows a hex PIN string in a text block that becomes visible when the first value is set.
 */
using System.Windows;
using System.Windows.Controls;

namespace Intel.Alrovel.UiControls.Hub.Connection
{
    /// <summary>
    /// Interaction logic for HubHexPinView.xaml
    /// </summary>
    public partial class HubHexPinView : UserControl
    {
        public HubHexPinView()
        {
            InitializeComponent();
        }

        public void SetHexPin(string hexPin)
        {
            // Queued on the control's dispatcher so callers on any thread can set the PIN; the
            // text changes later, not before the call returns.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                TextBlockHexPin.Text = hexPin;
                TextBlockHexPin.Visibility = Visibility.Visible;
            }));
        }
    }
}
