namespace Intel.Alrovel.Server.Manifest
{
    using System;

    /// <summary>
    /// Only one module for client and UCD may claim the same owner
    /// </summary>
    [Serializable]
    public enum AlrovelModuleOwner
    {
        /// <summary>
        /// Tells whether the module belongs to the client or the hub side.
        /// </summary>
        Client,
        Hub,
        // The hub launcher's name for the hub's own modules.
        Intel = Hub
    }
}
