using System;

namespace Intel.Alrovel.Common.Context
{
    /// <summary>
    /// Whether preview is available for the session under strict moderation.
    /// </summary>
    [Serializable]
    public enum SessionPreviewStatus
    {
        PreviewNotSupported,
        PreviewStrictModerationSupported
    }
}
