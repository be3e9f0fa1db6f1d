using System;
using System.Windows;
using System.Windows.Input;
using Intel.Alrovel.UiControls.Common.Presenters;

namespace Intel.Alrovel.UiControls.Common.PopUps
{
    /// <summary>
    /// Two-button pop-up (Yes/No or Accept/Cancel). Either button closes it; Positive or Negative is raised
    /// once it has closed, Negative also when it is closed any other way.
    /// </summary>
    public partial class MessagePopUpTwoActions
    {
        private bool _accepted;

        public event EventHandler Positive;
        public event EventHandler Negative;

        public MessagePopUpTwoActions(string message, MessagePupUpTwoActionsType twoActionsType)
            : this(message, null, twoActionsType)
        {
        }

        public MessagePopUpTwoActions(string message, string subject, MessagePupUpTwoActionsType twoActionsType)
        {
            InitializeComponent();
            TbSubject.Text = subject;
            TbMessage.Text = message;
            if (twoActionsType == MessagePupUpTwoActionsType.YesNo)
            {
                ButtonAccept.Content = "Yes";
                ButtonCancel.Content = "No";
            }
            else
            {
                ButtonAccept.Content = "Accept";
                ButtonCancel.Content = "Cancel";
            }
        }

        private void ButtonAccept_OnClick(object sender, RoutedEventArgs e)
        {
            _accepted = true;
            Close();
        }

        private void ButtonCancel_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void MessagePopUpTwoActions_OnClosed(object sender, EventArgs e)
        {
            if (_accepted)
            {
                Positive?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                Negative?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Windows_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
