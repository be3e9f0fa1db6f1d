using System.Net;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Wraps an HttpWebResponse behind IHttpWebResponseHelper.
    /// </summary>
    public class HttpWebResponseHelper : IHttpWebResponseHelper
    {
        private readonly HttpWebResponse _response;

        public HttpWebResponseHelper(HttpWebResponse response)
        {
            _response = response;
        }

        public HttpStatusCode StatusCode
        {
            get { return _response.StatusCode; }
        }

        public void Dispose()
        {
            _response.Dispose();
        }
    }
}
