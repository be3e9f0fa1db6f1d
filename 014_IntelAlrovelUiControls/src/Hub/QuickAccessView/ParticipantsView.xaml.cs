/*
 * Shows session participants as icons in the grid GrdParticipantsTable, each a Viewbox tagged with
 * its UserInfo and wrapping a ParticipantControl. Icons are added, refreshed and removed by
 * matching the user's Id. Disconnect requests from individual icons and clicks on the lock check
 * box are re-raised as this view's own events. Lock status pushed in through OnLockChange is
 * mirrored onto the same check box.
 */
namespace Intel.Alrovel.UiControls.Hub.QuickAccessView
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using Intel.Alrovel.Common.Core;
    using Intel.Alrovel.Common.Context;
    using Intel.Alrovel.Common.Module;

    public partial class ParticipantsView : UserControl, IParticipantsView
    {
        public event EventHandler<UserInfo> DisconnectUserEvent;
        public event EventHandler<bool> LockStatusUpdatedByHubUser;

        /// <summary>
        /// Counts the table's children, one per participant added through AddParticipant.
        /// </summary>
        public int ParticipantsCount
        {
            get
            {
                return GrdParticipantsTable.Children.Count;
            }
        }

        public double ParticipantsTableHeight
        {
            get
            {
                return GrdParticipantsTable.Height;
            }

            set
            {
                GrdParticipantsTable.Height = value;
            }
        }

        public double ParticipantsTableWidth
        {
            get
            {
                return GrdParticipantsTable.Width;
            }

            set
            {
                GrdParticipantsTable.Width = value;
            }
        }

        public ParticipantsView()
        {
            InitializeComponent();
        }

        public void AddParticipant(UserInfo userInfo, int sizeIcon, double marginIcon)
        {
            // One-based position handed to the new control. With three icons present the new one
            // gets 4, and since removals don't renumber, a later add can reuse a number still
            // shown.
            int count = GrdParticipantsTable.Children.Count + 1;

            var viewBox = new Viewbox();
            viewBox.Width = viewBox.Height = sizeIcon;
            viewBox.Margin = new Thickness(marginIcon);
            // The Tag lets RemoveParticipant match users without reaching into the child control.
            viewBox.Tag = userInfo;
            
            var participantControl = new ParticipantControl(userInfo, count);
            participantControl.Cursor = System.Windows.Input.Cursors.Hand;
            // Each icon's disconnect request is routed through DisconnectUser, which re-raises it
            // with this view as sender.
            participantControl.DisconnectUserEvent += DisconnectUser;
            viewBox.Child = participantControl;
            GrdParticipantsTable.Children.Add(viewBox);
        }

        /// <summary>
        /// Any status other than Locked unchecks the box.
        /// </summary>
        public void OnLockChange(LockStatus status)
        {
            if (status == LockStatus.Locked)
            {
                LockSessionCb.IsChecked = true;
            }
            else
            {
                LockSessionCb.IsChecked = false;
            }
        }

        /// <summary>
        /// Refreshes every icon whose user has the same Id, not only the first; Viewboxes without a
        /// ParticipantControl child are skipped.
        /// </summary>
        public void OnUserChanged(UserInfo userInfo)
        {
            foreach (var child in GrdParticipantsTable.Children)
            {
                var viewbox = (Viewbox)child;
                var participant = viewbox.Child as ParticipantControl;

                if (participant != null)
                {
                    if (participant.User.Id == userInfo.Id)
                    {
                        participant.SetUpParticipant(userInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Removes only the first icon whose tagged user has the same Id; with no match the table
        /// is left unchanged.
        /// </summary>
        public void RemoveParticipant(UserInfo userInfo)
        {
            Viewbox participantToRemove = null;
            foreach (Viewbox child in GrdParticipantsTable.Children)
            {
                var user = (UserInfo)child.Tag;
                if (user.Id == userInfo.Id)
                {
                    participantToRemove = child;
                    break;
                }
            }

            if (participantToRemove != null)
            {
                GrdParticipantsTable.Children.Remove(participantToRemove);
            }
        }

        private void DisconnectUser(object sender, UserInfo e)
        {
            this.DisconnectUserEvent?.Invoke(this, e);
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // An indeterminate (null) check state is reported as false.
            this.LockStatusUpdatedByHubUser?.Invoke(this, LockSessionCb.IsChecked.GetValueOrDefault());
        }
    }
}
