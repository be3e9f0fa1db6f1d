/*
 * Wraps the network icon with a "connected to" label. The status methods and
 * ClearHubNameConnection queue their work on the application dispatcher with BeginInvoke, so they
 * can be called from any thread and return before the display changes.
 */
using System.Windows;
using System.Windows.Controls;
using Intel.Alrovel.UiControls.Lang;

namespace Intel.Alrovel.UiControls.Client.Connection
{
    /// <summary>
    /// Interaction logic for NetworkIndicatorIcon.xaml
    /// </summary>
    public partial class NetworkIndicatorIcon : UserControl
    {
        public NetworkIndicatorIcon()
        {
            InitializeComponent();
        }

        public void StatusGood()
        {
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                IndicatorNetwork.StatusGood();
            }));
        }

        public void StatusOk()
        {
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                IndicatorNetwork.StatusOk();
            }));
        }

        public void StatusPoor()
        {
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                IndicatorNetwork.StatusPoor();
            }));
        }

        /// <summary>
        /// Set connection hub name 
        /// </summary>
        /// <param name="servername">hub's name which client is connecting</param>
        public void SetHubNameConnection(string servername)
        {
            // Unlike the other setters, this writes the label directly, so it must run on the UI
            // thread. servername fills the placeholder in the localized format string.
            TxtConecctedTo.Content = string.Format(StringResources.U4_Main_Connectedto, servername);
        }

        /// <summary>
        /// Sets the connection hub name to an empty value 
        /// </summary>

        public void ClearHubNameConnection()
        {
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                // Assigns the localized string unformatted, so no hub name is substituted into it.
                TxtConecctedTo.Content = StringResources.U4_Main_Connectedto;
            }));
        }
    }
}
