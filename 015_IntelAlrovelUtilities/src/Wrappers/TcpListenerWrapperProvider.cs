/*
 * Builds a TcpListenerWrapper around a new, not yet started TcpListener for the given endpoint.
 */
using System.Net;
using System.Net.Sockets;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public class TcpListenerWrapperProvider : ITcpListenerWrapperProvider
    {
        public virtual ITcpListenerWrapper Create(IPEndPoint ipEndPoint)
        {
            return new TcpListenerWrapper(new TcpListener(ipEndPoint));
        }
    }
}
