namespace Intel.Alrovel.Windows.Core.Command.Core.Commands
{
    /// <summary>
    /// Possible values of StartResponse
    /// </summary>
    public enum StartDesktopSharingResponseStatus
    {
        /// <summary>   A response the hub approved the presentation. </summary>
        Success,
        /// <summary>   A response the hub does not have the desktop sharing permission. </summary>
        FailHubMissingPermissions,
        /// <summary>   A response the client does not have the desktop sharing permission. </summary>
        FailRequesterMissingPermissions,
        /// <summary>   A response the target does not have the desktop sharing permission. </summary>
        FailTargetMissingPermissions,
        /// <summary>   A response if streaming has failed. </summary>
        FailedToStartPresentation,
        /// <summary>   A response for any internal Hub errors. </summary>
        FailHubInternalError,
        /// <summary>   A response the hub is already presenting a desktop or a preview. </summary>
        FailAlreadyPresenting
    }
}
