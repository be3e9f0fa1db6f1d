using System;

namespace Intel.Alrovel.Common.Core
{
    /// <summary>
    /// The order sets the underlying values, None=0 through Moderator=3.
    /// </summary>
    [Serializable]
    public enum ModerationRole
    {
        // Each alias is placed so that ToString still gives its member's own name.
        Remote = None,
        None = 0,
        Attendee = Guest,
        Guest = 1,
        Audience = Guest,
        Restricted = Guest,
        Presenter,
        Moderator
    }
}
