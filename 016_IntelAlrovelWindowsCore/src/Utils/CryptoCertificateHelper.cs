/*
 * Provides certificate and string crypto helpers. CreateSslCertificate builds a self-signed RSA
 * certificate with BouncyCastle, moves its private key into a Windows CSP key container so the
 * X509Certificate2 carries it, and writes the certificate's SHA-256 hash string to the registry.
 * The instance method wraps that certificate in an X509Certificate2Helper. The remaining static
 * methods hash auth tokens, produce SHA-256 hex digests and build random strings from a character
 * set using unbiased byte sampling.
 */
namespace Intel.Alrovel.Windows.Core.Utils
{
    using Configuration;
    using Context;
    using Extensions;
    using Intel.Alrovel.Common.Core;
    using Intel.Alrovel.Utilities.Helper;
    using Org.BouncyCastle.Asn1.X509;
    using Org.BouncyCastle.Crypto;
    using Org.BouncyCastle.Crypto.Generators;
    using Org.BouncyCastle.Crypto.Operators;
    using Org.BouncyCastle.Crypto.Parameters;
    using Org.BouncyCastle.Crypto.Prng;
    using Org.BouncyCastle.Math;
    using Org.BouncyCastle.Security;
    using Org.BouncyCastle.X509;
    using Registry;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.AccessControl;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;



    public class CryptoCertificateHelper : ICryptoCertificateHelper
    {
        /// <summary>
        /// Source label for every log entry written by CreateSslCertificate.
        /// </summary>
        private const string LoggingSource = "CryptoCertificateHelper";

        /*
         * Create SSL certificate which could be used to authenticate Hubs\Endpoint
         */
        public static X509Certificate2 CreateSslCertificate(CoreRuntimeContext coreRuntimeContext)
        {
            // Makes up to ten attempts. An exception in an attempt is logged, and the loop retries
            // with a fresh key pair; after ten failures null is returned. A registry failure is
            // caught separately and does not fail the attempt.
            int tryTimeout = 0;
            while (tryTimeout < 10)
            {
                try
                {
                    //generate key pair
                    RsaKeyPairGenerator keyPairGenerator = new RsaKeyPairGenerator();

                    coreRuntimeContext.LogManager.LogMessage
                        (Intel.Alrovel.Common.Logging.LogLevel.Debug, LoggingSource, "At CreateSslCertificate, started");

                    // Generates a 2048-bit RSA key pair from a SecureRandom backed by the Windows
                    // CryptoAPI random generator.
                    keyPairGenerator.Init(new KeyGenerationParameters(new SecureRandom(new CryptoApiRandomGenerator()), 2048));
                    var keyPair = keyPairGenerator.GenerateKeyPair();

                    //create certificate
                    //create certificate data
                    X509V3CertificateGenerator certificateGenerator = new X509V3CertificateGenerator();
                    // Subject and issuer are the same name, and the certificate is signed with its
                    // own private key, so it is self-signed. It is valid for 365 days from local
                    // now and always has serial number 1.
                    certificateGenerator.SetSubjectDN(new X509Name("CN=Intel Alrovel®Certificate"));
                    certificateGenerator.SetIssuerDN(new X509Name("CN=Intel Alrovel®Certificate"));
                    certificateGenerator.SetNotBefore(DateTime.Now);
                    certificateGenerator.SetNotAfter(DateTime.Now.AddDays(365));
                    certificateGenerator.SetSerialNumber(BigInteger.One);
                    certificateGenerator.SetPublicKey(keyPair.Public);

                    //generate signer
                    ISignatureFactory signatureFactory = new Asn1SignatureFactory(
                        "SHA256WithRSA",
                        keyPair.Private);

                    var bouncyCastleCertificate = certificateGenerator.Generate(signatureFactory);

                    //generate X509Certificate
                    var x509Certificate = DotNetUtilities.ToX509Certificate(bouncyCastleCertificate);

                    //convert to X509Certificate2
                    //create X509Certificate2 
                    var x509Certificate2 = new X509Certificate2(x509Certificate);

                    //add keyPair
                    //get cspBlob from existing key pair
                    RSACryptoServiceProvider rsaCryptoServiceProvider = (RSACryptoServiceProvider)DotNetUtilities.ToRSA((RsaPrivateCrtKeyParameters)keyPair.Private);

                    // create new CspParameters with PROV_RSA_FULL=1 
                    // ('Microsoft Strong Cryptographic Provider' works as well).
                    System.Security.Cryptography.CspParameters cspParameters = new CspParameters(1, "Microsoft Strong Cryptographic Provider", Guid.NewGuid().ToString(), new CryptoKeySecurity(), null);

                    // create a new RSA crypto service provider since the cert 
                    // uses an RSA public key
                    RSACryptoServiceProvider myRSA = new RSACryptoServiceProvider(cspParameters);
                    // The private key is exported as a CSP blob that includes the private
                    // parameters. It is imported into a provider that uses a fresh GUID-named key
                    // container, and that provider becomes the certificate's PrivateKey.
                    myRSA.ImportCspBlob(rsaCryptoServiceProvider.ExportCspBlob(true));

                    x509Certificate2.PrivateKey = myRSA;

                    coreRuntimeContext.LogManager.LogMessage
                        (Intel.Alrovel.Common.Logging.LogLevel.Info, LoggingSource, "At CreateSslCertificate, ready (created)");

                    //save the key to registry
                    try
                    {
                        // Stores the certificate's SHA-256 hash string under a fixed hub key as a
                        // string value. A failure here is only logged, and the certificate is
                        // still returned.
                        var hash = x509Certificate2.GetAlrovelCertHashString(AlrovelHashAlgorithm.SHA256);
                        RegistryHelper.SaveRegistryStatic("SOFTWARE\\Intel\\Intel Alrovel\\Hub", "CertificateHash", hash, RegistryKeyType.Common, Microsoft.Win32.RegistryValueKind.String);
                        coreRuntimeContext.LogManager?.LogMessage(Intel.Alrovel.Common.Logging.LogLevel.Info, LoggingSource, $"Saved key {"CertificateHash"} of type {Microsoft.Win32.RegistryValueKind.String} with value {hash}" + $" in {RegistryKeyType.Common} at {"SOFTWARE\\Intel\\Intel Alrovel\\Hub"}");
                    }
                    catch (Exception ex)
                    {
                        coreRuntimeContext.LogManager.LogException(LoggingSource, "At CreateSslCertificate, saving certificate in registry", ex);
                    }

                    return x509Certificate2;
                }
                catch (Exception ex)
                {
                    coreRuntimeContext.LogManager.LogException(LoggingSource, "At CreateSslCertificate", ex);
                }

                tryTimeout++;
            }

            return null;
        }



