using Intel.Alrovel.Common.Logging;

namespace Intel.Alrovel.Windows.Core.Utils
{
    public interface IDpapiHelper
    {
        /// <param name="valueToDecrypt">string to decrypt</param>
        /// <param name="loggingManager">logging manager</param>       
        /// <returns>decrypted string</returns>
        string DecryptStr(string valueToDecrypt, ILoggingManager loggingManager);
    }
}
