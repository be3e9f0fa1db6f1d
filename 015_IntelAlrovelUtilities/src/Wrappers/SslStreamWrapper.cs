using System;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public class SslStreamWrapper : ISslStreamWrapper
    {
        private readonly SslStream _sslStream;

        public SslStreamWrapper(SslStream sslStream)
        {
            _sslStream = sslStream ?? throw new ArgumentNullException("sslStream");
        }

        public virtual bool CanWrite => _sslStream.CanWrite;

        public virtual void AuthenticateAsServer(X509Certificate serverCertificate, bool clientCertificateRequired, SslProtocols enabledSslProtocols, bool checkCertificateRevocation) =>
            _sslStream.AuthenticateAsServer(serverCertificate, clientCertificateRequired, enabledSslProtocols, checkCertificateRevocation);

        public virtual SslStream GetSslStream() => _sslStream;

        public virtual void Flush() => _sslStream.Flush();

        public virtual void Close() => _sslStream.Close();

        public virtual void BeginRead(byte[] buffer, int offset, int count, AsyncCallback asyncCallback, object asyncState) =>
            _sslStream.BeginRead(buffer, offset, count, asyncCallback, asyncState);

        public virtual int EndRead(IAsyncResult asyncResult) => _sslStream.EndRead(asyncResult);

        public virtual void Write(byte[] buffer, int offset, int count) => _sslStream.Write(buffer, offset, count);

        public void Dispose() => _sslStream.Dispose();
    }
}
