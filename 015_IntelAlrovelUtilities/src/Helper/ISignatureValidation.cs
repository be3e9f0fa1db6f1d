/*
 * Declares checking a file's certificate against accepted thumbprints, returning the found
 * thumbprint via out, and reading that certificate.
 */
using System.Collections.ObjectModel;
using System.Security.Cryptography.X509Certificates;

namespace Intel.Alrovel.Utilities.Helper
{
    public interface ISignatureValidation
    {
        bool IsCertificateValid(string fileName, Collection<string> validCertificateThumbprints, out string certificateThumbprint);
        X509Certificate2 GetCertificate(string fileName);
    }
}
