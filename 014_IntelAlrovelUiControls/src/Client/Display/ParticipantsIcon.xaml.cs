/*
 * A user control that raises its ShowParticipants event from two sources: a click reported by the
 * inner number circle, or a hot key registered through the client hot keys manager. It also passes
 * the connected participant count on to that circle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Intel.Alrovel.Common.HotKeys;
using Intel.Alrovel.Common.HotKeys.Client;

namespace Intel.Alrovel.UiControls.Client.Display
{
    /// <summary>
    ///     Interaction logic for ParticipantsIcon.xaml
    /// </summary>
    public partial class ParticipantsIcon : UserControl
    {
        public event EventHandler ShowParticipants;

        public ParticipantsIcon()
        {
            InitializeComponent();
            // The circle's own event goes through the same handler, so listeners always see this
            // control as the sender.
            ParticipantNumberCircle.ShowParticipants += ParticipantsButton_OnClick;
        }

        public void SetParticipantsButtonCmd(IClientHotKeysManager clientHotKeysManager, Guid displayViewId,
            params KeyModifierKeysPair[] keyModifierKeysPairs)
        {
            // This overload scopes the hot key to a display view id and can take several key
            // combinations.
            clientHotKeysManager.RegisterHotKey("ShowParticipants", "ShowParticipants", displayViewId,
                ParticipantsButton_OnClick, keyModifierKeysPairs);
        }

        public void SetParticipantsButtonCmd(IClientHotKeysManager clientHotKeysManager, Type bindingClassType,
            CanExecuteRoutedEventHandler canExecuteRoutedEventHandler, params KeyModifierKeysPair[] keyModifierKeysPairs)
        {
            // This overload binds the hot key to a class type, and the caller's handler decides
            // when the command can run.
            clientHotKeysManager.RegisterHotKey("ShowParticipants", "ShowParticipants", bindingClassType,
                ParticipantsButton_OnClick, canExecuteRoutedEventHandler, keyModifierKeysPairs);
        }

        public void SetParticipantsNumberConnected(int participantNumber)
        {
            ParticipantNumberCircle.SetParticipantsNumberConnected(participantNumber);
        }

        private void ParticipantsButton_OnClick(object sender, EventArgs e)
        {
            // The incoming sender and args are dropped, so subscribers always get this control and
            // EventArgs.Empty.
            ShowParticipants?.Invoke(this, EventArgs.Empty);
        }
    }
}
