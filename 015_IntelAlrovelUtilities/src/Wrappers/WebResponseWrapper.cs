using System;
using System.IO;
using System.Net;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public class WebResponseWrapper : IWebResponseWrapper
    {
        private readonly WebResponse _webResponse;

        public WebResponseWrapper(WebResponse webResponse)
        {
            _webResponse = webResponse ?? throw new ArgumentNullException("webResponse");
        }

        public virtual Stream GetResponseStream() => _webResponse.GetResponseStream();

        public virtual void Close() => _webResponse.Close();

        public void Dispose() => _webResponse.Dispose();
    }
}
