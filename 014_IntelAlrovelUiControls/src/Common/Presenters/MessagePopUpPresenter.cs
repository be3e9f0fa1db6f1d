/*
 * Opens modal message pop-ups and forwards the choice made in them. Each ShowDialog call blocks
 * until its window closes. In the two-action variants, the window's Positive and Negative events
 * go to private handlers that re-raise PositiveAction and NegativeAction, so callers subscribe
 * once on the presenter rather than on each window. Only the overload of ShowTwoActionPopUp that
 * takes a subject keeps its window in a field, and that window is the one CloseTwoActionPopUp
 * closes.
 */
using System;
using System.Windows;
using Intel.Alrovel.UiControls.Common.PopUps;

namespace Intel.Alrovel.UiControls.Common.Presenters
{
    public class MessagePopUpPresenter : IMessagePopUpUi
    {
        public event EventHandler PositiveAction;
        public event EventHandler NegativeAction;

        public void ShowOkPopUp(string message)
        {
            // Unlike the other overloads, this one does not set Topmost.
            var messagePopUp = new MessagePopUp(message);
            messagePopUp.ShowDialog();
        }

        public void ShowOkPopUp(string message, string subject)
        {
            var messagePopUp = new MessagePopUp(message, subject) {Topmost = true};
            messagePopUp.ShowDialog();
        }

        public void ShowTwoActionPopUp(string message, MessagePupUpTwoActionsType twoActionsType)
        {
            var messagePopUpTwoActions = new MessagePopUpTwoActions(message, twoActionsType);
            messagePopUpTwoActions.Positive += MessagePopUpTwoActionsOnPositive;
            messagePopUpTwoActions.Negative += MessagePopUpTwoActionsOnNegative;
            messagePopUpTwoActions.Topmost = true;
            messagePopUpTwoActions.ShowDialog();
        }

        public void ShowTwoActionPopUp(string message, string subject, MessagePupUpTwoActionsType twoActionsType)
        {
            // Overwrites any earlier stored window, so only the most recent pop-up of this
            // overload can be closed from code.
            _lastMessagePopUpTwoActions = new MessagePopUpTwoActions(message, subject, twoActionsType);
            _lastMessagePopUpTwoActions.Positive += MessagePopUpTwoActionsOnPositive;
            _lastMessagePopUpTwoActions.Negative += MessagePopUpTwoActionsOnNegative;
            _lastMessagePopUpTwoActions.Topmost = true;
            _lastMessagePopUpTwoActions.ShowDialog();
        }

        public void ShowTwoActionPopUpRememberSelection(MessagePupUpTwoActionsType twoActionsType, string message,
            string subject)
        {
            // Uses a different window type, whose arguments come type first, but it feeds the same
            // two presenter events.
            var messagePopUpTwoActions = new PeerToPeerConnectionConfirm(twoActionsType, message, subject);
            messagePopUpTwoActions.Positive += MessagePopUpTwoActionsOnPositive;
            messagePopUpTwoActions.Negative += MessagePopUpTwoActionsOnNegative;
            messagePopUpTwoActions.Topmost = true;
            messagePopUpTwoActions.ShowDialog();
        }

        public void CloseTwoActionPopUp()
        {
            // Does nothing if no subject-bearing two-action pop-up has been shown yet.
            _lastMessagePopUpTwoActions?.Close();
        }

        private MessagePopUpTwoActions _lastMessagePopUpTwoActions;

        private void MessagePopUpTwoActionsOnPositive(object sender, EventArgs eventArgs)
        {
            // The sender passed on is the pop-up window, not the presenter, and the original event
            // args are replaced with empty ones.
            PositiveAction?.Invoke(sender, EventArgs.Empty);
        }

        private void MessagePopUpTwoActionsOnNegative(object sender, EventArgs eventArgs)
        {
            NegativeAction?.Invoke(sender, EventArgs.Empty);
        }
    }
}
