using Intel.Alrovel.UiControls.Common.PopUps;
using Intel.Alrovel.UiControls.Common.Presenters;
using Intel.Alrovel.Windows.Core.Ui.Client;

namespace Intel.Alrovel.Windows.Core.Ui
{
    /// <summary>
    /// Client UI Manager
    /// </summary>
    public class ClientUiManager : IClientUiManager
    {
        /// <summary>
        /// Gets MessagePopUpUi
        /// </summary>
        /// <returns>IMessagePopUpUi instance</returns>
        public IMessagePopUpUi MessagePopUpUi
        {
            // A new presenter is created on every read, so two reads never share pop-up state.
            get { return new MessagePopUpPresenter(); }
        }
    }
}
