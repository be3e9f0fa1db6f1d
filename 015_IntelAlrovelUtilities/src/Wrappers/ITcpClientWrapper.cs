/*
 * Declares a disposable TCP connection that exposes its endpoints, blocking mode, a NetworkStream
 * and an SSL stream wrapper.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface ITcpClientWrapper : IDisposable
    {
        bool Blocking { get; }

        EndPoint RemoteEndPoint { get; }
        EndPoint LocalEndPoint { get; }

        NetworkStream GetStream();
        ISslStreamWrapper GetSslStreamWrapper();
        void Close();
    }
}
