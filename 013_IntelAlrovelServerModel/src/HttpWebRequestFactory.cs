using System.Net;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// HTTP request factory
    /// </summary>
    public class HttpWebRequestFactory : IHttpWebRequestFactory
    {
        /// <summary>
        /// Returns new HTTP request helper
        /// </summary>
        /// <param name="endPoint">REST API endpoint</param>
        /// <returns>IHttpWebRequestHelper</returns>
        public IHttpWebRequestHelper Create(string endPoint)
        {
            // The cast throws InvalidCastException when the endpoint scheme does not produce an
            // HttpWebRequest, such as file or ftp.
            return new HttpWebRequestHelper((HttpWebRequest)WebRequest.Create(endPoint));
        }
    }
}
