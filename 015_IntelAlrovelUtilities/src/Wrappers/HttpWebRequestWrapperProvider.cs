/*
 * Creates HttpWebRequestWrapper instances for a URI and supplies the function that wraps each
 * received WebResponse in a WebResponseWrapper.
 */
using System;
using System.Net;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public class HttpWebRequestWrapperProvider : IHttpWebRequestWrapperProvider
    {
        public virtual IHttpWebRequestWrapper CreateHttpWebRequestWrapper(Uri requestUri)
        {
            // The lambda defers wrapping until GetResponse is called on the request wrapper.
            return new HttpWebRequestWrapper(requestUri, webResponse => CreateResponseWrapper(webResponse));
        }

        private IWebResponseWrapper CreateResponseWrapper(WebResponse webResponse)
        {
            return new WebResponseWrapper(webResponse);
        }
    }
}
