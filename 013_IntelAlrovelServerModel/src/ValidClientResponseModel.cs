namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    ///     model to verify is valid client responses
    /// </summary>
    public class ValidClientResponseModel
    {
        /// <summary>
        ///     Gets or sets a value indicating whether this instance is client.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is client; otherwise, <c>false</c>.
        /// </value>
        public bool IsVerifiedClient { get; set; }
    }
}
