/*
 * Wraps an HttpWebRequest created for a URI and exposes its method, content type, decompression,
 * accept, headers, certificate callback and content length as overridable pass-through properties.
 * Responses go through a function passed to the constructor, so whoever creates the wrapper
 * decides how each WebResponse is wrapped. Calls follow HttpWebRequest's order: set properties and
 * ContentLength, write any body through GetRequestStream, then call GetResponse.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public class HttpWebRequestWrapper : IHttpWebRequestWrapper
    {
        private readonly Func<WebResponse, IWebResponseWrapper> _getResponseFunc;
        private readonly HttpWebRequest _httpWebRequest;

        public virtual string Method
        {
            get => _httpWebRequest.Method;
            set => _httpWebRequest.Method = value;
        }

        public virtual string ContentType
        {
            get => _httpWebRequest.ContentType;
            set => _httpWebRequest.ContentType = value;
        }

        public virtual DecompressionMethods AutomaticDecompression
        {
            get => _httpWebRequest.AutomaticDecompression;
            set => _httpWebRequest.AutomaticDecompression = value;
        }

        public virtual string Accept
        {
            get => _httpWebRequest.Accept;
            set => _httpWebRequest.Accept = value;
        }

        public virtual WebHeaderCollection Headers
        {
            get => _httpWebRequest.Headers;
            set => _httpWebRequest.Headers = value;
        }

        public virtual RemoteCertificateValidationCallback ServerCertificateValidationCallback
        {
            get => _httpWebRequest.ServerCertificateValidationCallback;
            set => _httpWebRequest.ServerCertificateValidationCallback = value;
        }

        public virtual long ContentLength
        {
            get => _httpWebRequest.ContentLength;
            // HttpWebRequest refuses a new ContentLength once the request has started, so set it
            // before GetRequestStream.
            set => _httpWebRequest.ContentLength = value;
        }

        public HttpWebRequestWrapper(Uri requestUri, Func<WebResponse, IWebResponseWrapper> getResponseFunc)
        {
            _getResponseFunc = getResponseFunc ?? throw new ArgumentNullException("getResponseFunc");
            // WebRequest.Create chooses the request type from the URI scheme; the cast works for
            // http and https URIs and throws InvalidCastException for others.
            _httpWebRequest = (HttpWebRequest)WebRequest.Create(requestUri);
        }

        public virtual Stream GetRequestStream()
        {
            return _httpWebRequest.GetRequestStream();
        }

        public virtual IWebResponseWrapper GetResponse()
        {
            // GetResponse sends the request; an error status throws WebException before the
            // function is ever reached.
            return _getResponseFunc(_httpWebRequest.GetResponse());
        }
    }
}
