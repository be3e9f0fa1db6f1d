using Intel.Alrovel.Windows.Core.Connection.Ranger;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    /// <summary>
    /// The upload target is passed in on each call rather than held by the uploader.
    /// </summary>
    public interface IRangerUploader
    {
        /// <summary> 
        /// Uploads all of the log entities that are cached locally.
        /// </summary>
        void UploadLogs(IRangerService rangerService);
    }
}
