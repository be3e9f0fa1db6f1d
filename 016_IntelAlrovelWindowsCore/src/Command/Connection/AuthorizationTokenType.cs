namespace Intel.Alrovel.Windows.Core.Command.Connection
{
    /// <summary>
    /// Authorization token types.
    /// </summary>
    public enum AuthorizationTokenType
    {
        /// <summary>
        /// PIN authorization token.
        /// </summary>
        Pin,

        /// <summary>
        /// Meeting Id authorization token.
        /// </summary>
        MeetingId,

        /// <summary>
        /// PIN and Meeting Id authorization token.
        /// </summary>
        PinAndMeetingId
    }
}
