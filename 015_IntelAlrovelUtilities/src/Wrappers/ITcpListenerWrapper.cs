/*
 * Declares starting a listener and accepting clients with Begin/End calls, where
 * EndAcceptTcpClient returns an ITcpClientWrapper.
 */
using System;
using System.Net;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface ITcpListenerWrapper
    {
        EndPoint LocalEndpoint { get; }

        void Start();

        ITcpClientWrapper EndAcceptTcpClient(IAsyncResult asyncResult);
        IAsyncResult BeginAcceptTcpClient(AsyncCallback callback, object state);
    }
}
