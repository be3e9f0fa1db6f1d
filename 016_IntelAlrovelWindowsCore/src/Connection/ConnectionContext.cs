/*
 * Holds a connection's type, identifier and key/value settings. The settings collection starts
 * empty rather than null, so callers can add to it directly.
 */
using System;
using System.Collections.ObjectModel;
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Windows.Core.Connection
{
    public class ConnectionContext : IConnectionContext
    {
        public ConnectionContext()
        {
            ConnectionKeys = new Collection<KeyValuePair>();
        }

        public ConnectionType Type { get; set; }

        public Guid Id { get; set; }

        public Collection<KeyValuePair> ConnectionKeys { get; set; }
    }
}
