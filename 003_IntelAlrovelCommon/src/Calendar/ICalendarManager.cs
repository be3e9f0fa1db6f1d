/*
 * Calendar source that returns appointments within a given number of hours, current appointments,
 * and an availability check.
 */
using System.Collections.Generic;

namespace Intel.Alrovel.Common.Calendar
{
    public interface ICalendarManager
    {
        IEnumerable<CalendarItem> GetAppointmentList(int nextHours);

        IEnumerable<CalendarItem> GetCurrentAppointments();

        bool IsCalendarAvailable();
    }
}
