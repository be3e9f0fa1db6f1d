namespace Intel.Alrovel.Windows.Core.Command.Core.Commands
{
    /// <summary>
    /// Possible values of PreviewRequestType in PreviewRequest
    /// </summary>
    public enum PreviewRequestType
    {
        /// <summary>   A robot request: PreviewRequest.   </summary>
        PreviewRequest,
        /// <summary>   A user selection to confirm or deny the stop presentation </summary>
        StopUserConfirmation
    }

    /// <summary>
    /// Possible values of PreviewErrorType in PreviewResponse
    /// </summary>
    public enum PreviewResponseStatus
    {
        /// <summary>   A robot request or response indicating a success condition. </summary>
        Success,
        /// <summary>   A response indicating to the client UI that it must request the user to confirm or deny whether the existing preview must be stopped </summary>
        WaitingForUserConfirmation,
        /// <summary>   A response the user has rejected the preview request. </summary>
        FailedUserDeniedPreview,
        /// <summary>   A response the hub does not have the preview permission. </summary>
        FailHubMissingPermissions,
        /// <summary>   A response the client does not have the preview permission. </summary>
        FailRequesterMissingPermissions,
        /// <summary>   A response the target does not have the preview permission. </summary>
        FailTargetMissingPermissions,
        /// <summary>   A response the Hub failed to retrieve an initial frame to be sent to the target. </summary>
        FailedToGetFrame,
        /// <summary>   A response for any internal Hub errors. </summary>
        FailHubInternalError,
        /// <summary>   A response the hub is already presenting a desktop or a preview. </summary>
        FailAlreadyPresenting
    }
}
