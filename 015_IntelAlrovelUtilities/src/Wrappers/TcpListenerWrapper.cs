/*
 * Wraps a non-null TcpListener, exposing its local endpoint, Start, and the Begin and End pair for
 * accepting a client asynchronously. Start must come before BeginAcceptTcpClient, whose callback
 * receives the IAsyncResult that EndAcceptTcpClient turns into a TcpClientWrapper.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public class TcpListenerWrapper : ITcpListenerWrapper
    {
        private readonly TcpListener _tcpListener;

        public virtual EndPoint LocalEndpoint => _tcpListener.LocalEndpoint;

        public TcpListenerWrapper(TcpListener tcpListener)
        {
            _tcpListener = tcpListener ?? throw new ArgumentNullException("tcpListener");
        }

        public virtual void Start()
        {
            _tcpListener.Start();
        }

        public virtual ITcpClientWrapper EndAcceptTcpClient(IAsyncResult asyncResult)
        {
            return new TcpClientWrapper(_tcpListener.EndAcceptTcpClient(asyncResult));
        }

        public virtual IAsyncResult BeginAcceptTcpClient(AsyncCallback callback, object state)
        {
            return _tcpListener.BeginAcceptTcpClient(callback, state);
        }
    }
}
