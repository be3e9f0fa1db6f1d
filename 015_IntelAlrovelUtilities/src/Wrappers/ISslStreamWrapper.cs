/*
 * Declares a disposable TLS stream for server-side authentication, asynchronous reads and
 * synchronous writes. GetSslStream hands out an SslStream.
 */
using System;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface ISslStreamWrapper : IDisposable
    {
        bool CanWrite { get; }

        /// <summary>
        /// This function is synchronous
        /// </summary>
        void AuthenticateAsServer(X509Certificate serverCertificate, bool clientCertificateRequired, SslProtocols enabledSslProtocols, bool checkCertificateRevocation);
        SslStream GetSslStream();

        void Flush();

        void Close();

        /// <summary>
        /// BeginRead returns void, so the IAsyncResult that EndRead needs can only come through the
        /// AsyncCallback.
        /// </summary>
        void BeginRead(byte[] buffer, int offset, int count, AsyncCallback asyncCallback, object asyncState);

        int EndRead(IAsyncResult asyncResult);

        void Write(byte[] buffer, int offset, int count);
    }
}
