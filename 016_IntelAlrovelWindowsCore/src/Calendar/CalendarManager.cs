using System.Collections.Generic;
using System.Collections.ObjectModel;
using Intel.Alrovel.Common.Calendar;
using Intel.Alrovel.Common.Module.Common;

namespace Intel.Alrovel.Windows.Core.Calendar
{
    /// <summary>
    /// Calendar manager; no calendar source is available, so all lists are empty.
    /// </summary>
    public class CalendarManager : MarshalByRefObjectBase, ICalendarManager
    {
        /// <summary>
        /// Get a list of appoitments 
        /// </summary>
        /// <param name="nextHours">Number of hours</param>
        /// <returns>List of appointments</returns>
        public IEnumerable<CalendarItem> GetAppointmentList(int nextHours)
        {
            // A fresh empty collection is returned on every call; nextHours has no effect and the
            // result is never null.
            var listAppointmentsItem = new Collection<CalendarItem>();
            return listAppointmentsItem;
        }

        /// <summary>
        /// Always empty, matching IsCalendarAvailable returning false.
        /// </summary>
        public IEnumerable<CalendarItem> GetCurrentAppointments()
        {
            var calendarEvents = new Collection<CalendarItem>();
            return calendarEvents;
        }

        /// <summary>
        /// Callers can check this before asking for appointments, since the lists are always empty.
        /// </summary>
        public bool IsCalendarAvailable()
        {
            return false;
        }
    }
}
