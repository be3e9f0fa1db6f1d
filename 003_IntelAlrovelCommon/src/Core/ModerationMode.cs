using System;

namespace Intel.Alrovel.Common.Core
{
    /// <summary>
    /// Moderation policy. None (0) is the default when the mode is unset.
    /// </summary>
    [Serializable]
    public enum ModerationMode
    {
        // Each alias is placed so that ToString still gives its member's own name.
        Undefined = None,
        NoModerators = None,
        None = 0,
        AnyUserIsModerator = FirstToPromote,
        Manual = FirstToPromote,
        AskModerator = FirstToPromote,
        FirstToPromote = 1, // the first user to ask becomes moderator
        SpecialUserIsModerator = Strict,
        HandsDown = Strict,
        Strict = 2, // only a verified user becomes moderator
        AskMeetingOwner = Strict,
        /// <summary>
        /// Peer-to-peer: a moderator's screen is not shown while a restricted user is in the
        /// session.
        /// </summary>
        meeting,
        /// <summary>
        /// Peer-to-peer: a moderator's screen is never shown.
        /// </summary>
        interview
    }
}
