/*
 * Declares controlling a TCP listener by port and accepting clients in the Begin/End pattern.
 * EndAcceptTcpClient takes the IAsyncResult from BeginAcceptTcpClient.
 */
using System;
using System.Net.Sockets;

namespace Intel.Alrovel.Utilities.Helper
{
    public interface ITcpListenerHelper
    {
        void RestartTcpListener(int port);
        void Start();
        void Stop();

        int GetTcpListenerPort();

        IAsyncResult BeginAcceptTcpClient(AsyncCallback callback, object state);
        TcpClient EndAcceptTcpClient(IAsyncResult asyncResult);
    }
}
