using Intel.Alrovel.UiControls.Hub.Connection;
using System.Windows;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Connection
{
    /// <summary>
    /// Provide functionality for the connection manager to create the hub pin view
    /// </summary>
    public class PeerToPeerConnectionManagerPresenter : IPeerToPeerConnectionManagerPresenter
    {
        /// <summary>
        /// Get a new instance of the HubPinView object
        /// </summary>
        /// <returns>New HubPinView object</returns>
        public IHubPinView GetHubPinView()
        {
            HubPinView hubPinView = null;

            Application.Current.Dispatcher.Invoke(() =>
            {
                var primaryDisplay = new Common.Display.PhysicalDisplay { Size = new Common.Display.AlrovelDisplayRect() };
                hubPinView = new HubPinView(primaryDisplay);
            });

            return hubPinView;
        }

        /// <summary>
        /// Cast HubPinView as FrameworkElement because of the mix of wpf and uwp
        /// </summary>
        /// <param name="hubPinView">Hub pin view needed to be cast</param>
        /// <returns>The hub pin view as FrameworkElement, or null if it is not a HubPinView</returns>
        public FrameworkElement ToFrameworkElement(IHubPinView hubPinView)
        {
            if (hubPinView is HubPinView itemsControl)
            {
                return itemsControl;
            }

            return null;
        }
    }
}
