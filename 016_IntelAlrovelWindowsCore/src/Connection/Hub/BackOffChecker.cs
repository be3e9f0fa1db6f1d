/*
 * Rate-limits incoming sources by IP address with a leaky-bucket count. Callers record each
 * request with AddCountToSource and ask IsSourceOk before serving it. IsSourceOk first drains
 * every count in proportion to the time elapsed. The counts and the last drain time are static, so
 * all instances share one table, guarded by locking the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Intel.Alrovel.Windows.Core.Context.Hub;

namespace Intel.Alrovel.Windows.Core.Connection.Hub
{
    public class BackOffChecker : IBackOffChecker
    {
        private static DateTime _lastUpdate = DateTime.UtcNow;
        private static Dictionary<string, double> SourceCounts = new Dictionary<string, double>();
        private double MaxRequestsPerMinute = 5;
        public BackOffChecker()
        {
        }
        public bool IsSourceOk(EndPoint endPoint)
        {
            try
            {
                IPAddress ipAddress = IPAddress.Parse(((IPEndPoint)endPoint).Address.ToString());
                string key = ipAddress.ToString();
                lock (SourceCounts)
                {
                    // Draining happens only once more than one second has passed; for example,
                    // after 30 seconds, 0.5 × 5 = 2.5 is subtracted from every source.
                    double minutesSinceLastUpdate = DateTime.UtcNow.Subtract(_lastUpdate).TotalMinutes;
                    if (minutesSinceLastUpdate > 1.0 / 60.0)
                    {
                        double deduction = minutesSinceLastUpdate * MaxRequestsPerMinute;
                        foreach (string sourceKey in SourceCounts.Keys.ToList())
                        {
                            SourceCounts[sourceKey] -= deduction;
                        }
                        // Entries below zero are removed, while one at exactly zero stays.
                        foreach (var sourceKeyValue in SourceCounts.Where((kv) => kv.Value < 0).ToList())
                        {
                            SourceCounts.Remove(sourceKeyValue.Key);
                        }
                        _lastUpdate = DateTime.UtcNow;
                    }
                    // A source passes if it is unseen or has at most 5 counts left after draining.
                    if (!SourceCounts.ContainsKey(key) ||
                        SourceCounts[key] <= MaxRequestsPerMinute)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any failure, such as an endpoint that is not an IPEndPoint, is logged and the
                // source is treated as not OK.
                HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "At IsSourceOk", ex);
            }
            return false;
        }

        /// <summary>
        /// Unlike IsSourceOk, a failed cast here is not caught and reaches the caller.
        /// </summary>
        public void AddCountToSource(EndPoint endPoint)
        {
            IPAddress ipAddress = IPAddress.Parse(((IPEndPoint)endPoint).Address.ToString());
            string key = ipAddress.ToString();
            lock (SourceCounts)
            {
                if (SourceCounts.ContainsKey(key))
                {
                    SourceCounts[key] += 1.0;
                }
                else
                {
                    SourceCounts[key] = 1.0;
                }
            }
        }

        public void PrintStatus()
        {
            // Writes each source with its count to two decimal places.
            foreach (string key in SourceCounts.Keys)
            {
                Console.WriteLine(key + ": " + SourceCounts[key].ToString("0.00"));
            }
        }
    }
}
