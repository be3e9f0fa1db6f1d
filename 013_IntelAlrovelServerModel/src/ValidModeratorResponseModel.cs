namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    ///     model to verify is valid moderator responses
    /// </summary>
    public class ValidModeratorResponseModel
    {
        /// <summary>
        ///     Gets or sets a value indicating whether this instance is moderator.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is moderator; otherwise, <c>false</c>.
        /// </value>
        public bool IsModerator { get; set; }
    }
}
