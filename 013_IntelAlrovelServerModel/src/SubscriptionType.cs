namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Subscription Type
    /// </summary>
    public enum SubscriptionType
    {
        /// <summary>
        /// Cloud Service Per Hub
        /// </summary>
        CloudServicePerHub = 0,

        /// <summary>
        /// Cloud Service Unlimited
        /// </summary>
        CloudServiceUnlimited = 1
    }
}
