using System.Security.Cryptography.X509Certificates;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Windows.Core.Context;

namespace Intel.Alrovel.Windows.Core.Utils
{
    public interface ICryptoCertificateHelper
    {
        /// <summary>
        /// Builds a certificate helper from the runtime context.
        /// </summary>
        IX509Certificate2Helper CreateSslCertificateImplementation(CoreRuntimeContext coreRuntimeContext);
    }

    public interface IX509Certificate2Helper
    {
        /// <summary>
        /// Certificate hash string computed with the given algorithm, SHA256 (the hash the hub
        /// stores as CertificateHash) when none is given.
        /// </summary>
        string GetAlrovelCertHashString(AlrovelHashAlgorithm algorithm = AlrovelHashAlgorithm.SHA256);
        AlrovelHashAlgorithm GetAlrovelCertSignatureAlgorithm();
    }
}
