using Intel.Alrovel.Common.Core;
using System;

namespace Intel.Alrovel.UiControls.Client.Display
{
    /// <summary>
    /// Pairs a user identifier with the moderation role assigned to that user.
    /// </summary>
    public class UserRoleEventArgs
    {
        /// <summary>
        /// Gets or sets the user identifier.
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// Gets or sets the moderation role.
        /// </summary>
        public ModerationRole ModerationRole { get; set; }
    }
}
