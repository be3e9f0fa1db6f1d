/*
 * Shows connected users as a grid of ParticipantControl tiles, each wrapped in a Viewbox tagged
 * with its UserInfo, and keeps the grid size in step with the tile count. Connect, change and
 * disconnect notifications add, refresh or remove tiles by matching on user Id. Disconnect clicks
 * from tiles and changes to the lock checkbox are passed outward through this view's events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Intel.Alrovel.Common.Core;
using Cursors = System.Windows.Input.Cursors;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Room.Data;

using System.IO;
using Intel.Alrovel.Common.Common.UserManagement;
using Intel.Alrovel.UiControls.Settings;
using Intel.Alrovel.Common.Settings;
using Intel.Alrovel.UiControls.Lang;
using Application = System.Windows.Application;
using IoPath = System.IO.Path;

namespace Intel.Alrovel.UiControls.Hub.QuickAccessView
{
    /// <summary>
    /// Interaction logic for ParticipantsView.xaml
    /// </summary>
    public partial class ParticipantsView : UserControl
    {
        public event EventHandler<UserInfo> DisconnectUserEvent;
        public event EventHandler<bool> LockStatusUpdatedByHubUser;

        /// <summary>
        /// Fixed tile size and margin, so each tile occupies 100 + 2 * 25 = 150 pixels.
        /// </summary>
        private readonly int _sizeIcon;
        private readonly double _marginIcon;

        public ParticipantsView()
        {
            InitializeComponent();
            _sizeIcon = 100;
            _marginIcon = 25;
            ResizeParticipantsList();
        }

        public void OnUserConnected(UserInfo userInfo)
        {
            // The number comes from the current tile count, so the third tile added to an empty
            // grid gets 3.
            int participantsNumber = GrdParticipantsTable.Children.Count + 1;

            // The UserInfo in Tag is what OnUserDisconnected compares Ids against.
            Viewbox containerGrd = new Viewbox
            {
                Width = _sizeIcon,
                Height = _sizeIcon,
                Margin = new Thickness(_marginIcon),
                Tag = userInfo
            };

            var participant = new ParticipantControl(userInfo, participantsNumber) { Cursor = Cursors.Hand };
            participant.DisconnectUserEvent += DisconnectUser;
            containerGrd.Child = participant;

            GrdParticipantsTable.Children.Add(containerGrd);
            ResizeParticipantsList();
        }

        public void OnLockChange(LockStatus status)
        {
            LockSessionCb.IsChecked = status == LockStatus.Locked;
        }

        public void OnUserChanged(UserInfo userInfo)
        {
            // Every child is cast to Viewbox, so only Viewbox tiles may be placed in the grid.
            foreach (Viewbox v in GrdParticipantsTable.Children)
            {
                var participant = v.Child as ParticipantControl;
                if (participant == null || participant.User.Id != userInfo.Id)
                    continue;
                participant.SetUpParticipant(userInfo);
            }
        }

        public void OnUserDisconnected(UserInfo userInfo)
        {
            Viewbox v2Remove = null;
            foreach (Viewbox v in GrdParticipantsTable.Children)
            {
                // Only the first tile with a matching Id is removed; an unknown user leaves the
                // grid unchanged.
                if (((UserInfo)v.Tag).Id != userInfo.Id)
                    continue;
                v2Remove = v;
                break;
            }

            if (v2Remove == null)
                return;

            GrdParticipantsTable.Children.Remove(v2Remove);
            ResizeParticipantsList();
        }

        private void DisconnectUser(object sender, UserInfo e)
        {
            DisconnectUserEvent?.Invoke(this, e);
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // An indeterminate checkbox state is reported as unlocked (false).
            LockStatusUpdatedByHubUser?.Invoke(this, LockSessionCb.IsChecked ?? false);
        }

        private void ResizeParticipantsList()
        {
            // Same five-column layout as the module icons: 12 tiles give ceil(12 / 5) = 3 rows, so
            // a height of 450 and a width of 750; more than 20 tiles cap the height at 600.
            GrdParticipantsTable.Height = GrdParticipantsTable.Children.Count > 20 ? 600 : Math.Ceiling((double)GrdParticipantsTable.Children.Count / 5) * (_sizeIcon + _marginIcon * 2);
            GrdParticipantsTable.Width = GrdParticipantsTable.Children.Count > 5 ? 750 : GrdParticipantsTable.Children.Count * (_sizeIcon + _marginIcon * 2);
        }
    }
}
