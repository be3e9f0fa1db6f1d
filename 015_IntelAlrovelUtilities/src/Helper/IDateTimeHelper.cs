/*
 * Declares local and UTC clock reads and exact-format DateTime parsing behind an interface.
 */
using System;

namespace Intel.Alrovel.Utilities.Helper
{
    public interface IDateTimeHelper
    {
        DateTime Now { get; }
        DateTime UtcNow { get;  }
        DateTime ParseExact(string date, string format, IFormatProvider provider);
    }
}
