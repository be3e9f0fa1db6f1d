using System;
using System.Collections.ObjectModel;
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Windows.Core.Connection
{
    /// <summary>
    /// Type of connection.
    /// </summary>
    public enum ConnectionType
    {
        /// <summary>
        /// Client to hub connection type.
        /// </summary>
        Client,

        /// <summary>
        /// Hub to client connection type.
        /// </summary>
        Hub
    }

    /// <summary>
    /// Connection context
    /// </summary>
    public interface IConnectionContext
    {
        /// <summary>
        /// Connection type
        /// </summary>
        ConnectionType Type { get; set; }

        /// <summary>
        /// Id.
        /// </summary>
        Guid Id { get; set; }

        /// <summary>
        /// Connection keys.
        /// </summary>
        Collection<KeyValuePair> ConnectionKeys { get; set; }
    }
}
