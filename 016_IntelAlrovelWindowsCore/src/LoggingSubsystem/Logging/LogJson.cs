/*
 * Shape of one log record in the upload JSON; RangerUploader fills it, with TimeStamp in Unix
 * milliseconds and Severity as the enum's integer.
 */
namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    public class LogJson
    {
        public string Event { get; set; }

        public int Severity { get; set; }

        public string Fqdn { get; set; }

        public string Source { get; set; }

        public long TimeStamp { get; set; }

        public string Message { get; set; }

        public LogJson()
        {
        }
    }
}
