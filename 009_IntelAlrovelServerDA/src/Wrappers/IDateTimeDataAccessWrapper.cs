/*
 * Declares time helpers that work on long timestamps: current and day values, conversion to and
 * from DateTime, and interval-based difference and addition.
 */
using System;

namespace Intel.Alrovel.Server.DA.Wrappers
{
    public interface IDateTimeDataAccessWrapper
    {
        long CurrentMillis();
        long CurrentDayOnMillis();
        long DayOnMillis(long unixTimestamp);
        long? DateTimeToMilliSeconds(DateTime? datetimeExpr);
        DateTime DateTimeFromMilliseconds(long unixTimestamp);
        long UnixDatediff(string interval, long datetimeExpr1, long datetimeExpr2);
        long UnixDateadd(string interval, long intervalNumber, long datetimeExpr);
    }
}
