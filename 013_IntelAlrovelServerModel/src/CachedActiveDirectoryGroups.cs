/*
 * Caches a list of Active Directory group names together with an expiry moment kept as Unix
 * milliseconds in UTC. Assigning the list restarts the expiry window from the current time.
 * IsCacheStillValid is true only while that moment lies ahead and the list is non-empty.
 */
using System;
using System.Collections.Generic;

namespace Intel.Alrovel.Server.Model
{
    public class CachedActiveDirectoryGroups
    {
        public CachedActiveDirectoryGroups()
        {
            ActiveDirectoryGroups = new List<string>();
            // Overrides the stamp the setter just wrote with a zero lifespan, so a new instance
            // expires 24 hours ahead, though it stays invalid while its list is empty.
            var expiration = DateTime.UtcNow.AddHours(24.0);
            var unixStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            _lastTimeQueryLdap = (long) (expiration - unixStart).TotalMilliseconds;
        }

        /// <summary>
        /// Assign this before ActiveDirectoryGroups, because the setter reads it when stamping the
        /// expiry.
        /// </summary>
        public int NumHoursGroupCacheLifespan { get; set; }

        private List<string> _activeDirectoryGroups;
        public List<string> ActiveDirectoryGroups
        {
            get { return _activeDirectoryGroups; }
            set
            {
                // Example: a lifespan of 2 and an assignment at 10:00 UTC give an expiry of 12:00
                // UTC.
                var newExpiration = DateTime.UtcNow.AddHours((double) NumHoursGroupCacheLifespan);
                var unixStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                _lastTimeQueryLdap = (long) (newExpiration - unixStart).TotalMilliseconds;
                _activeDirectoryGroups = value;
            }
        }

        /// <summary>
        /// Holds the expiry moment, not a query time; only the constructor and the list setter
        /// write it.
        /// </summary>
        private long _lastTimeQueryLdap;

        public bool IsCacheStillValid()
        {
            var now = DateTime.UtcNow;
            now = now.ToUniversalTime();
            var unixTimeNow = (long) now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            // Strict comparison: with the example above, a check at 11:59 passes and one at 12:00
            // fails.
            return unixTimeNow < _lastTimeQueryLdap && ActiveDirectoryGroups.Count > 0;
        }
    }
}
