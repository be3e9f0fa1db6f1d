using System;

namespace Intel.Alrovel.Common.PlatformCheck
{
    /// <summary>
    /// Flags values, so None and combined generations can be written.
    /// </summary>
    [Flags]
    public enum CpuGeneration
    {
        None = 0x0,
        Generation7OrLess = 0x1,
        Generation8OrGreater = 0x2,
    }
}
