using System;
using System.Security.Cryptography;
using System.Text;
using Intel.Alrovel.Common.Logging;

namespace Intel.Alrovel.Windows.Core.Utils
{
    /// <summary>
    /// Protects the tokens kept in the registry (pairing and moderation tokens) with DPAPI for the
    /// current user; the stored form is the Base64 of the protected UTF-8 bytes.
    /// </summary>
    public class DpapiHelper : IDpapiHelper
    {
        /// <summary>
        /// Returns null, after logging, when the value is null or cannot be protected.
        /// </summary>
        public static string Encrypt(string valueToEncrypt, ILoggingManager loggingManager = null)
        {
            try
            {
                var protectedBytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(valueToEncrypt), null, DataProtectionScope.CurrentUser);
                return Convert.ToBase64String(protectedBytes);
            }
            catch (Exception ex)
            {
                loggingManager?.LogException(nameof(DpapiHelper), "At Encrypt", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns null, after logging, when the value is null, not Base64 or not protected for
        /// this user.
        /// </summary>
        public static string Decrypt(string valueToDecrypt, ILoggingManager loggingManager = null)
        {
            try
            {
                var bytes = ProtectedData.Unprotect(Convert.FromBase64String(valueToDecrypt), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(bytes);
            }
            catch (Exception ex)
            {
                loggingManager?.LogException(nameof(DpapiHelper), "At Decrypt", ex);
                return null;
            }
        }

        public string DecryptStr(string valueToDecrypt, ILoggingManager loggingManager) => Decrypt(valueToDecrypt, loggingManager);
    }
}
