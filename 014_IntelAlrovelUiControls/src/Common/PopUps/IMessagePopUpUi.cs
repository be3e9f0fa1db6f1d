/*
 * Contract for message pop-ups with either a single OK button or two actions; the two-action
 * variants report the user's choice through the PositiveAction and NegativeAction events.
 */
using System;
using Intel.Alrovel.UiControls.Common.Presenters;

namespace Intel.Alrovel.UiControls.Common.PopUps
{
    public interface IMessagePopUpUi
    {
        event EventHandler PositiveAction;

        event EventHandler NegativeAction;

        void ShowOkPopUp(string message);

        void ShowOkPopUp(string message, string subject);

        void ShowTwoActionPopUp(string message, MessagePupUpTwoActionsType twoActionsType);

        void ShowTwoActionPopUp(string message, string subject, MessagePupUpTwoActionsType twoActionsType);

        /// <summary>
        /// Takes the button type first, unlike the other two-action overloads.
        /// </summary>
        void ShowTwoActionPopUpRememberSelection(MessagePupUpTwoActionsType twoActionsType, string message, string subject = null);

        void CloseTwoActionPopUp();
    }
}
