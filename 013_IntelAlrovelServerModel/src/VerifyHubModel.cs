namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    ///     model to verify is valid Hub responses
    /// </summary>
    public class VerifyHubModel
    {
        /// <summary>
        ///     Gets or sets the short pairing token.
        /// </summary>
        /// <value>
        ///     The short pairing token.
        /// </value>
        public string ShortPairingToken { get; set; }
    }
}
