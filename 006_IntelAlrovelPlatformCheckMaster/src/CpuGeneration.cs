/*
 * Bit flags for processor generation bands, so one platform can accept both bands.
 */
using System;

namespace Intel.Alrovel.PlatformCheck.Master
{
    [Flags]
    public enum CpuGeneration
    {
        None = 0x00,
        Generation7OrLess = 0x01,
        Generation8OrGreater = 0x02
    }
}
