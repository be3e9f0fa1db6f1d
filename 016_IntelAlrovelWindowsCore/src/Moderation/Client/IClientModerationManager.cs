namespace Intel.Alrovel.Windows.Core.Moderation.Client
{
    /// <summary>
    ///     Moderation manager interface
    /// </summary>
    public interface IClientModerationManager
    {
        /// <summary>
        ///     Try to become the moderator on this hub
        /// </summary>
        /// <param name="email">moderator email</param>
        /// <param name="moderationToken">moderation token</param>
        void RequestBecomeModerator(string email, string moderationToken);
    }
}
