using System;

namespace Intel.Alrovel.Common.Display
{
    /// <summary>
    ///     Represents a TakeOverToken
    /// </summary>
    [Serializable]
    public class TakeOverToken
    {
        /// <summary>
        /// This receives the Guid token of the TakeOver.
        /// </summary>
        public Guid Token { get; set; }

        /// <summary>
        /// This receives the ExpirationDate of the token.
        /// </summary>
        public DateTime UtcExpirationDate { get; set; }
    }
}
