/*
 * Records an instance name, the last and current check times, and a message.
 */
using System;

namespace Intel.Alrovel.Server.Model
{
    public class HealthDB
    {
        public string Instance { get; set; }

        public DateTime LastCheck { get; set; }

        public DateTime CurrentCheck { get; set; }

        public string Message { get; set; }
    }
}
