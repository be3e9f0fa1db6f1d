using System.Net;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// HTTP web request helper
    /// </summary>
    public class HttpWebRequestHelper : IHttpWebRequestHelper
    {
        /// <summary>
        /// Wraps the request so callers work against the interface and tests can substitute a fake.
        /// </summary>
        private readonly HttpWebRequest _request;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="request">HTTP request</param>
        public HttpWebRequestHelper(HttpWebRequest request)
        {
            _request = request;
        }

        /// <summary>
        /// Gets or sets HTTP request method
        /// </summary>
        public string Method
        {
            get { return _request.Method; }
            set { _request.Method = value; }
        }

        /// <summary>
        /// Gets or sets HTTP request timeout
        /// </summary>
        public int Timeout
        {
            // Timeout is in milliseconds, as HttpWebRequest defines it.
            get { return _request.Timeout; }
            set { _request.Timeout = value; }
        }

        /// <summary>
        /// Gets the response of HTTP request call
        /// </summary>
        /// <returns>IHttpWebResponseHelper</returns>
        public IHttpWebResponseHelper GetResponse()
        {
            // GetResponse throws WebException for error status codes, so those never reach the
            // helper.
            return new HttpWebResponseHelper((HttpWebResponse)_request.GetResponse());
        }
    }
}
