namespace Intel.Alrovel.Windows.Core.Connection
{
    /// <summary>
    /// Authentication status.
    /// </summary>
    public enum AuthenticationStatus
    {
        /// <summary>
        /// Not authenticated.
        /// </summary>
        NotAuthenticated,

        /// <summary>
        /// Authenticated.
        /// </summary>
        Authenticated,

        /// <summary>
        /// Waiting for user action
        /// </summary>
        WaitingForUserAction,

        /// <summary>
        /// Unable to add meeting
        /// </summary>
        UnableToAddMeeting,

        /// <summary>
        /// Waiting for reset meeting
        /// </summary>
        WaitingForResetMeeting,

        /// <summary>
        /// Denied access.
        /// </summary>
        DeniedAccess
    }
}
