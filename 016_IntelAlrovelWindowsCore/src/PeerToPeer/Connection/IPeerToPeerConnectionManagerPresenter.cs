using System.Windows;
using Intel.Alrovel.UiControls.Hub.Connection;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Connection
{
    /// <summary>
    /// Interface to format the control to be used in this plugin assembly
    /// </summary>
    public interface IPeerToPeerConnectionManagerPresenter
    {
        /// <summary>
        /// Gets the View model of the user control  
        /// </summary>
        /// <returns></returns>
        IHubPinView GetHubPinView();

        /// <summary>
        /// Transforms the Model from the user interface context to the representation model for this 
        /// plugin assembly context.
        /// </summary>
        /// <param name="hubPinView">the pin view to return as a control</param>
        /// <returns>the user control created.</returns>
        FrameworkElement ToFrameworkElement(IHubPinView hubPinView);
    }
}
