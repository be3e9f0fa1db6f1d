/*
 * Holds log entry data: ids, a Stopwatch for elapsed time, a long datetime, the logged-in entity
 * and its AuthLevel.
 */
using System.Diagnostics;

namespace Intel.Alrovel.Server.Model
{
    public class LogEntry
    {
        public string id { get; set; }

        public string orgid { get; set; }

        public Stopwatch stopwatch { get; set; }

        public long datetime { get; set; }

        public string loggedinEntity { get; set; }

        public AuthLevel consumer { get; set; }
    }
}
