/*
 * One calendar appointment: start and end as long UTC values, a subject, body and location, and an
 * importance flag.
 */
namespace Intel.Alrovel.Common.Calendar
{
    public class CalendarItem
    {
        public long StartTimeUtc { get; set; }

        public long EndTimeUtc { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public string Location { get; set; }

        public bool IsHighImportance { get; set; }
    }
}
