using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Intel.Alrovel.UiControls.Client.Display
{
    /// <summary>
    /// Interaction logic for Commands.xaml
    /// </summary>
    public partial class Commands
    {
        #region Public Events

        /// <summary>
        /// Request Disconnect Event
        /// </summary>
        public event EventHandler DisconnectRequest;

        /// <summary>
        /// Request Lock Event
        /// </summary>
        public event EventHandler LockRequest;

        /// <summary>
        /// Request Unlock Event
        /// </summary>
        public event EventHandler UnlockRequest;

        /// <summary>
        /// Request End Session Event
        /// </summary>
        public event EventHandler EndSessionRequest;

        /// <summary>
        /// Request Session Context Event
        /// </summary>
        public event EventHandler SessionContextRequest;

        /// <summary>
        /// Request Promoting self to Moderator
        /// </summary>
        public event EventHandler PromoteMeToModerator;

        /// <summary>
        /// Request to promote user to a role
        /// </summary>
        public event EventHandler PromoteUserToRole;

        #endregion Public Events

        #region Public Properties
        /// <summary>
        /// Determine whether to print echo message or not
        /// </summary>
        public bool PrintEcho { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public Commands()
        {
            InitializeComponent();
        }
        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Prints an incoming message to the Messages List Box
        /// </summary>
        /// <param name="message">string to print</param>
        public void PrintMessage(string message)
        {
            // Can be called from any thread, since the message is added on the dispatcher. The
            // list keeps every message until ClearPrintedMessagesList runs.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Update MessageList ListBox - containing all messages - on main UI thread
                MessageList.Items.Add(message);
                // A null or unchecked box turns auto-scroll off.
                if (CheckBoxAutoScroll?.IsChecked == true)
                {
                    // Relies on the ListBox template having a Border whose first child is the
                    // ScrollViewer. Another template makes these casts throw.
                    ScrollViewer myScrollViewer = (ScrollViewer)VisualTreeHelper.GetChild((Border)VisualTreeHelper.GetChild(MessageList, 0), 0);
                    myScrollViewer.ScrollToBottom();
                }
            }));
        }

        /// <summary>
        /// Clear messages list
        /// </summary>
        public void ClearPrintedMessagesList()
        {
            // Queued the same way as PrintMessage, so a message queued earlier is added before the
            // clear runs.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Update MessageList ListBox - containing all messages - on main UI thread
                MessageList.Items.Clear();
            }));
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// disconnect button click
        /// </summary>
        private void ButtonDisconnect_Click(object sender, RoutedEventArgs e)
        {
            // Events in this class are raised with a null sender.
            DisconnectRequest?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// lock button click
        /// </summary>
        private void ButtonLock_Click(object sender, RoutedEventArgs e)
        {
            LockRequest?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// unlock button click
        /// </summary>
        private void ButtonUnlock_Click(object sender, RoutedEventArgs e)
        {
            UnlockRequest?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// end session click
        /// </summary>
        private void ButtonEndSession_Click(object sender, RoutedEventArgs e)
        {
            EndSessionRequest?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// session context request button click
        /// </summary>
        private void ButtonSessionContextRequest_Click(object sender, RoutedEventArgs e)
        {
            SessionContextRequest?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Print echo message check box update
        /// </summary>
        private void CheckBoxPrintEcho_Checked(object sender, RoutedEventArgs e)
        {
            // Handles both Checked and Unchecked, and a null state counts as false.
            PrintEcho = CheckBoxPrintEcho?.IsChecked ?? false;
        }
        #endregion Private Methods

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
