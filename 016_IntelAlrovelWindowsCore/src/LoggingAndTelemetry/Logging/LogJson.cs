/*
 * One uploaded log row: severity, source, host FQDN, message and a timestamp in Unix milliseconds,
 * filled from the logging table.
 */
namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Logging
{
    public class LogJson
    {
        public string Event { get; set; }
        public int Severity { get; set; }
        public string Fqdn { get; set; }
        public string Source { get; set; }
        public long TimeStamp { get; set; }
        public string Message { get; set; }
    }
}
