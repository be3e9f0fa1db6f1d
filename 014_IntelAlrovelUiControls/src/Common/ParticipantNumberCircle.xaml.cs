/*
 * Shows the number of connected participants, keeps the text block's automation name equal to the
 * shown text, collapses the counter grid while the count is zero, and raises ShowParticipants when
 * its button is clicked.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace Intel.Alrovel.UiControls.Common
{
    /// <summary>
    /// Interaction logic for ParticipantNumberCircle.xaml
    /// </summary>
    public partial class ParticipantNumberCircle : UserControl
    {
        /// <summary>
        /// Raised when the participant counter is selected.
        /// </summary>
        public event EventHandler ShowParticipants;
        /// <summary>
        /// Setting this property directly does not refresh the text or the visibility; only
        /// SetParticipantsNumberConnected does that.
        /// </summary>
        public int ParticipantsNumberConnected { get; set; }

        public ParticipantNumberCircle()
        {
            InitializeComponent();
            ParticipantsNumberConnected = 0;
            ParticipantsNumber.Text = ParticipantsNumberConnected.ToString();
            ParticipantsNumber.SetValue(AutomationProperties.NameProperty, ParticipantsNumber.Text);
            ParticipantNumberGrid.Visibility = ParticipantsNumberConnected == 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        public void SetParticipantsNumberConnected(int participantNumber)
        {
            // Negative counts are clamped, so -3 shows "0" and hides the counter.
            participantNumber = participantNumber < 0 ? 0 : participantNumber;
            ParticipantsNumberConnected = participantNumber;
            ParticipantsNumber.Text = participantNumber.ToString();
            ParticipantsNumber.SetValue(AutomationProperties.NameProperty, ParticipantsNumber.Text);

            //Participant Counter needs to be hidden while there are no participants connected
            ParticipantNumberGrid.Visibility = ParticipantsNumberConnected == 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        private void ParticipantsButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The control itself is passed as sender; nothing happens when no handler is attached.
            ShowParticipants?.Invoke(this, EventArgs.Empty);
        }

    }

}
