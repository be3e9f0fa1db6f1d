using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public class TcpClientWrapper : ITcpClientWrapper
    {
        private readonly TcpClient _tcpClient;

        public TcpClientWrapper(TcpClient tcpClient)
        {
            _tcpClient = tcpClient ?? throw new ArgumentNullException("tcpClient");
        }

        public virtual bool Blocking => _tcpClient.Client.Blocking;

        public virtual EndPoint RemoteEndPoint => _tcpClient.Client.RemoteEndPoint;

        public virtual EndPoint LocalEndPoint => _tcpClient.Client.LocalEndPoint;

        public virtual NetworkStream GetStream() => _tcpClient.GetStream();

        /// <summary>
        /// Each call wraps the client's stream in a new TLS stream that closes the client's stream
        /// with it.
        /// </summary>
        public virtual ISslStreamWrapper GetSslStreamWrapper() => new SslStreamWrapper(new SslStream(_tcpClient.GetStream(), false));

        public virtual void Close() => _tcpClient.Close();

        public void Dispose() => _tcpClient.Dispose();
    }
}
