/*
 * Reports a health status with version, machine name, name, detail text, and lists of hosts and
 * items.
 */
using System;
using System.Collections.Generic;

namespace Intel.Alrovel.Server.Model
{
    public class Health
    {
        public string HealthStatus { get; set; }

        public List<string> Host { get; set; }

        public string Version { get; set; }

        public string MachineName { get; set; }

        public string Name { get; set; }
              
        public string Detail { get; set; }

        public List<string> Items { get; set; }
    }
}
