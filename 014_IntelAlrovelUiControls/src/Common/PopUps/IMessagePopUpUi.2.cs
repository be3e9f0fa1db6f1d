/*
 * Contract for message popups with either a single OK button or two actions of a given
 * MessagePupUpTwoActionsType, with the choice reported through PositiveAction or NegativeAction.
 */
using System;
using Intel.Alrovel.UiControls.Common.Presenters;

namespace Intel.Alrovel.UiControls.Common.PopUps
{
    public interface IMessagePopUpUi
    {
        void ShowOkPopUp(string message);

        void ShowOkPopUp(string message, string subject);

        void ShowTwoActionPopUp(string message, MessagePupUpTwoActionsType twoActionsType);

        void ShowTwoActionPopUp(string message, string subject, MessagePupUpTwoActionsType twoActionsType);

        void ShowTwoActionPopUpRememberSelection(MessagePupUpTwoActionsType twoActionsType, string message, string subject = null);

        event EventHandler PositiveAction;

        event EventHandler NegativeAction;
    }
}
