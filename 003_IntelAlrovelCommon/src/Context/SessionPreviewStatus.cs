using System;

namespace Intel.Alrovel.Common.Context
{
    /// <summary>
    /// Whether preview is available for the session under strict moderation.
    /// </summary>
    [Serializable]
    public enum SessionPreviewStatus
    {
        // Each alias is placed so that ToString still gives its member's own name.
        None = PreviewNotSupported,
        Off = PreviewNotSupported,
        Disabled = PreviewNotSupported,
        PreviewNotSupported = 0,
        Ready = PreviewStrictModerationSupported,
        PreviewStrictModerationSupported = 1,
        OnPreview = PreviewStrictModerationSupported
    }
}
