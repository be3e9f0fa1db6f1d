/*
 * Lets a JSON date property be written and read with a fixed format string given to the
 * constructor.
 */
using Newtonsoft.Json.Converters;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Kpi
{
    public class DateTimeFormatConverter : IsoDateTimeConverter
    {
        public DateTimeFormatConverter(string format)
        {
            DateTimeFormat = format;
        }
    }
}
