using System;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Moderation;

namespace Intel.Alrovel.Windows.Core.Moderation.Hub
{
    /// <summary>
    ///     Moderation manager interface
    /// </summary>
    public interface IHubModerationManager
    {
        /// <summary>
        ///     Check if this userInfo became the moderator
        /// </summary>
        /// <param name="userInfo">userInfo parameter</param>
        /// <param name="moderationToken">moderation token</param>
        /// <param name="sendInfoChanged">flag so this method decides when to call SendUserInfoChanged</param>
        void CheckModerator(UserInfo userInfo, string moderationToken, bool sendInfoChanged = true);

        /// <summary>
        ///     Checks if an user has this feature authorized or not
        /// </summary>
        /// <param name="userId">user ID</param>
        /// <param name="feature">feature</param>
        /// <returns>true if authorized, false otherwise</returns>
        bool IsFeatureAuthorized(Guid userId, Features feature);

        /// <summary>
        ///     Event handler called when configuration module finish providing the moderated configuration
        /// </summary>
        /// <param name="sender">who is sending this event</param>
        /// <param name="e">arguments for this event</param>
        void OnConfigurationLoaded(object sender, EventArgs e);

        /// <summary>
        ///     Called when a user has disconnected
        /// </summary>
        /// <param name="sender">who is sending this event</param>
        /// <param name="e">user info for the disconnected user</param>
        void OnUserDisconnected(object sender, UserInfo e);

        /// <summary>
        ///     Sets the requestor as the new moderator
        /// </summary>
        /// <param name="sourceId">source requesting the role</param>
        /// <param name="moderationToken">moderation token</param>
        /// <param name="email">email to be verified with the moderation token</param>
        /// <param name="userInfo">the persisted user info stored in the ModerationManager with the Role changes.</param>
        /// <returns>whether the request was successful or not</returns>
        RoleResult PromoteMeToModerator(Guid sourceId, string moderationToken, string email, out UserInfo userInfo);

        /// <summary>
        ///     Sets the targeted user to the intended role
        /// </summary>
        /// <param name="sourceId">source requesting the role</param>
        /// <param name="targetUserId">target</param>
        /// <param name="intendedRole">intended role</param>
        /// <returns>whether the request was successful or not</returns>
        RoleResult PromoteUserToRole(Guid sourceId, Guid targetUserId, ModerationRole intendedRole);
    }
}
