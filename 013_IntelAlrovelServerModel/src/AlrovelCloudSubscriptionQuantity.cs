namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Alrovel Cloud Subscription Quantity
    /// </summary>
    public class AlrovelCloudSubscriptionQuantity
    {
        /// <summary>
        /// Quantity of active subscriptions
        /// </summary>
        public int Activated { get; set; }
        
        /// <summary>
        /// Quantity
        /// </summary>
        public int Quantity { get; set; }

        /// <summary>
        /// Expiration timestamp
        /// </summary>
        public long ExpirationTimestamp { get; set; }

        /// <summary>
        /// Quantity of peer-to-peer (hub) subscriptions
        /// </summary>
        public int PeerToPeer { get; set; }
    }
}
