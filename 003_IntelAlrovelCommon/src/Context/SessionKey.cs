/*
 * Names the session settings. Each alias shares a value: 0 for lock status, 1 for moderation, 2
 * for preview.
 */
using System;

namespace Intel.Alrovel.Common.Context
{
    [Serializable]
    public enum SessionKey
    {
        LockStatus,
        Locked = LockStatus,
        ModerationMode,
        Moderation = ModerationMode,
        SessionPreviewStatus,
        PreviewStatus = SessionPreviewStatus
    }
}
