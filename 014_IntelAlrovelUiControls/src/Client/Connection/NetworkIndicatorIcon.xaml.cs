using System;
using System.Windows;
using System.Windows.Controls;
using Intel.Alrovel.Common.Util;
using Intel.Alrovel.UiControls.Lang;

namespace Intel.Alrovel.UiControls.Client.Connection
{
    /// <summary>
    /// Interaction logic for NetworkIndicatorIcon.xaml
    /// </summary>
    public partial class NetworkIndicatorIcon : UserControl
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public NetworkIndicatorIcon()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Indicate good network status
        /// </summary>
        public void StatusGood()
        {
            // BeginInvoke queues the change on the application's UI thread, so this can be called
            // from any thread and returns before the icon changes.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => IndicatorNetwork.StatusGood()));
        }

        /// <summary>
        /// Indicate ok network status
        /// </summary>
        public void StatusOk()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => IndicatorNetwork.StatusOk()));
        }

        /// <summary>
        /// Indicate poor network status
        /// </summary>
        public void StatusPoor()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => IndicatorNetwork.StatusPoor()));
        }

        /// <summary>
        /// Sets the hub name for the network connection
        /// </summary>
        /// <param name="servername">the name of the hub</param>
        public void SetHubNameConnection(string servername)
        {
            // Content is set directly, not through the dispatcher, so this must be called on the
            // UI thread.
            TxtConecctedTo.Content = string.Format(StringResources.U4_Main_Connectedto, servername);
        }

        /// <summary>
        /// Clears the hub name for the network connection
        /// </summary>
        public void ClearHubNameConnection()
        {
            // Queued on the UI thread like the status methods; the resource text is shown without
            // any hub name.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => TxtConecctedTo.Content = StringResources.U4_Main_Connectedto));
        }
        #endregion
    }
}
