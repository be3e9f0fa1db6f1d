using System;

namespace Intel.Alrovel.Common.Extensions
{
    /// <summary>
    /// Extension members over Guid values.
    /// </summary>
    public static class GuidExtensions
    {
        /// <summary>
        /// Returns the Guid with all bits set.
        /// </summary>
        public static Guid ToMax(this Guid guid)
        {
            // The receiver is ignored; every call returns the same all-ones Guid.
            return Guid.Parse("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF");
        }
    }
}
