/*
 * Base UI manager contract exposing the message pop-up UI.
 */
using Intel.Alrovel.UiControls.Common.PopUps;
using Intel.Alrovel.Windows.Core.Context;

namespace Intel.Alrovel.Windows.Core.Ui
{
    public interface IUiManager
    {
        IMessagePopUpUi MessagePopUpUi { get; }
    }
}
