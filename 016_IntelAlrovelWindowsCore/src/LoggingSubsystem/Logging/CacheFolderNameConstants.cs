namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    /// <summary>
    /// Cache folder name constants.
    /// </summary>
    public static class CacheFolderNameConstants
    {
        /// <summary>
        /// Hub folder name.
        /// </summary>
        public const string HubFolderName = @"AlrovelRangerLogCache\Hub";

        /// <summary>
        /// Client folder name.
        /// </summary>
        public const string ClientFolderName = @"AlrovelRangerLogCache\Client";
    }
}
