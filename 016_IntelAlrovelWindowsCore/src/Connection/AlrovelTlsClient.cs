/*
 * Bundles a TLS connection with its remote and local endpoints and a certificate string; all three
 * are required. The connection is supplied either as an SslStream or as an ISslStreamWrapper.
 * Whichever one is missing is derived lazily on first access: from the wrapper's GetSslStream, or
 * by wrapping the given stream.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using Intel.Alrovel.Utilities.Wrappers;

namespace Intel.Alrovel.Windows.Core.Connection
{
    public class AlrovelTlsClient
    {
        private ISslStreamWrapper _streamWrapper;
        private SslStream _stream;

        /// <summary>
        /// Resolved once and cached; with the wrapper-based constructor, the first read calls
        /// GetSslStream.
        /// </summary>
        public virtual Stream Stream => _stream ?? (_stream = _streamWrapper.GetSslStream());

        public ISslStreamWrapper StreamWrapper => _streamWrapper ?? (_streamWrapper = new SslStreamWrapper(_stream));

        public EndPoint RemoteEndPoint { get; }

        public EndPoint LocalEndPoint { get; }

        public string Certificate { get; }

        public AlrovelTlsClient(ISslStreamWrapper streamWrapper, EndPoint remoteEndPoint, EndPoint localEndPoint, string certificate) 
            : this(remoteEndPoint, localEndPoint, certificate)
        {
            _streamWrapper = streamWrapper ?? throw new ArgumentNullException(nameof(streamWrapper));
        }

        public AlrovelTlsClient(SslStream stream, EndPoint remoteEndPoint, EndPoint localEndPoint, string certificate)
            : this(remoteEndPoint, localEndPoint, certificate)
        {
            _stream = stream ?? throw new ArgumentNullException(nameof(stream));
        }

        /// <summary>
        /// Shared by both public constructors; throws ArgumentNullException for any null argument.
        /// </summary>
        private AlrovelTlsClient(EndPoint remoteEndPoint, EndPoint localEndPoint, string certificate)
        {
            RemoteEndPoint = remoteEndPoint ?? throw new ArgumentNullException(nameof(remoteEndPoint));
            LocalEndPoint = localEndPoint ?? throw new ArgumentNullException(nameof(localEndPoint));
            Certificate = certificate ?? throw new ArgumentNullException(nameof(certificate));
        }
    }
}
