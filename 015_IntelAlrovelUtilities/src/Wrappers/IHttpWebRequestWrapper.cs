/*
 * Declares an HTTP request whose method, content type, accept, headers, length, decompression and
 * certificate validation callback are settable. The body is written through GetRequestStream, and
 * GetResponse returns an IWebResponseWrapper.
 */
using System.IO;
using System.Net;
using System.Net.Security;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface IHttpWebRequestWrapper
    {
        string Method { get; set; }
        string ContentType { get; set; }
        string Accept { get; set; }
        WebHeaderCollection Headers { get; set; }
        DecompressionMethods AutomaticDecompression { get; set; }
        RemoteCertificateValidationCallback ServerCertificateValidationCallback { get; set; }
        long ContentLength { get; set; }
        Stream GetRequestStream();
        IWebResponseWrapper GetResponse();
    }
}
