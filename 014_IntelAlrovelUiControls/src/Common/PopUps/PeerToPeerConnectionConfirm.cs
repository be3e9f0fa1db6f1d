/*
 * Confirmation window for a peer-to-peer connection that closes itself as declined after 20
 * seconds unless the user answers first. Both buttons and the timer lead to PreClose, which tears
 * the timer down once and closes the window on the UI thread. The outcome is reported only from
 * the Closed handler: Positive if Accept was clicked, and Negative for any other close.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Intel.Alrovel.UiControls.Common.Presenters;

namespace Intel.Alrovel.UiControls.Common.PopUps
{
    /// <summary>
    ///     Interaction logic for PeerToPeerConnectionConfirm.xaml
    /// </summary>
    public partial class PeerToPeerConnectionConfirm
    {
        private bool _sentPositive;
        public PeerToPeerConnectionConfirm(MessagePupUpTwoActionsType twoActionsType, string messages, string subject = null)
        {
            InitializeComponent();
            TbSubject.Text = subject;
            TbMessage.Text = messages;
            TwoActionTypeChosen = twoActionsType;
            _shutdownTimer.Elapsed += shutdownTimer_Elapsed;
            _shutdownTimer.Start();
            

        }
        /// <summary>
        /// Write-only switch for the button captions: YesNo gives Yes/No, and any other value gives
        /// Accept/Cancel.
        /// </summary>
        MessagePupUpTwoActionsType TwoActionTypeChosen
        {
            set
            {
                if (value == MessagePupUpTwoActionsType.YesNo)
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
        }
        /// <summary>
        /// 20000 ms. System.Timers.Timer raises Elapsed on a thread-pool thread, which is why
        /// PreClose marshals the close to the dispatcher.
        /// </summary>
        private Timer _shutdownTimer = new Timer(20000);
        private void shutdownTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            PreClose(false);
        }

        private void ButtonAccept_OnClick(object sender, RoutedEventArgs e)
        {
            // Set before the IsActive check, so a click on an inactive window still makes a later
            // close report Positive.
            _sentPositive = true;
            if (IsActive)
            {
                PreClose(true);
            }

        }

        private void ButtonCancel_OnClick(object sender, RoutedEventArgs e)
        {
            if (IsActive)
            {
                PreClose(false);
            }
        }
        private void PreClose(bool isAccepted)
        {
            // The null check lets PreClose run more than once, such as a click racing the timer,
            // without touching a disposed timer.
            if (_shutdownTimer != null)
            {
                _shutdownTimer.Stop();
                _shutdownTimer.Elapsed -= shutdownTimer_Elapsed;
                _shutdownTimer.Dispose();
                _shutdownTimer = null;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                DialogResult = isAccepted;
                Close();

            });
        }

        private void MessagePopUpTwoActions_OnClosed(object sender, EventArgs e)
        {
            if (_sentPositive)
            {
                // The sender argument carries the auto-accept checkbox state as a boxed bool, not
                // the window.
                Positive?.Invoke(ChkAutoAccept.IsChecked == true, EventArgs.Empty);
            }
            else
            {
                Negative?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler Positive;
        public event EventHandler Negative;

        private void Windows_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
