/*
 * Handles Alrovel URIs for the hub launcher by dispatching on the command: REGISTER writes
 * organization settings from the URI parameters into the local machine registry, and PAIR pairs
 * the hub with a ranger service using a one-time password. Register runs in two passes: it first
 * finds the ORGID parameter, ensures a registry subkey named after it exists and records it in
 * OrgId, then writes the ORGID, SERVERURL and ORGNAME values under that subkey. Every registry
 * write is skipped while the hub app is running. PAIR can run the register flow itself, rebuilds
 * the hub device info for the given org, and stores the encrypted pairing token on success.
 */
using System;
using System.Linq;
using Intel.Alrovel.HubLauncher.Core;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Extensions;
using Intel.Alrovel.Windows.Core.Registry;
using Intel.Alrovel.Windows.Core.Uri;
using Intel.Alrovel.Windows.Core.Utils;
using Microsoft.Win32;
using static System.String;

namespace Intel.Alrovel.HubLauncher.Uri
{
    public class HubAlrovelUriHandlerLauncher : AlrovelUriHandlerLauncher
    {
        /// <summary>
        /// Root registry path under LocalMachine; each organization gets a subkey below it, named
        /// by its org id, which holds its org id, server URL, name and pairing token values.
        /// </summary>
        private const string OrgSettingsPath = @"SOFTWARE\Intel\Intel Alrovel\Hub";

        /// <summary>
        /// Logs through the hub context's log manager, which App sets before the launcher context
        /// creates this handler.
        /// </summary>
        public HubAlrovelUriHandlerLauncher() : base(HubCoreRuntimeContext.Instance.LogManager)
        {
        }

        /// <summary>
        /// Commands are compared after ToUpper, so "register" and "Register" both select the
        /// register flow; any other command does nothing.
        /// </summary>
        public override void ProcessAlrovelUriParameters()
        {
            // If AlrovelUri is null, return.
            if (AlrovelUri == null)
            {
                return;
            }

            // The lock is held for the whole command, so code that locks the same collection
            // cannot run while both register passes or the pair flow read it.
            lock (AlrovelUri.Parameters)
            {
                switch (AlrovelUri.Command.ToUpper())
                {
                    case "REGISTER":
                        ProcessCommandRegister();
                        break;
                    case "PAIR":
                        ProcessCommandPair();
                        break;
                }
            }
        }

        /// <summary>
        /// Chooses the org connection to pair against and builds a WindowsRangerService from its
        /// org id and server URL. With an org id, that id must parse as a Guid and match an entry
        /// in the device info's registry org connections; without one, the device info's current
        /// connection is used. A null DeviceInfo makes either lookup yield null, so the method
        /// returns false. Any exception is logged and also returns false with a null service.
        /// </summary>
        private bool GetRangerToUse(string orgId, out IRangerService rangerService)
        {
            try
            {
                // Get rangerUrl/OrgId
                rangerService = null;
                OrgConnectionInfo orgConnectionInfo;

                if (!IsNullOrEmpty(orgId))
                {
                    if (Guid.TryParse(orgId, out var orgPassed))
                    {
                        orgConnectionInfo = HubCoreRuntimeContext.Instance.DeviceInfo?.OrgConnectionsInRegistry.FirstOrDefault(x => x.OrgId == orgPassed);
                        if (orgConnectionInfo == null)
                        {
                            HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Warning, GetType().Name, $"Auto paired for hub failed. Invalid server and org information");
                            return false;
                        }
                    }
                    else
                    {
                        HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Warning, GetType().Name, $"Auto paired for hub failed. Invalid organization passed");
                        return false;
                    }
                }
                else
                {
                    orgConnectionInfo = HubCoreRuntimeContext.Instance.DeviceInfo?.OrgConnectionInfo;
                    if (orgConnectionInfo == null)
                    {
                        HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Warning, GetType().Name, $"Auto paired for hub failed. Invalid server and org information");
                        return false;
                    }
                }

