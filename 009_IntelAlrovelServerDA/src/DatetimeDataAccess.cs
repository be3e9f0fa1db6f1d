/*
 * Converts between DateTime values and millisecond counts since the Unix epoch in UTC, and does
 * date arithmetic directly on those counts. Every conversion measures from the shared epoch field,
 * and DayOnMillis reuses DateTimeFromMilliseconds before cutting the value to midnight.
 * UnixDatediff and UnixDateadd match a lowercased interval name and use fixed lengths, such as a
 * 365-day year and a 30-day month, so real calendar lengths are not followed.
 */
using System;

namespace Intel.Alrovel.Server.DA
{
    public static class DatetimeDataAccess
    {
        /// <summary>
        /// Subtracting DateTime values compares ticks and ignores Kind, so callers convert to UTC
        /// before subtracting this epoch.
        /// </summary>
        private static readonly DateTime EpochDateTime =
            new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        #region simple helpers
        public static long CurrentMillis()
        {
            // Calculate Global Time
            var dts = DateTime.UtcNow.ToUniversalTime() - EpochDateTime;
            // The cast truncates toward zero, so fractions of a millisecond are dropped.
            return (long)dts.TotalMilliseconds;
        }

        public static long CurrentDayOnMillis()
        {
            // Date keeps the UTC kind, so at 1970-01-02 15:00 UTC this gives 86400000.
            var dts = DateTime.UtcNow.Date.ToUniversalTime() - EpochDateTime;
            return (long)dts.TotalMilliseconds;
        }

        public static long DayOnMillis(long unixTimestamp)
        {
            var dateTime = DateTimeFromMilliseconds(unixTimestamp);
            // Cuts to UTC midnight: 90000000 (one day and one hour) gives 86400000, and -1 gives
            // -86400000 because Date moves to the earlier midnight.
            return (long)(dateTime.Date - EpochDateTime).TotalMilliseconds;
        }

        public static long? DateTimeToMilliSeconds(DateTime? datetimeExpr)
        {
            if (datetimeExpr == null) return null;
            // ToUniversalTime treats Local and Unspecified values as local time and shifts them by
            // the machine's offset.
            return (long)(datetimeExpr.Value.ToUniversalTime() - EpochDateTime).TotalMilliseconds;
        }
        /// <summary>
        /// Convert milliseconds to DateTime
        /// </summary>
        /// <param name="unixTimestamp"></param>
        /// <returns></returns>
        public static DateTime DateTimeFromMilliseconds(long unixTimestamp)
        {
            // Throws ArgumentOutOfRangeException if the result falls outside the DateTime range.
            return EpochDateTime.AddMilliseconds(unixTimestamp);
        }
        #endregion

        #region Unix_DateDiff
        /// <summary>
        /// Unix_DateDiff Gives Time Difference
        /// </summary>
        /// <param name="interval"></param>
        /// <param name="datetimeExpr1"></param>
        /// <param name="datetimeExpr2"></param>
        /// <returns></returns>
        public static long UnixDatediff(string interval, long datetimeExpr1, long datetimeExpr2)
        {
            double diff = 0;
            // Lowercasing makes the match case-insensitive; a null interval throws
            // NullReferenceException here.
            interval = interval.ToLower();
            switch (interval)
            {
                case "year":
                case "yyyy":
                case "yy":
                    // The result is the second argument minus the first, so a later datetimeExpr2
                    // gives a positive count; a year here is 31536000000 ms.
                    diff = (datetimeExpr2 - datetimeExpr1) / ((double)1000 * 60 * 60 * 24 * 365);
                    break;
                case "month":
                case "mm":
                case "m":
                    diff = (datetimeExpr2 - datetimeExpr1) / ((double)1000 * 60 * 60 * 24 * 30);
                    break;
                case "day":
                    diff = (datetimeExpr2 - datetimeExpr1) / ((double)1000 * 60 * 60 * 24);
                    break;
                case "week":
                    diff = (datetimeExpr2 - datetimeExpr1) / ((double)1000 * 60 * 60 * 24 * 7);
                    break;
                case "hour":
                case "hh":
                    diff = (datetimeExpr2 - datetimeExpr1) / ((double)1000 * 60 * 60);
                    break;
                case "minute":
                case "mi":
                    diff = (datetimeExpr2 - datetimeExpr1) / (60 * 1000d);
                    break;
                case "second":
                case "ss":
                case "s":
                    diff = (datetimeExpr2 - datetimeExpr1) / 1000d;
                    break;
                case "millisecond":
                case "ms":
                    diff = (datetimeExpr2 - datetimeExpr1) / (double)1;
                    break;
                // An unknown interval leaves diff at 0, so the method returns 0.
                default:
                    break;
            }
            // A fraction above 0.9999999 rounds up, so 2.99999999 gives 3, while 2.5 gives 2. For
            // negative values the remainder is negative, so Floor always applies and -1.5 gives
            // -2.
            diff = ((diff % 1) > 0.9999999) ? Math.Round(diff) : Math.Floor(diff);
            return (long)diff;
        }
        #endregion
        #region Unix_DateAdd
        /// <summary>
        ///  Unix_DateAdd : Gives day & time by adding interval to given datetime
        /// </summary>
        /// <param name="interval"></param>
        /// <param name="intervalNumber"></param>
        /// <param name="datetimeExpr"></param>
        /// <returns></returns>
        public static long UnixDateadd(string interval, long intervalNumber, long datetimeExpr)
        {
            double val;
            interval = interval.ToLower();
            switch (interval)
            {
                case "year":
                case "yyyy":
                case "yy":
                    // The products are computed in long arithmetic and, in the default unchecked
                    // context, wrap silently when intervalNumber is very large.
                    val = datetimeExpr + (intervalNumber * 1000 * 60 * 60 * 24 * 365);
                    break;
                case "month":
                case "mm":
                case "m":
                    val = datetimeExpr + (intervalNumber * 1000 * 60 * 60 * 24 * 30);
                    break;
                case "day":
                    val = datetimeExpr + (intervalNumber * 1000 * 60 * 60 * 24);
                    break;
                case "week":
                    val = datetimeExpr + (intervalNumber * 1000 * 60 * 60 * 24 * 7);
                    break;
                case "hour":
                case "hh":
                    val = datetimeExpr + (intervalNumber * 1000 * 60 * 60);
                    break;
                case "minute":
                case "mi":
                    val = datetimeExpr + (intervalNumber * 1000 * 60);
                    break;
                case "second":
                case "ss":
                case "s":
                    val = datetimeExpr + (intervalNumber * 1000);
                    break;
                case "millisecond":
                case "ms":
                    val = datetimeExpr + intervalNumber;
                    break;
                default:
                    // Unlike UnixDatediff, an unknown interval here is treated as milliseconds
                    // rather than giving a zero change.
                    val = datetimeExpr + intervalNumber;
                    break;
            }
            val = ((val % 1) > 0.9999999) ? Math.Round(val) : Math.Floor(val);
            return (long)val;
        }
        #endregion
    }
}
