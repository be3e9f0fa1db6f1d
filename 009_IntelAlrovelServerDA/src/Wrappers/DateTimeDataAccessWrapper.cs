/*
 * Exposes the static DatetimeDataAccess time helpers through an instance that implements
 * IDateTimeDataAccessWrapper, so code holding the interface reaches them without a static
 * dependency. Each method forwards its arguments unchanged and returns the static method's result
 * directly. The class holds no fields of its own.
 */
using System;

namespace Intel.Alrovel.Server.DA.Wrappers
{
    public class DateTimeDataAccessWrapper : IDateTimeDataAccessWrapper
    {
        public long CurrentMillis()
        {
            return DatetimeDataAccess.CurrentMillis();
        }

        public long CurrentDayOnMillis()
        {
            return DatetimeDataAccess.CurrentDayOnMillis();
        }

        public long DayOnMillis(long unixTimestamp)
        {
            return DatetimeDataAccess.DayOnMillis(unixTimestamp);
        }

        public long? DateTimeToMilliSeconds(DateTime? datetimeExpr)
        {
            return DatetimeDataAccess.DateTimeToMilliSeconds(datetimeExpr);
        }

        public DateTime DateTimeFromMilliseconds(long unixTimestamp)
        {
            return DatetimeDataAccess.DateTimeFromMilliseconds(unixTimestamp);
        }

        /// <summary>
        /// Passes the interval string and both millisecond values in the same order, so nothing is
        /// reinterpreted or checked here.
        /// </summary>
        public long UnixDatediff(string interval, long datetimeExpr1, long datetimeExpr2)
        {
            return DatetimeDataAccess.UnixDatediff(interval, datetimeExpr1, datetimeExpr2);
        }

        public long UnixDateadd(string interval, long intervalNumber, long datetimeExpr)
        {
            return DatetimeDataAccess.UnixDateadd(interval, intervalNumber, datetimeExpr);
        }
    }
}