                rangerService = new WindowsRangerService(HubCoreRuntimeContext.Instance, orgConnectionInfo.OrgId.ToString(), orgConnectionInfo.ServerUrl);
                return true;
            }
            catch (Exception e)
            {
                HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "At GetRangerToUse: ", e);
                rangerService = null;
                return false;
            }
        }

        /// <summary>
        /// Reads OTP and ORGID from the URI, upper-cased, then pairs through the service chosen by
        /// GetRangerToUse. Example: otp=ab12&amp;orgId=&lt;guid&gt; gives the OTP AB12, runs
        /// register for that org, replaces DeviceInfo with a HubDeviceInfo for it, and then looks
        /// the org up among the registry connections.
        /// </summary>
        private void ProcessCommandPair()
        {
            var otp = Empty;
            var orgGuid = Empty;

            foreach (string key in AlrovelUri.Parameters)
            {
                // Each parameter is read in its own try, so a failure on one key is logged and the
                // rest are still read; if two keys differ only in case, the later one wins.
                try
                {
                    switch (key.ToUpper())
                    {
                        case "OTP":
                            otp = AlrovelUri.Parameters[key].ToUpper();
                            break;
                        case "ORGID":
                            orgGuid = AlrovelUri.Parameters[key].ToUpper();
                            break;
                    }
                }
                catch (Exception e)
                {
                    HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, $"At ProcessCommandPair, unable to parse parameter: {key}", e);
                }
            }


            // Only the OTP is required; the org id may be empty, because GetRangerToUse then falls
            // back to the current org connection.
            if (IsNullOrEmpty(otp))
            {
                HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Warning, GetType().Name, $"At ProcessCommandPair, missing parameters to auto pair: {AlrovelUri.AbsoluteUri}");
                return;
            }

            // Register runs before DeviceInfo is replaced, so the org's subkey and values from
            // this URI are written first. An org id that is present but is not a Guid skips this
            // block and then fails in GetRangerToUse.
            if (Guid.TryParse(orgGuid, out var orgId))
            {
                ProcessCommandRegister();
                HubCoreRuntimeContext.Instance.DeviceInfo = new HubDeviceInfo(HubCoreRuntimeContext.Instance, orgId);
            }

            if (!GetRangerToUse(orgGuid, out var rangerService))
            {
                return;
            }

            // Pair the hub.
            var mac = Network.GetLocalhostFqdn();
            // The name from GetLocalhostFqdn is passed as both the mac and the device name
            // arguments.
            var deviceName = mac;
            var result = rangerService.AutoPairHub(otp, mac, deviceName, out var token);

            // Only Success stores the token: it is set on the current org connection and saved
            // DPAPI-encrypted under that org's subkey; any other result is only logged.
            if (result == AutoPairResult.Success)
            {
                HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken = token;

                RegistryHelper.SaveRegistry($@"{OrgSettingsPath}\{HubCoreRuntimeContext.Instance.DeviceInfo?.OrgConnectionInfo.OrgId}", HubRegistryValues.PairingToken,
                                            DpapiHelper.Encrypt(token), RegistryKeyType.LocalMachine, RegistryValueKind.String);

                HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Info, GetType().Name, $"Auto paired for hub succeeded ");
            }
            else
            {
                HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Warning, GetType().Name, $"Auto paired for hub failed. Result {result}");
            }
        }

        /// <summary>
        /// Writes the URI's org settings into the registry in two passes. The first pass stops at
        /// the first ORGID key, matched case-insensitively, and through
        /// ProcessParameterOrgIdForSubKey creates or finds the org subkey and sets OrgId. Without a
        /// usable OrgId (for example a non-Guid value, no ORGID key, or the hub app running),
        /// nothing more is written.
        /// </summary>
        private void ProcessCommandRegister()
        {
            // OrgId is cleared first so a value left by an earlier URI can never direct these
            // writes.
            OrgId = null;

            if (AlrovelUri == null)
            {
                HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Off, GetType().Name + @" at ProcessCommandRegister", "Alrovel uri is null");
                return;
            }

            for (int i = 0; i < AlrovelUri.Parameters.Count; i++)
            {
                if (AlrovelUri.Parameters.GetKey(i).ToUpper() == "ORGID")
                {
                    ProcessParameterOrgIdForSubKey(AlrovelUri.Parameters.GetKey(i), AlrovelUri.Parameters[i]);
                    break;
                }
            }

            if (string.IsNullOrWhiteSpace(OrgId))
            {
                HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Off, GetType().Name + @" at ProcessCommandRegister", "The Alrovel Uri received does not contains an OrgId value");
                return;
            }

            // Now we process the rest of the parameters
            for (int i = 0; i < AlrovelUri.Parameters.Count; i++)
            {
                switch (AlrovelUri.Parameters.GetKey(i).ToUpper())
                {
                    case "ORGID":
                        ProcessParameterOrgId(AlrovelUri.Parameters.GetKey(i), AlrovelUri.Parameters[i]);
                        break;
                    case "SERVERURL":
                        ProcessParameterRangerUrl(AlrovelUri.Parameters.GetKey(i), AlrovelUri.Parameters[i]);
                        break;
                    case "ORGNAME":
                        ProcessParameterOrgName(AlrovelUri.Parameters.GetKey(i), AlrovelUri.Parameters[i]);
                        break;
                }
            }
        }

        /// <summary>
        /// Creates the org subkey and sets OrgId, but only when the hub app is not running and the
        /// value parses as a Guid; the subkey takes its name from the value exactly as received,
        /// not from a reformatted Guid. An existing subkey is reused and still sets OrgId, so a
        /// repeated register updates the same key.
        /// </summary>
        private void ProcessParameterOrgIdForSubKey(string key, string value)
        {
            if (!LauncherRunningContext.Instance.IsHubAppRunning)
            {
                if (!key.ToUpper().Equals("ORGID"))
                {
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Warning, GetType().Name, $"Invalid key for ProcessAlrovelUriParameterOrgIdForSubKey. key:{key}");
                    return;
                }

                if (!Guid.TryParse(value, out var orgGuid))
                {
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Warning, GetType().Name, $"Invalid value for ProcessAlrovelUriParameterOrgIdForSubKey. value:{value}");
                    return;
                }

                var existingKeyPath = RegistryHelper.DoesKeyExist(OrgSettingsPath + @"\" + value, RegistryKeyType.LocalMachine);

                if (existingKeyPath)
                {
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Off, GetType().Name, "Org ID key already exists");
                    OrgId = value;
                    return;
                }

                RegistryHelper.SaveSubKey($@"{OrgSettingsPath}", value, RegistryKeyType.LocalMachine);
                OrgId = value;
                HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Off, GetType().Name, $@"Saved key folder {HubRegistryValues.OrganizationId} with name {value} in {RegistryKeyType.LocalMachine} at {OrgSettingsPath}");
            }
        }

        /// <summary>
        /// Writes the OrganizationId value under the OrgId subkey. Like the other value writers, it
        /// needs that subkey to exist already, so it depends on the first pass having run, and it
        /// does nothing while the hub app runs.
        /// </summary>
        private void ProcessParameterOrgId(string key, string value)
        {
            if (!LauncherRunningContext.Instance.IsHubAppRunning)
            {
                var existingKeyPath = !string.IsNullOrWhiteSpace(OrgId) && RegistryHelper.DoesKeyExist(OrgSettingsPath + @"\" + OrgId, RegistryKeyType.LocalMachine);

                if (!existingKeyPath)
                {
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Off, GetType().Name, $@"Key folder {HubRegistryValues.OrganizationId} with name ""{OrgId}"" wasn´t found in {RegistryKeyType.LocalMachine} at {OrgSettingsPath}");
                    return;
                }

                if (!key.ToUpper().Equals("ORGID"))
                {
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Warning, GetType().Name, $"Invalid key for ProcessAlrovelUriParameterOrgId. key:{key}");
                    return;
                }

                if (!Guid.TryParse(value, out var orgGuid))
                {
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Warning, GetType().Name, $"Invalid value for ProcessAlrovelUriParameterOrgId. value:{value}");
                    return;
                }

                RegistryHelper.SaveRegistry($@"{OrgSettingsPath}\{OrgId}", HubRegistryValues.OrganizationId, value, RegistryKeyType.LocalMachine, RegistryValueKind.String);
                HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Off, GetType().Name, $"Saved key {HubRegistryValues.OrganizationId} of type {RegistryValueKind.String} with value {value} in {RegistryKeyType.LocalMachine} at {OrgSettingsPath}");
            }
        }

        /// <summary>
        /// Writes ServerUrl only when the value passes ValidateAbsoluteUri; a rejected URL is
        /// logged and leaves any earlier ServerUrl value in place.
        /// </summary>
        private void ProcessParameterRangerUrl(string key, string value)
        {
            if (!LauncherRunningContext.Instance.IsHubAppRunning)
            {
                var existingKeyPath = !string.IsNullOrWhiteSpace(OrgId) && RegistryHelper.DoesKeyExist(OrgSettingsPath + @"\" + OrgId, RegistryKeyType.LocalMachine);

                if (!existingKeyPath)
                {
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Off, GetType().Name, $@"Key folder {HubRegistryValues.OrganizationId} with name ""{OrgId}"" wasn´t found in {RegistryKeyType.LocalMachine} at {OrgSettingsPath}");
                    return;
                }

                if (!key.ToUpper().Equals("SERVERURL"))
                {
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Warning, GetType().Name, $"Invalid key for ProcessAlrovelUriParameterRangerUrl. key:{key}");
                    return;
                }

                if (!value.ValidateAbsoluteUri())
                {
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Warning, GetType().Name, $"Invalid value for ProcessAlrovelUriParameterRangerUrl. value:{value}");
                    return;
                }

                RegistryHelper.SaveRegistry($@"{OrgSettingsPath}\{OrgId}", HubRegistryValues.ServerUrl, value, RegistryKeyType.LocalMachine, RegistryValueKind.String);
                HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Off, GetType().Name, $"Saved key {HubRegistryValues.ServerUrl} of type {RegistryValueKind.String} with value {value} in {RegistryKeyType.LocalMachine} at {OrgSettingsPath}");
            }
        }

        /// <summary>
        /// Unlike the org id and URL, the name is written with no check on its content.
        /// </summary>
        private void ProcessParameterOrgName(string key, string value)
        {
            if (!LauncherRunningContext.Instance.IsHubAppRunning)
            {
                var existingKeyPath = !string.IsNullOrWhiteSpace(OrgId) && RegistryHelper.DoesKeyExist(OrgSettingsPath + @"\" + OrgId, RegistryKeyType.LocalMachine);

                if (!existingKeyPath)
                {
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Off, GetType().Name, $@"Key folder {HubRegistryValues.OrganizationId} with name ""{OrgId}"" wasn´t found in {RegistryKeyType.LocalMachine} at {OrgSettingsPath}");
                    return;
                }

                if (!key.ToUpper().Equals("ORGNAME"))
                {
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Warning, GetType().Name, $"Invalid key, {key} for ProcessAlrovelUriParameterOrgName. key:{key}");
                    return;
                }

                RegistryHelper.SaveRegistry($@"{OrgSettingsPath}\{OrgId}", HubRegistryValues.OrganizationName, value, RegistryKeyType.LocalMachine, RegistryValueKind.String);
                HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Off, GetType().Name, $"Saved key {HubRegistryValues.OrganizationName} with value {value} in {RegistryKeyType.LocalMachine} at {OrgSettingsPath}");
            }
        }
    }
}
