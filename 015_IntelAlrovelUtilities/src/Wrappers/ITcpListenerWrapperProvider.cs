/*
 * Declares creating a TCP listener wrapper for an IPEndPoint.
 */
using System.Net;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface ITcpListenerWrapperProvider
    {
        ITcpListenerWrapper Create(IPEndPoint ipEndPoint);
    }
}
