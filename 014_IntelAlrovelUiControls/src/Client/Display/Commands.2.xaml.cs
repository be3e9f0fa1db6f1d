/*
 * A user control that turns its buttons into request events for whatever code subscribes, and
 * keeps a list of printed text messages. The click handlers do no work themselves: each one raises
 * a matching event with a null sender and EventArgs.Empty, so subscribers learn only which request
 * was made. PrintMessage and ClearPrintedMessagesList queue their list changes on the control's
 * dispatcher, so they can be called from any thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Intel.Alrovel.Theme;

namespace Intel.Alrovel.UiControls.Client.Display
{
    /// <summary>
    /// Interaction logic for Commands.xaml
    /// </summary>
    public partial class Commands : UserControl
    {
        /// <summary>
        /// Every one of these events is raised with a null sender and EventArgs.Empty, so a handler
        /// shared by several of them cannot tell them apart from its arguments.
        /// </summary>
        public event EventHandler DisconnectRequest;
        public event EventHandler LockRequest;
        public event EventHandler UnlockRequest;
        public event EventHandler EndSessionRequest;
        public event EventHandler SessionContextRequest;
        public event EventHandler PromoteMeToModerator;
        public event EventHandler PromoteUserToRole;

        /// <summary>
        /// Set in this code only by the echo checkbox handler; the control itself never reads it.
        /// </summary>
        public bool PrintEcho { get; set; }

        public Commands()
        {
            InitializeComponent();
        }

        public void PrintMessage(string message)
        {
            // BeginInvoke returns at once and the message appears later; calls queued at the same
            // priority run in order, so messages keep their call order.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                MessageList.Items.Add(message);

                // A missing checkbox or an indeterminate (null) state counts as unchecked, so no
                // scrolling happens.
                if (CheckBoxAutoScroll?.IsChecked ?? false)
                {
                    // Reaches the ListBox's internal ScrollViewer through its template: the first
                    // visual child must be a Border whose first child is the ScrollViewer, or
                    // these casts throw InvalidCastException.
                    var border = (Border)VisualTreeHelper.GetChild(MessageList, 0);
                    var scrollViewer = (ScrollViewer)VisualTreeHelper.GetChild(border, 0);
                    scrollViewer.ScrollToBottom();
                }
            }));
        }

        public void ClearPrintedMessagesList()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                MessageList.Items.Clear();
            }));
        }

        private void ButtonDisconnect_Click(object sender, RoutedEventArgs e)
        {
            DisconnectRequest?.Invoke(null, EventArgs.Empty);
        }

        private void ButtonLock_Click(object sender, RoutedEventArgs e)
        {
            LockRequest?.Invoke(null, EventArgs.Empty);
        }

        private void ButtonUnlock_Click(object sender, RoutedEventArgs e)
        {
            UnlockRequest?.Invoke(null, EventArgs.Empty);
        }

        private void ButtonEndSession_Click(object sender, RoutedEventArgs e)
        {
            EndSessionRequest?.Invoke(null, EventArgs.Empty);
        }

        private void ButtonSessionContextRequest_Click(object sender, RoutedEventArgs e)
        {
            SessionContextRequest?.Invoke(null, EventArgs.Empty);
        }

        private void CheckBoxPrintEcho_Checked(object sender, RoutedEventArgs e)
        {
            // Reads the box's current state instead of assuming true, so the same handler gives
            // false if it also runs on uncheck; a null state gives false.
            PrintEcho = CheckBoxPrintEcho?.IsChecked ?? false;
        }

        private void ButtonSessionModeratorRequest_OnClick(object sender, RoutedEventArgs e)
        {
            PromoteMeToModerator?.Invoke(null, EventArgs.Empty);
        }

        private void ButtonSessionRoleRequest_OnClick(object sender, RoutedEventArgs e)
        {
            PromoteUserToRole?.Invoke(null, EventArgs.Empty);
        }
    }
}
