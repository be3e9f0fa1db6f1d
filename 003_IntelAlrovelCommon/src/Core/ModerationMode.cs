using System;

namespace Intel.Alrovel.Common.Core
{
    /// <summary>
    /// Moderation policy. None (0) is the default when the mode is unset.
    /// </summary>
    [Serializable]
    public enum ModerationMode
    {
        None,
        FirstToPromote,
        Strict
    }
}
