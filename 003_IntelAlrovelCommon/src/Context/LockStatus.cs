using System;

namespace Intel.Alrovel.Common.Context
{
    /// <summary>
    /// A serializable session state with two values, Unlocked and Locked.
    /// </summary>
    [Serializable]
    public enum LockStatus
    {
        // Each alias is placed so that ToString still gives its member's own name.
        Unlock = Unlocked,
        Free = Unlocked,
        Unlocked = 0,
        Locked,
        Lock = Locked
    }
}
