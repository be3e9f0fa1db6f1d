/*
 * Network utilities: TLS and default connection limit setup, plus lookups of IP addresses, the
 * current address and the local host FQDN.
 */
using System.Collections.Generic;
using Intel.Alrovel.Windows.Core.Context;

namespace Intel.Alrovel.Windows.Core.Utils
{
    public interface INetwork
    {
        void SetUpTlsSettings(CoreRuntimeContext context);
        void SetUpDefaultConnectionLimit(int defaultConnectionLimit);

        List<string> GetIpAddresses();
        string GetCurrentIpAddress();
        string GetLocalhostFqdn();
    }
}
