using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Windows.Core.Extensions
{
    public static class X509CertificateExtension
    {
        /// <summary>
        /// Returns the lowercase hex digest of the raw certificate bytes, e.g. 64 characters for
        /// SHA256.
        /// </summary>
        public static string GetAlrovelCertHashString(this X509Certificate e, AlrovelHashAlgorithm hashAlgorithm)
        {
            HashAlgorithm hashFunc = null;
            switch (hashAlgorithm)
            {
                case AlrovelHashAlgorithm.SHA256:
                    hashFunc = new SHA256Managed();
                    break;
                case AlrovelHashAlgorithm.SHA384:
                    hashFunc = new SHA384Managed();
                    break;
                case AlrovelHashAlgorithm.SHA512:
                    hashFunc = new SHA512Managed();
                    break;
            }

            // Any algorithm value not handled above leaves hashFunc null and ends in
            // InvalidOperationException.
            if (hashFunc != null)
            {
                var hashHexString = new StringBuilder();
                // The variable name aside, this holds the digest of whichever algorithm was
                // chosen.
                var certSHA256 = hashFunc.ComputeHash(e.GetRawCertData());
                foreach (var b in certSHA256)
                    hashHexString.Append(b.ToString("x2"));
                hashFunc?.Dispose();
                return hashHexString.ToString();
            }
            throw new InvalidOperationException("Unknown hash algorithm");
        }

        /// <summary>
        /// Always returns SHA256 regardless of the certificate.
        /// </summary>
        public static AlrovelHashAlgorithm GetAlrovelCertSignatureAlgorithm(this X509Certificate e)
        {
            return AlrovelHashAlgorithm.SHA256;
        }
    }
}