        /// <summary>
        /// Uppercases both token and salt before concatenating them, so inputs that differ only in
        /// case hash alike. A null or empty salt adds nothing. The ASCII bytes are hashed with
        /// SHA-256 and returned as 64 uppercase hex digits. authToken must not be null.
        /// </summary>
        public static string CreateHashedAuthToken(string authToken, string cryptoSalt)
        {
            var salt = string.IsNullOrEmpty(cryptoSalt) ? string.Empty : cryptoSalt.ToUpper();
            SHA256 hashAlgorithm = new SHA256Managed();
            var hash = hashAlgorithm.ComputeHash(
                Encoding.ASCII.GetBytes(authToken.ToUpper() + salt));
            return BitConverter.ToString(hash).Replace("-", string.Empty);
        }



        /// <summary>
        /// Duplicate characters are removed first, so each distinct character has equal weight.
        /// Sets larger than 256 characters are rejected because one random byte picks each
        /// character. A length of zero or less returns an empty string.
        /// </summary>
        public static string RandomString(int length, string allowedChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789")
        {
            char[] chars = new HashSet<char>(allowedChars).ToArray();

            if (byte.MaxValue + 1 < chars.Length) throw new ArgumentException(string.Format("allowedChars may contain no more than {0} characters.", byte.MaxValue + 1));

            using (var rng = new RNGCryptoServiceProvider())
            {
                var result = new StringBuilder();
                var buf = new byte[128];

                while (result.Length < length)
                {
                    // Random bytes are drawn 128 at a time, and further batches follow until
                    // enough bytes survive the rejection step.
                    rng.GetBytes(buf);

                    for (var iter = 0; iter < buf.Length && result.Length < length; ++iter)
                    {
                        // Use uniform distribution
                        var outOfRangeStart = byte.MaxValue + 1 - (byte.MaxValue + 1) % chars.Length;
                        if (outOfRangeStart <= buf[iter]) continue;

                        result.Append(chars[buf[iter] % chars.Length]);
                    }
                }

                return result.ToString();
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes with SHA-256 and returns 64 lowercase hex digits.
        /// CreateHashedAuthToken, by contrast, returns uppercase digits and uppercases its input
        /// first.
        /// </summary>
        public static string HashSha256(string value)
        {
            var sb = new StringBuilder();

            using (var hash = SHA256.Create())
            {
                Encoding enc = Encoding.UTF8;
                byte[] result = hash.ComputeHash(enc.GetBytes(value));

                foreach (var b in result)
                    sb.Append(b.ToString("x2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Instance entry point for the interface. It passes the static method's result, which is
        /// null after ten failed attempts, to the X509Certificate2Helper constructor.
        /// </summary>
        public IX509Certificate2Helper CreateSslCertificateImplementation(CoreRuntimeContext coreRuntimeContext)
        {
            var sslCertificate = CreateSslCertificate(coreRuntimeContext);
            return new X509Certificate2Helper(sslCertificate);
        }
    }
}
