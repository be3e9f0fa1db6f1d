/*
 * Declares creating an HTTP request wrapper for a given Uri.
 */
using System;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface IHttpWebRequestWrapperProvider
    {
        IHttpWebRequestWrapper CreateHttpWebRequestWrapper(Uri requestUri);
    }
}
