/*
 * Carries a batch of log records; each nested Log holds an FQDN, severity, source, timestamp and
 * message.
 */
namespace Intel.Alrovel.Server.Model
{
    public class LoggingModel
    {
        public Log[] Logs { get; set; }
        public class Log
        {
            public string Fqdn { get; set; }

            public int Severity { get; set; }

            public string Source { get; set; }

            public long TimeStamp { get; set; }

            public string Message { get; set; }
        }
    }
}
