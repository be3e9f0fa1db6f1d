using System;

namespace Intel.Alrovel.Common.Context
{
    /// <summary>
    /// Keys naming the session-wide settings that are exchanged between peers.
    /// </summary>
    [Serializable]
    public enum SessionKey
    {
        LockStatus,
        ModerationMode,
        SessionPreviewStatus
    }
}
