/*
 * Pairs a user id with a moderation role; both are freely settable.
 */
using System;
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.UiControls.Client.Display
{
    public class UserRoleEventArgs
    {
        public Guid UserId { get; set; }

        public ModerationRole ModerationRole { get; set; }
    }
}
