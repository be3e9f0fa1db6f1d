/*
 * A participants button that raises ShowParticipants when the button is clicked, when the number
 * circle is pressed, or when a registered hot key fires. Both SetParticipantsButtonCmd overloads
 * register the same "ShowParticipants" hot key with the click handler, one scoped to a display
 * view id and one to a binding class type with a can-execute check. The connected count is passed
 * on to the circle control.
 */
using Intel.Alrovel.Common.HotKeys;
using Intel.Alrovel.Common.HotKeys.Client;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Intel.Alrovel.UiControls.Client.Display
{
    /// <summary>
    /// Interaction logic for ParticipantsIcon.xaml
    /// </summary>
    public partial class ParticipantsIcon
    {
        /// <summary>
        /// Raised with empty arguments, and the sender is always this icon, whichever of the three
        /// inputs triggered it.
        /// </summary>
        public event EventHandler ShowParticipants;

        public ParticipantsIcon()
        {
            InitializeComponent();
        }

        public void SetParticipantsButtonCmd(IClientHotKeysManager clientHotKeysManager,
            Guid displayViewId, params KeyModifierKeysPair[] keyModifierKeysPairs)
        {
            clientHotKeysManager.RegisterHotKey("ShowParticipants",
                "ShowParticipants", displayViewId,
                ParticipantsButton_OnClick, keyModifierKeysPairs);
        }

        /// <summary>
        /// The can-execute handler is handed to the hot key manager, so this overload lets the
        /// caller decide when the hot key may fire.
        /// </summary>
        public void SetParticipantsButtonCmd(IClientHotKeysManager clientHotKeysManager, Type bindingClassType,
            CanExecuteRoutedEventHandler canExecuteRoutedEventHandler, params KeyModifierKeysPair[] keyModifierKeysPairs)
        {
            clientHotKeysManager.RegisterHotKey("ShowParticipants",
                "ShowParticipants", bindingClassType, ParticipantsButton_OnClick, canExecuteRoutedEventHandler, keyModifierKeysPairs);
        }

        /// <summary>
        /// Forwards the count to the circle control without keeping a copy here.
        /// </summary>
        public void SetParticipantsNumberConnected(int participantNumber)
        {
            ParticipantNumberCircle.SetParticipantsNumberConnected(participantNumber);
        }
        #region Events

        private void ParticipantsButton_OnClick(object sender, RoutedEventArgs e)
        {
            ShowParticipants?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Pressing any mouse button on the count circle has the same effect as clicking the
        /// button.
        /// </summary>
        private void ParticipantNumberCircle_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            ShowParticipants?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
