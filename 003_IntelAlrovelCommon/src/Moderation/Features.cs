using System;

namespace Intel.Alrovel.Common.Moderation
{
    /// <summary>
    /// Power-of-two values let one role hold any combination of features as a single bitmask.
    /// </summary>
    [Flags]
    public enum Features
    {
        /// <summary>
        /// There is no zero member, so an empty combination has no name.
        /// </summary>
        RemoteView = 1,
        Present = 2,
        AnnotateRemotely = 4,
        AnnotateLocally = 8,
        SendFiles = 16,
        ReceiveFiles = 32,
        // Each alias is placed so that ToString still gives its member's own name.
        DropUser = DisconnectOtherUsers,
        DisconnectOtherUsers = 64,
        UpdateAvatar = 128,
        UpdateUsername = 256,
        TakeOverPresentation = TakeOver,
        TakeOver = 512,
        LockSession = 1024,

    }
}
