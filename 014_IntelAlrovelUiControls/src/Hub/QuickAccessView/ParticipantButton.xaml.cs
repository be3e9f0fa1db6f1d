/*
 * A quick-access menu button that raises OpenParticipantView when clicked, switches
 * BtnParticipants between the on and off menu styles, and passes the connected-participant count
 * through to ParticipantNumberCircle. The constructor does not set Active, so the shown style is
 * whatever the XAML sets until Active or ChangeStyle is called.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using System.Windows.Media.Animation;
using Intel.Alrovel.UiControls.Lang;

namespace Intel.Alrovel.UiControls.Hub.QuickAccessView
{
    /// <summary>
    /// Interaction logic for ParticipantButton.xaml
    /// </summary>
    public partial class ParticipantButton : UserControl
    {
        bool _active;

        public ParticipantButton()
        {
            InitializeComponent();
        }

        public event EventHandler OpenParticipantView;
        public bool Active
        {
            get => _active;
            set
            {
                _active = value;
                BtnParticipants.Style = _active ? FindResource("QuickViewMenuOnButtonStyle") as Style : FindResource("QuickViewMenuOffButtonStyle") as Style;
            }
        }

        /// <summary>
        /// Reads the count from the circle control and writes it through
        /// SetParticipantsNumberConnected, so the circle itself holds the value.
        /// </summary>
        public int NumberOfParticipantsConnected
        {
            get => ParticipantNumberCircle.ParticipantsNumberConnected;
            set => ParticipantNumberCircle.SetParticipantsNumberConnected(value);
        }

        private void btnOpenParticipants_Click(object sender, RoutedEventArgs e)
        {
            OpenParticipantView?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Changes only the style and leaves _active as it was, so Active may not match what is
        /// shown.
        /// </summary>
        public void ChangeStyle(bool activate)
        {
            BtnParticipants.Style = activate ? FindResource("QuickViewMenuOnButtonStyle") as Style : FindResource("QuickViewMenuOffButtonStyle") as Style; 
        }
    }
}
