using System;
using System.Net;
using System.Net.Sockets;

namespace Intel.Alrovel.Utilities.Helper
{
    /// <summary>
    /// A TCP listener on every local address; port 0 lets the system pick a free port, which
    /// GetTcpListenerPort reports once the listener is started.
    /// </summary>
    public class TcpListenerHelper : ITcpListenerHelper
    {
        private TcpListener _tcpListener;
        private bool _isStarted;

        public TcpListenerHelper(int port)
        {
            _tcpListener = new TcpListener(IPAddress.Any, port);
        }

        /// <summary>
        /// Binds a new listener to the port; a listener that was started is stopped first and the
        /// new one started in its place.
        /// </summary>
        public void RestartTcpListener(int port)
        {
            var wasStarted = _isStarted;
            Stop();
            _tcpListener = new TcpListener(IPAddress.Any, port);
            if (wasStarted)
            {
                Start();
            }
        }

        public void Start()
        {
            _tcpListener.Start();
            _isStarted = true;
        }

        public void Stop()
        {
            _tcpListener.Stop();
            _isStarted = false;
        }

        public int GetTcpListenerPort() => ((IPEndPoint)_tcpListener.LocalEndpoint).Port;

        public IAsyncResult BeginAcceptTcpClient(AsyncCallback callback, object state) =>
            _tcpListener.BeginAcceptTcpClient(callback, state);

        public TcpClient EndAcceptTcpClient(IAsyncResult asyncResult) => _tcpListener.EndAcceptTcpClient(asyncResult);
    }
}
