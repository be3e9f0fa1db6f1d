/*
 * Exposes the current local and UTC time and exact-format date parsing through an instance, so
 * callers read the clock through IDateTimeHelper.
 */
using System;

namespace Intel.Alrovel.Utilities.Helper
{
    public class DateTimeHelper : IDateTimeHelper
    {
        public DateTime Now => DateTime.Now;

        public DateTime UtcNow => DateTime.UtcNow;
        
        public DateTime ParseExact(string date, string format, IFormatProvider provider)
        {
            return DateTime.ParseExact(date, format, provider);
        }
    }
}
