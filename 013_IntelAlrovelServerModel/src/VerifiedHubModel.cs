namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    ///     model to verify is valid hub responses
    /// </summary>
    public class VerifiedHubModel
    {
        /// <summary>
        ///     Gets or sets a value indicating whether this instance is paired.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is paired; otherwise, <c>false</c>.
        /// </value>
        public bool IsPaired { get; set; }
    }
}
