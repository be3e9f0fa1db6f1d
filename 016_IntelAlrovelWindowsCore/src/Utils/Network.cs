/*
 * Network helpers for hub and client processes. They cover TLS and connection settings applied
 * process-wide through ServicePointManager, host name and IPv4 lookups, and registry storage of
 * the TLS switches. SetTlsSettings reads IsTLS11Enabled and IsTLS12Enabled from the Hub or Client
 * hive, and SaveOnRegistry writes keys to the matching hive as strings; ItMustBeSavedOnRegistry
 * accepts exactly those two. The INetwork members forward to static or private methods. The
 * address lookups log through the hub context's log manager and return empty results when nothing
 * is found or an exception occurs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Authentication;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Registry;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry;
using Microsoft.Win32;
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Windows.Core.Utils
{
    public class Network : INetwork
    {
        /// <summary>
        /// Values count up from Good = 0, so Ok is 1, Poor is 2 and NoScale is 3.
        /// </summary>
        public enum Status
        {
            Good = 0,
            Ok,
            Poor,
            NoScale
        }

        #region Private Methods

        /// <summary>
        ///     Converts registry parameter to an appropriate int
        /// </summary>
        /// <param name="parameter">registry input</param>
        /// <returns>0 value if parameter is false, otherwise; returns 1.</returns>
        private static int ConvertRegistryValueToInt(object parameter)
        {
            // A missing registry value counts as enabled.
            if (parameter == null)
                return 1;

            // Only the text false, in any case and with surrounding spaces, gives 0. For example,
            // " FALSE " becomes "false" and returns 0, while "0" or "no" return 1.
            string strParameter = parameter.ToString().Trim().ToLower(CultureInfo.InvariantCulture);

            switch (strParameter)
            {
                case "false":
                    return 0;
                default:
                    return 1;
            }
        }


        #endregion

        #region Interface Implementation

        /// <summary>
        ///     Sets up the TLS settings based on the registry values. If false, values are set to false, otherwise
        ///     default value is true
        /// </summary>
        /// <param name="context">Runtime context</param>
        public void SetUpTlsSettings(CoreRuntimeContext context)
        {
            // Both SetUp methods change static ServicePointManager state, so the effect covers the
            // whole process, not just this instance.
            SetTlsSettings(context);
        }

        /// <summary>
        ///     Sets up the default connection limit
        /// </summary>
        /// <param name="defaultConnectionLimit">new default connection limit</param>
        public void SetUpDefaultConnectionLimit(int defaultConnectionLimit)
        {
            SetDefaultConnectionLimit(defaultConnectionLimit);
        }

        List<string> INetwork.GetIpAddresses()
        {
            // The explicit interface members hand off to the private or static methods below.
            return GetIpAddresses();
        }

        /// <summary>
        /// Returns IP addresses available for the current host
        /// </summary>
        /// <returns>String containing IP address or empty</returns>
        string INetwork.GetCurrentIpAddress()
        {
            return GetCurrentIpAddress();
        }

        string INetwork.GetLocalhostFqdn()
        {
            return GetLocalhostFqdn();
        }

        /// <summary>
        /// Returns the Full Qualified Domain Nme (FQDN) of the host
        /// </summary>
        public static string GetLocalhostFqdn()
        {
            IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();

            // A blank domain name, including one of only spaces, yields the bare host name.
            // Otherwise host pc1 with domain corp.local gives pc1.corp.local.
            if (properties.DomainName.Trim() == string.Empty)
                return properties.HostName;

            return properties.HostName + "." + properties.DomainName;
        }

        /// <summary>
        /// Returns current Application Domain Name (ApplicationId) 
        /// </summary>
        public static string GetAppDomainFriendlyName()
        {
            return AppDomain.CurrentDomain.FriendlyName;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns current non-loopback IP address
        /// </summary>
        /// <returns>IP address in string format (xxx.xxx.xxx.xxx)</returns>
        private string GetCurrentIpAddress()
        {
            try
            {
                // Get all adapters
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Adapters that are not up are skipped. The first IPv4 address met on an up
                    // adapter wins, so the result follows the order in which adapters are
                    // enumerated.
                    if (adapter.OperationalStatus != OperationalStatus.Up)
                    {
                        continue;
                    }

                    IPInterfaceProperties properties = adapter.GetIPProperties();
                    foreach (UnicastIPAddressInformation ip in properties.UnicastAddresses)
                    {
                        // Skip over link-local and loopback address 
                        if (ip.Address.ToString().StartsWith("169.254") || ip.Address.ToString().StartsWith("127.0.0.1"))
                            continue;
                        // IPv6 addresses are passed over here.
                        if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            return ip.Address.ToString();
                        }
                    }
                }
                // Reached only when no adapter yielded an address. An exception in the loop leads
                // to the same empty string through the catch below.
                HubCoreRuntimeContext.Instance.LogManager?.LogMessage(Common.Logging.LogLevel.Info, nameof(Network), "At GetCurrentIpAddress: Local IP Address Not Found");
                return string.Empty;
            }
            catch (Exception ex)
            {
                HubCoreRuntimeContext.Instance.LogManager?.LogException(nameof(Network), "At GetCurrentIpAddress: Local IP Address Not Found", ex);
                return string.Empty;
            }

        }

        private List<string> GetIpAddresses()
        {
            try
            {
                // Same filter as GetCurrentIpAddress, but every matching address from every up
                // adapter is collected in enumeration order.
                List<string> ipAddressesList = new List<string>();

                // Get all adapters
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (adapter.OperationalStatus != OperationalStatus.Up)
                    {
                        continue;
                    }

                    IPInterfaceProperties properties = adapter.GetIPProperties();
                    foreach (UnicastIPAddressInformation ip in properties.UnicastAddresses)
                    {
                        // Skip over link-local and loopback address 
                        if (ip.Address.ToString().StartsWith("169.254") || ip.Address.ToString().StartsWith("127.0.0.1"))
                            continue;
                        if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            ipAddressesList.Add(ip.Address.ToString());
                        }
                    }
                }
                // An empty list is returned both when nothing matches and after an exception; only
                // the log entries differ between the two cases.
                if (ipAddressesList.Count == 0)
                    HubCoreRuntimeContext.Instance.LogManager?.LogMessage(Common.Logging.LogLevel.Info, nameof(Network), "At GetCurrentIpAddress: Local IP Address Not Found");
                return ipAddressesList;
            }
            catch (Exception ex)
            {
                HubCoreRuntimeContext.Instance.LogManager?.LogException(nameof(Network), "At GetCurrentIpAddress: Local IP Address Not Found", ex);
                return new List<string>();
            }
        }

        #endregion

        /// <summary>
        ///     Returns the versions of TLS Protocol enabled by the the ServicePointManager.
        /// </summary>
        /// <returns></returns>
        public static SslProtocols GetSslProtocols()
        {
            // Only TLS 1.1 and 1.2 are mapped. With SecurityProtocol set to Tls12 alone the result
            // is SslProtocols.Tls12, and with neither bit set it is SslProtocols.None, whatever
            // other protocols are enabled.
            var protocols = SslProtocols.None;
            if ((ServicePointManager.SecurityProtocol & SecurityProtocolType.Tls11) == SecurityProtocolType.Tls11)
            {
                protocols |= SslProtocols.Tls11;
            }

            if ((ServicePointManager.SecurityProtocol & SecurityProtocolType.Tls12) == SecurityProtocolType.Tls12)
            {
                protocols |= SslProtocols.Tls12;
            }

            return protocols;
        }

        /// <summary>
        ///     Sets the ServicePointManager SecurityProtocol and CheckCertificateRevocationList settings based off of registry for UseTS11_12 
        /// </summary>        
        public static void SetTlsSettings(CoreRuntimeContext context)
        {
            // Any context that is not a HubCoreRuntimeContext reads the Client hive. The context
            // and its LogManager are used directly below, so both must be non-null.
            var registryHive = context is HubCoreRuntimeContext
                ? @"SOFTWARE\Intel\Intel Alrovel\Hub"
                : @"SOFTWARE\Intel\Intel Alrovel\Client";

            // Each flag is 1 unless the registry holds the text false for it.
            var tls11Enabled = ConvertRegistryValueToInt(
                RegistryHelper.GetRegistryWithLocalMachinePrecedence(registryHive, "IsTLS11Enabled", out _));
            var tls12Enabled = ConvertRegistryValueToInt(
                RegistryHelper.GetRegistryWithLocalMachinePrecedence(registryHive, "IsTLS12Enabled", out _));

            // The assignment replaces any earlier SecurityProtocol value, so protocols set
            // elsewhere are dropped before the disabled ones are cleared. With both flags at 0,
            // Tls11|Tls12 minus both bits leaves 0.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            if (tls11Enabled == 0)
            {
                ServicePointManager.SecurityProtocol &= ~SecurityProtocolType.Tls11;
            }

            if (tls12Enabled == 0)
            {
                ServicePointManager.SecurityProtocol &= ~SecurityProtocolType.Tls12;
            }

            // Disable certificate revocation list checking for firewall
            System.Net.ServicePointManager.CheckCertificateRevocationList = false;

            // logging for later debugging if needed
            context.LogManager.LogMessage(Common.Logging.LogLevel.Debug, "SetTlsSettings", "CheckCertificateRevocationList is set to false");
            // These debug messages record the final protocol set after the registry flags have
            // been applied.
            context.LogManager.LogMessage(Common.Logging.LogLevel.Debug, "SetTlsSettings", "The following protocols will be used to for TLS connections ranger. ");
            context.LogManager.LogMessage(Common.Logging.LogLevel.Debug, "SetTlsSettings", "ServicePointManager.SecurityProtocols: " + ServicePointManager.SecurityProtocol.ToString());
        }

        /// <summary>
        ///     Sets the ServicePointManager DefaultConnectionLimit
        /// </summary>  
        /// <param name="defaultConnectionLimit">New default connection limit</param>
        public static void SetDefaultConnectionLimit(int defaultConnectionLimit)
        {
            // Stored on ServicePointManager, so the limit is process-wide rather than per
            // instance.
            ServicePointManager.DefaultConnectionLimit = defaultConnectionLimit;
        }

        public static bool ItMustBeSavedOnRegistry(KeyValuePair property)
        {
            // Only the two TLS keys read by SetTlsSettings return true; every other property is
            // kept out of the registry.
            switch (property.Key)
            {
                case "IsTLS11Enabled":
                case "IsTLS12Enabled":
                    return true;
                default:
                    return false;
            }
        }

        public static void SaveOnRegistry(KeyValuePair property, ApplicationType type)
        {
            // Hub maps to the Hub hive and every other ApplicationType to the Client hive,
            // mirroring the hive choice in SetTlsSettings.
            string registryHive = type == ApplicationType.Hub ? @"SOFTWARE\Intel\Intel Alrovel\Hub" : @"SOFTWARE\Intel\Intel Alrovel\Client";

            // Saving the registry as a string because it gets accessed by .net applications
            // The value becomes unreadable when the key is set to dword
            RegistryHelper.SaveRegistryStatic(registryHive, property.Key, property.Value, RegistryKeyType.DefaultRegistry, RegistryValueKind.String);

            // Only logging is guarded here: failures while logging are swallowed, while an
            // exception from the registry write above still reaches the caller.
            try
            {
                // A Client save logs through the client context; any other type logs through the
                // hub context.
                if (type == ApplicationType.Client)
                {
                    ClientCoreRuntimeContext.Instance.LogManager?.LogMessage(Common.Logging.LogLevel.Info, "CryptoCertificateHelper", string.Format("Saved key {0} of type {1} with value {2}", property.Key, RegistryValueKind.String, property.Value) +
                                                                    string.Format(" in {0} at {1}", RegistryKeyType.DefaultRegistry, registryHive));
                }
                else
                {
                    HubCoreRuntimeContext.Instance.LogManager?.LogMessage(Common.Logging.LogLevel.Info, "CryptoCertificateHelper", string.Format("Saved key {0} of type {1} with value {2}", property.Key, RegistryValueKind.String, property.Value) +
                                                                    string.Format(" in {0} at {1}", RegistryKeyType.DefaultRegistry, registryHive));
                }
            }
            catch
            {
                // ignored
            }
        }
    }
}
