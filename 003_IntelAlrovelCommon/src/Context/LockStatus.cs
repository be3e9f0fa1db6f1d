using System;

namespace Intel.Alrovel.Common.Context
{
    /// <summary>
    /// A serializable session state with two values, Unlocked and Locked.
    /// </summary>
    [Serializable]
    public enum LockStatus
    {
        Unlocked,
        Locked
    }
}
