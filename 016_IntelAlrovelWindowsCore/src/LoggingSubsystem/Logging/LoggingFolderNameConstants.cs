namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    public static class LoggingFolderNameConstants
    {
        /// <summary>
        /// Name of the temp subfolder holding cached log records.
        /// </summary>
        public const string LogFolderName = "AlrovelLog";
    }
}
