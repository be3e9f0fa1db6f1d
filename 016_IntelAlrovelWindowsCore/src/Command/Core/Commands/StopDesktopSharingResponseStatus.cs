namespace Intel.Alrovel.Windows.Core.Command.Core.Commands
{
    /// <summary>
    /// Possible values of StopResponse
    /// </summary>
    public enum StopDesktopSharingResponseStatus
    {
        /// <summary>   A response the hub approved the stop presentation. </summary>
        Success,
        /// <summary>   A response the hub does not have the desktop sharing permission. </summary>
        FailHubMissingPermissions,
        /// <summary>   A response the client does not have the desktop sharing permission. </summary>
        FailRequesterMissingPermissions,
        /// <summary>   A response the target does not have the desktop sharing permission. </summary>
        FailTargetMissingPermissions,
        /// <summary>   A response if teardown rendez-vous has failed. </summary>
        FailedToStopPresentation,
        /// <summary>   A response for any internal Hub errors. </summary>
        FailHubInternalError
    }
}
