using System;

namespace Intel.Alrovel.Common.Core
{
    /// <summary>
    /// The order sets the underlying values, None=0 through Moderator=3.
    /// </summary>
    [Serializable]
    public enum ModerationRole
    {
        None,
        Guest,
        Presenter,
        Moderator
    }
}
