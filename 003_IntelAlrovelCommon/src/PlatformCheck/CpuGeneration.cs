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
        // Each alias is placed so that ToString still gives its member's own name. A second name
        // for 0 also shows in the flags ToString of other values ("NotApplicable, Generation7OrLess").
        NotApplicable = None,
        Generation7OrLess = 0x1,
        Generation8OrGreater = 0x2,
    }
}
