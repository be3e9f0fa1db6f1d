/*
 * Shared session state: the users and hubs present, the lock status, the moderation mode and the
 * preview status, with events for user changes, replaced lists, locking, moderation and preview
 * updates.
 */
using System;
using System.Collections.ObjectModel;
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Common.Context
{
    public interface ISessionContext
    {
        /// <summary>
        /// Users has a setter and Hubs does not, so through this interface only the user list can
        /// be replaced as a whole.
        /// </summary>
        Collection<UserInfo> Users { get; set; }
        Collection<HubInfo> Hubs { get; }
        LockStatus LockStatus { get; set; }
        ModerationMode ModerationMode { get; set; }
        SessionPreviewStatus SessionPreviewStatus { get; }

        event EventHandler<UserInfo> UserAdded;

        event EventHandler<UserInfo> UserRemoved;

        event EventHandler<UserInfo> UserUpdated;

        event EventHandler NewUsersList;

        event EventHandler NewHubsList;

        event EventHandler SessionLocked;
        
        event EventHandler SessionUnlocked;

        event EventHandler<ModerationMode> ModerationModeUpdated;

        event EventHandler<SessionPreviewStatus> PreviewStatusUpdated;
    }
}
