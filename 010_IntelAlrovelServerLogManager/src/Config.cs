namespace Intel.Alrovel.Server.LogManager
{
    /// <summary>
    /// Temp class to hold configuration info.
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// The name of the transaction log file
        /// </summary>
        public const string TransLog = @"IntelAlrovelTransactionLog.txt";
        /// <summary>
        /// The name of the server log file
        /// </summary>
        public const string ServerLog = @"IntelAlrovelServerLog.txt";
        /// <summary>
        /// The name of the file transfer log file
        /// </summary>
        public const string FileTransferLog = @"IntelAlrovelFileTransferLog.txt";
    }
}
