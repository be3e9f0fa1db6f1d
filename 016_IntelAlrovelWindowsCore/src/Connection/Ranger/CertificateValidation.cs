/*
 * Decides whether HTTPS server certificates are accepted in the process by adding a validation
 * callback to ServicePointManager whenever a validator is constructed. The base class reads the
 * host from the given URL and registers the abstract callback. SslCertificateValidator applies
 * stricter rules to HttpWebRequest connections to that host and uses the platform's verdict for
 * every other connection. For that host, MD5 and SHA-1 RSA signatures are refused, and two
 * registry DWORDs can skip verification or turn on revocation checking. A final failure logs the
 * errors, shows a warning and calls Exit, and CertificateValidationActions supplies that popup and
 * the process exit.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.UiControls.Hub.VproAndPlatformCheck;
using Intel.Alrovel.UiControls.Lang;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.Registry;
using Intel.Alrovel.Utilities.Helper;

namespace Intel.Alrovel.Windows.Core.Connection.Ranger
{

    public class CertificateValidationActions : ICertificateValidationActions
    {
        public void Exit()
        {
            // Ends the whole process with exit code 0, so a caller that invokes this never gets
            // control back.
            Environment.Exit(0);
        }

        public void ShowPopup(string host)
        {
            string text = string.Format(StringResources.U4_PopupWarning_TheUnderlyingConnectionWasClosedDescription, host);

            MessagesPopUp messagesPopUp = new MessagesPopUp(StringResources.U4_PopupUntrustTitle_UntrustedCertificate, text)
            {
                Topmost = true
            };

            // ShowDialog is modal and Topmost keeps the popup above other windows, so the warning
            // is visible before the validator's following Exit call.
            messagesPopUp.ShowDialog();
        }
    }

    public abstract class CertificateValidation
    {
        protected ICoreRuntimeContext RuntimeContext { get; private set; }

        protected string Host { get; private set; }

        /// <summary>
        /// From registration on, the callback is consulted for HTTPS server certificates across the
        /// process, not only for this host.
        /// </summary>
        protected CertificateValidation(string url, ICoreRuntimeContext runtimeContext)
        {
            RuntimeContext = runtimeContext;

            
            //Get host from URL
            try
            {
                System.Uri uri = new System.Uri(url);
                Host = uri.Host;
            }
            catch (Exception ex)
            {
                // A relative or malformed URL throws in the Uri constructor; the error is logged,
                // Host stays null and construction still goes on to the registration.
                RuntimeContext.LogManager.LogException(typeof(CertificateValidation).Name, @"Relative uri's are not supported", ex);
            }

            // This runs before a derived constructor body, so derived members such as
            // RegistryKeyHelper are assigned only after the handler is hooked.
            ServicePointManager.ServerCertificateValidationCallback += ValidateServerCertificate;
        }

        public abstract bool ValidateServerCertificate(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors);
    }

    public class SslCertificateValidator : CertificateValidation
    {
        public IRegistryKeyHelper RegistryKeyHelper { get; set; }

        public ICertificateValidationActions CertificateValidationActions { get; set; }

        public SslCertificateValidator(
            string url, 
            ICoreRuntimeContext runtimeContext, 
            IRegistryKeyHelper registryKeyHelper,
            ICertificateValidationActions actions) : base(url, runtimeContext)
        {
            RegistryKeyHelper = registryKeyHelper;
            CertificateValidationActions = actions;
        }

        public override bool ValidateServerCertificate(
            object sender, 
            X509Certificate certificate, 
            X509Chain chain, 
            SslPolicyErrors sslPolicyErrors)
        {
            if (IsRangerRequest(sender))
            {
                //Create a new instance, otherwise the certificate.X509Certificate.Handle is zero and all certificate checks are skipped.  
                X509Certificate2 x509Certificate2 = new X509Certificate2(certificate);

                // Check to see if we are on a MD5 or Sha1 Signed algorythm 
                string signatureAlgorithm = x509Certificate2.SignatureAlgorithm.FriendlyName.ToUpper();
                // The friendly name is upper-cased, so "sha1RSA" becomes "SHA1RSA" and hits the
                // second case; these two rejections show the popup but do not call Exit.
                switch (signatureAlgorithm)
                {
                    case "MD5RSA":  
                        RuntimeContext.LogManager.LogMessage(LogLevel.Error, typeof(SslCertificateValidator).Name, Host + " - Blocking Insecure Certificate: MD5RSA");
                        ShowPopupWarning();
                        return false;
                    case "SHA1RSA": 
                        RuntimeContext.LogManager.LogMessage(LogLevel.Error, typeof(SslCertificateValidator).Name, Host + " - Blocking Insecure Certificate: SHA1RSA");
                        ShowPopupWarning();
                        return false;
                }

                // This registry opt-out skips the chain and name checks entirely, but only after
                // the signature algorithm check has passed.
                if (IsVerificationCertificateChainDisabled())
                {
                    //Registry keys disables trust and revocation check (_NO_VERIFY).
                    return true;
                }

                //Get Registry key value, true enables the CRL check
                object regValCrl = RegistryKeyHelper.GetRegistryValue(@"SOFTWARE\Intel\Intel Alrovel", @"EnforceSslCrlCheck", RegistryKeyType.DWORD);
                // A DWORD of 1 gives "1" and enables the revocation branch; 0, any other value or
                // a missing value (null) falls through to the no-revocation chain.
                bool isCrlEnabled =  regValCrl != null && regValCrl.ToString() == "1";

                // Only the name-mismatch bit of the platform result is kept, because the chain is
                // re-verified below instead of trusting its chain-error bit.
                bool isNameMatching = (sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) == 0;

                if (isCrlEnabled)
                {
                    // Verify uses the default chain policy, which includes revocation checking;
                    // both trust and a matching name are needed to accept.
                    bool verified = x509Certificate2.Verify();
                    if (verified && isNameMatching)
                    {
                        return true;
                    }
                }
                else
                {
                    //Disable CRL
                    X509Chain chain2 = new X509Chain();
                    // A fresh chain with revocation checking off, so only trust, validity and
                    // chain structure decide the result of Build.
                    chain2.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                    chain2.ChainPolicy.RevocationFlag = X509RevocationFlag.ExcludeRoot;
                    bool isChainValid = chain2.Build(x509Certificate2);

                    if (isChainValid && isNameMatching)
                    {
                        return true;
                    }
                }

                //Logging and popup.
                LogSslPolicyErrors(chain, sslPolicyErrors);
                // Either branch failing ends here; the log uses the platform's original chain and
                // flags, not chain2.
                ShowPopupWarning();

                // With CertificateValidationActions this ends the process, so the return below is
                // reached only with another implementation.
                CertificateValidationActions.Exit();

                return false;
            }

            // Non-Ranger connections are accepted only when the platform reported no errors; the
            // registry options do not apply and a rejection does not exit.
            if (sslPolicyErrors == SslPolicyErrors.None) return true;

            //Logging and popup.
            LogSslPolicyErrors(chain, sslPolicyErrors);
            ShowPopupWarning();

            return false;
        }

        private bool IsVerificationCertificateChainDisabled()
        {
            //Get Registry key value, Valid formats REG_DWORD (Value equal to 1) 
            object regVal = RegistryKeyHelper.GetRegistryValue(@"SOFTWARE\Intel\Intel Alrovel", @"DisableCertificateChainVerification", RegistryKeyType.DWORD);
            // Same rule as the CRL key: only a stored value of 1 counts as set.
            bool isEnabled = regVal != null && regVal.ToString() == "1";
            return isEnabled;
        }

        private bool IsRangerRequest(object sender)
        {
            if (sender is HttpWebRequest webRequest)
            {
                // Only the host name is compared, so a request to the same host on another port or
                // path also takes the Ranger path; senders that are not HttpWebRequest never do.
                return webRequest.Address.Host == Host;
            }

            return false;
        }

        private void ShowPopupWarning()
        {
            CertificateValidationActions.ShowPopup(Host);
        }

        /// <summary>
        /// Log https://[Some-Url]/ errors in the SSL Certificat.
        /// </summary>
        private void LogSslPolicyErrors(X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // The switch matches exact values, so a combination such as name mismatch plus chain
            // errors goes to default and is logged as "RemoteCertificateNameMismatch,
            // RemoteCertificateChainErrors" without per-status details.
            switch (sslPolicyErrors)
            {
                case SslPolicyErrors.None:
                    break;
                case SslPolicyErrors.RemoteCertificateChainErrors:
                    foreach (var chainStatus in chain.ChainStatus)
                    {
                        RuntimeContext.LogManager.LogMessage(LogLevel.Error, typeof(SslCertificateValidator).Name, Host + " - " + chainStatus.StatusInformation);
                    }
                    break;
                default:
                    RuntimeContext.LogManager.LogMessage(LogLevel.Error, typeof(SslCertificateValidator).Name, $@"{Host} - {sslPolicyErrors}");
                    break;
            }
        }
    }
}
