/*
 * Code-behind for a counter badge that shows a non-negative number and raises
 * ShowCounterNotification when its button handler runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Intel.Alrovel.UiControls.Common
{
    public partial class HtmlNumberCircle
    {
        public event EventHandler ShowCounterNotification;
		
        /// <summary>
        /// Setting this property directly leaves the text and visibility unchanged; only
        /// SetNumberNotification updates them.
        /// </summary>
        public int NumberNotification { get; set; }

        public HtmlNumberCircle()
        {
            InitializeComponent();
        }

        public void SetNumberNotification(int number)
        {
            // Negative input is clamped, so -3 is stored and shown as 0 and the grid collapses,
            // while 5 shows "5" with the grid visible.
            number = number < 0 ? 0 : number;
            NumberNotification = number;
            HtmlNumber.Text = NumberNotification.ToString();
            HtmlNumberGrid.Visibility = NumberNotification == 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        private void ParticipantsButton_OnClick(object sender, RoutedEventArgs e)
        {
            ShowCounterNotification?.Invoke(this, EventArgs.Empty);
        }
    }
}
