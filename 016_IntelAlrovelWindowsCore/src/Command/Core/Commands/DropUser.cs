namespace Intel.Alrovel.Windows.Core.Command.Core.Commands
{
    /// <summary>
    /// Drop user request possible reasons.
    /// </summary>
    public enum DropUserRequestReason
    {
        /// <summary>
        /// Drop user.
        /// </summary>
        DropUser,
        /// <summary>
        /// End session.
        /// </summary>
        EndSession,
        /// <summary>
        /// Reset session.
        /// </summary>
        ResetSession,
        /// <summary>
        /// Request to drop the user for resetting the meeting and session.
        /// </summary>
        ResetMeeting
    }

    /// <summary>
    /// Drop user response status possible values.
    /// </summary>
    public enum DropUserResponseStatus
    {
        /// <summary>
        /// Success.
        /// </summary>
        Success,

        /// <summary>
        /// Invalid user id.
        /// </summary>
        DropUserInvalidUserId,

        /// <summary>
        /// EndSession invalid user id.
        /// </summary>
        EndSessionInvalidUserId,

        /// <summary>
        /// Internal core error.
        /// </summary>
        InternalError,

        /// <summary>
        /// User id not found.
        /// </summary>
        UserIdNotFound
    }
}
