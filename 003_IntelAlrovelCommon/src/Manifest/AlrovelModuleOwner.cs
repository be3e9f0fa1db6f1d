namespace Intel.Alrovel.Common.Manifest {
    
    
    /// <summary>
    /// Specifies whether owner should be on hub or on client
    /// </summary>
    [System.SerializableAttribute()]
    public enum AlrovelModuleOwner {
        
        /// <summary>
        /// Module runs on client
        /// </summary>
        Client,
        
        /// <summary>
        /// Module runs on hub
        /// </summary>
        Hub,
    }
}
