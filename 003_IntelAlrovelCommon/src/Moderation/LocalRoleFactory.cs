/*
 * Builds a new Role for a moderation role and sets its feature flags: None and Moderator get every
 * feature, Guest and Presenter get fixed subsets, and any other value throws.
 */
using System;
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Common.Moderation
{
    /// <summary>
    ///     Represents a LocalRoleFactory
    /// </summary>
    /// <seealso cref="IRoleFactory" />
    public class LocalRoleFactory : IRoleFactory
    {
        #region IRoleFactory Members

        /// <summary>
        ///     Gets the specified role identifier.
        /// </summary>
        /// <param name="roleId">The role identifier.</param>
        /// <returns>
        ///     Role.
        /// </returns>
        /// <exception cref="System.ArgumentException">There is not Role class assigned with the Id: " + roleId.ToString()</exception>
        public Role Get(ModerationRole roleId)
        {
            var newRole = new Role(roleId);

            switch (roleId)
            {
                case ModerationRole.None:
                    newRole.ActivateAllFeatures();
                    break;
                case ModerationRole.Guest:
                    // Guests can view remotely, send and receive files and annotate remotely, but
                    // cannot present, annotate locally or take over.
                    newRole.Features = Features.SendFiles | Features.ReceiveFiles |
                                       Features.RemoteView | Features.AnnotateRemotely;
                    break;
                case ModerationRole.Presenter:
                    // Presenter is the guest set plus Present, AnnotateLocally and TakeOver; it
                    // lacks DisconnectOtherUsers, UpdateAvatar, UpdateUsername and LockSession.
                    newRole.Features = Features.SendFiles | Features.ReceiveFiles |
                                       Features.RemoteView | Features.Present |
                                       Features.AnnotateRemotely | Features.AnnotateLocally | Features.TakeOver;
                    break;
                case ModerationRole.Moderator:
                    newRole.ActivateAllFeatures();
                    break;
                default:
                    // Reached by any integer cast to ModerationRole that matches none of the four
                    // named cases, for example (ModerationRole)99.
                    throw new ArgumentException("There is not Role class assigned with the Id: " + roleId.ToString());
            }

            return newRole;
        }
        #endregion
    }
}
