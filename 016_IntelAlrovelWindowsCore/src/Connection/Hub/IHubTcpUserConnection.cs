/*
 * Describes a hub-side TCP user connection. It carries identity and authentication state (host
 * name, version, pin, meeting id, auth status), an optional SSL stream and both endpoints. It also
 * holds header and data byte buffers, each paired with a count of bytes still remaining.
 */
using Intel.Alrovel.Utilities.Wrappers;

using System;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Windows.Core.Connection.Ranger;

namespace Intel.Alrovel.Windows.Core.Connection.Hub
{
    /// <summary>
    /// TCP Hub user connection interface.
    /// </summary>
    public interface IHubTcpUserConnection : IUserConnection
    {
        /// <summary>
        /// Hostname
        /// </summary>
        string HostName { get; set; }

        /// <summary>
        /// Only this member is read-only, so only the implementation can set it.
        /// </summary>
        bool IsResetSession { get; }

        ICommandSerializer CommandSerializer { get; set; }

        Version Version { get; set; }

        string Pin { get; set; }

        /// <summary>
        /// MeetingId
        /// </summary>
        string MeetingId { get; set; }

        /// <summary>
        /// Holds one of the AuthenticationStatus values, from NotAuthenticated through
        /// DeniedAccess.
        /// </summary>
        AuthenticationStatus AuthStatus { get; set; }
        
        bool IsEncrypted { get; set; }

        ISslStreamWrapper SslStreamWrapper { get; set; }

        /// <summary>
        /// Paired with HeaderBytesRemaining; both are settable, so a partially filled header can be
        /// tracked between reads.
        /// </summary>
        byte[] MessageHeader { get; set; }

        /// <summary>
        /// Paired with DataBytesRemaining in the same way as the header buffer.
        /// </summary>
        byte[] MessageData { get; set; }

        int HeaderBytesRemaining { get; set; }

        int DataBytesRemaining { get; set; }

        System.Net.EndPoint RemoteEndPoint { get; set; }

        System.Net.EndPoint LocalEndPoint { get; set; }

        /// <summary>
        /// HighPerformanceMouse port
        /// </summary>
        int HighPerformanceMousePort { get; set; }
    }
}
