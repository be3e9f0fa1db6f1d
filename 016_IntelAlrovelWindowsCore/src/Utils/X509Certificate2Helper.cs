using System.Security.Cryptography.X509Certificates;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Windows.Core.Extensions;

namespace Intel.Alrovel.Windows.Core.Utils
{
    /// <summary>
    /// Holds the hub's TLS certificate; the listeners authenticate with Certificate and announce
    /// its hash and signature algorithm to the server.
    /// </summary>
    public class X509Certificate2Helper : IX509Certificate2Helper
    {
        public X509Certificate2Helper(X509Certificate2 certificate)
        {
            Certificate = certificate;
        }

        public X509Certificate2 Certificate { get; }

        public string GetAlrovelCertHashString(AlrovelHashAlgorithm algorithm = AlrovelHashAlgorithm.SHA256) => Certificate.GetAlrovelCertHashString(algorithm);

        public AlrovelHashAlgorithm GetAlrovelCertSignatureAlgorithm() => Certificate.GetAlrovelCertSignatureAlgorithm();
    }
}
