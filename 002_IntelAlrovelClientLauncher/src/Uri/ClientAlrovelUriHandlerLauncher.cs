/*
 * Handles a parsed Alrovel URI by dispatching on its command. REGISTER writes the organization id,
 * name and server URL under a per-org subkey in the current user's registry. PAIR can register an
 * org first, then validates the OTP, email and machine name, asks a ranger service to auto-pair,
 * and stores the returned token. CONNECT starts the client executable with the URI once the hub
 * parameters are complete, and GOTOFOREGROUND defers to the running context. AlrovelUri and OrgId
 * come from the base class; ProcessCommandRegister sets OrgId, and every per-parameter writer
 * needs it to name an existing subkey.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mail;
using Intel.Alrovel.ClientLauncher.Core;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Utilities.Wrappers;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Extensions;
using Intel.Alrovel.Windows.Core.Registry;
using Intel.Alrovel.Windows.Core.Uri;
using Intel.Alrovel.Windows.Core.Utils;

namespace Intel.Alrovel.ClientLauncher.Uri
{
    /// <summary>
    /// Class to process the URI Handle received as input in the launcher application. 
    /// </summary>
    public class ClientAlrovelUriHandlerLauncher : AlrovelUriHandlerLauncher
    {
        /// <summary>
        /// Root key under which each organization gets its own subkey named by its Guid text, e.g.
        /// ...\Client\{orgId}; per-org values are written there under HKCU, and the client's
        /// LastExePath is read from this root too.
        /// </summary>
        private const string ClientRegistryPath = "SOFTWARE\\Intel\\Intel Alrovel\\Client";

        /// <summary>
        /// Main constructor
        /// </summary>
        /// <param name="loggingManager"></param>
        public ClientAlrovelUriHandlerLauncher(ILoggingManager loggingManager) : base(loggingManager)
        {
        }
        

        /// <summary>
        /// Method to categorize and execute processing parameters from supported Alrovel URIs
        /// </summary>
        public override void ProcessAlrovelUriParameters()
        {
            // With no parsed URI there is nothing to dispatch, and every handler below reads
            // AlrovelUri.
            if (AlrovelUri == null) return;

            // Serializes handling across threads that share this URI object, since the handlers
            // iterate this collection and update shared state such as OrgId and the registry.
            lock (AlrovelUri.Parameters)
            {
                // Command matching is case-insensitive through ToUpper; a command not listed here
                // falls through and nothing happens.
                switch (AlrovelUri.Command.ToUpper())
                {
                    case "REGISTER":
                        /*Processes the org information*/
                        ProcessCommandRegister();
                        break;
                    case "PAIR":
                        /*Only processed if the LauncherRunningContext.Instance.PairCompleted is false*/
                        if (!LauncherRunningContext.Instance.PairCompleted)
                        {
                            ProcessCommandPair();
                        }
                        break;
                    case "CONNECT":
                        /*Launches the client app with the received uri. Only processed if the client app is not running.*/
                        ProcessCommandConnect();
                        break;
                    case "GOTOFOREGROUND":
                        // Takes no parameters from the URI; the running context alone decides what
                        // coming to the foreground means.
                        ProcessCommandGoToForeground();
                        break;
                }
            }
        }  
        
        
        
        /// <summary>
        /// Retrieves the ranger service for the org passed, or for the current device org when no org is passed.
        /// </summary>
        private bool GetRangerToUse(string orgId, out IRangerService rangerService)
        {
            // rangerService stays null on every false return, so callers must check the bool
            // before using it.
            rangerService = null;
            OrgConnectionInfo connectionInfo;

            if (!string.IsNullOrEmpty(orgId))
            {
                Guid orgPassed;
                // A non-empty orgId must parse as a Guid and match an entry in the device's
                // registry org connections; e.g. a valid Guid missing from that list fails with a
                // warning instead of falling back to the current org.
                if (Guid.TryParse(orgId, out orgPassed))
                {
                    // If DeviceInfo is null, the ?. yields null and this takes the same failure
                    // path as an unknown org.
                    connectionInfo = ClientCoreRuntimeContext.Instance.DeviceInfo?.OrgConnectionsInRegistry.FirstOrDefault(x => x.OrgId == orgPassed);

                    if (connectionInfo == null)
                    {
                        LoggingManager.LogMessage(LogLevel.Warning, GetType().Name,
                            "Auto paired for client failed. Invalid server and org information");
                        return false;
                    }
                }
                else
                {
                    LoggingManager.LogMessage(LogLevel.Warning, GetType().Name,
                        "Auto paired for client failed. Invalid organization passed");
                    return false;
                }
            }
            else
            {
                // No org passed: the device's current org connection is used, and its absence (or
                // a null DeviceInfo) fails the same way.
                connectionInfo = ClientCoreRuntimeContext.Instance.DeviceInfo?.OrgConnectionInfo;
                if (connectionInfo == null)
                {
                    LoggingManager.LogMessage(LogLevel.Warning, GetType().Name,
                        "Auto paired for client failed. Invalid server and org information");
                    return false;
                }
            }

            var rangerUrl = connectionInfo.ServerUrl;
            var orgIdGuid = connectionInfo.OrgId;

            // The helper is built on each call with the chosen connection's server URL and org
            // Guid, so the returned service is bound to that org's server.
            IRangerHelper rangerHelper = new RangerHelper(LoggingManager, new StreamReaderWrapperProvider(), new HttpWebRequestWrapperProvider(), rangerUrl, orgIdGuid);
            rangerService = new WindowsRangerService(ClientCoreRuntimeContext.Instance, rangerHelper);
            return true;
        }
 
        /// <summary>
        /// Processes the Command info received as pair, guest OTP and required parameters are retrieved from the ALROVEL Uri received
        /// Only Processed if LauncherRunningContext.Instance.PairCompleted is false.
        /// </summary>
        private void ProcessCommandPair()
        {
            // Every captured value is uppercased below. serverUrl is only checked for presence;
            // the URL the ranger actually uses comes from the connection info resolved in
            // GetRangerToUse.
            var otp = string.Empty;
            var email = string.Empty;
            var machineName = string.Empty;
            
            // The last registered OrgId is used except others are passed as parameters
            var tmpOrgId = "";
            var serverUrl = "";
            
            // Keys match case-insensitively. ORGNAME is accepted but ignored here because
            // ProcessCommandRegister reads it straight from the URI. A failure reading one
            // parameter is logged and the loop goes on to the next.
            foreach (string parameter in AlrovelUri.Parameters)
            {
                try
                {
                    switch (parameter.ToUpper())
                    {
                        case "OTP":
                            otp = AlrovelUri.Parameters[parameter].ToUpper();
                            break;
                        case "MACHINENAME":
                            machineName = AlrovelUri.Parameters[parameter].ToUpper();
                            break;
                        case "EMAIL":
                            email = AlrovelUri.Parameters[parameter].ToUpper();
                            break;
                        case "ORGID":
                            tmpOrgId = AlrovelUri.Parameters[parameter].ToUpper();
                            break;
                        case "ORGNAME":
                            break;
                        case "SERVERURL":
                            serverUrl = AlrovelUri.Parameters[parameter].ToUpper();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    LoggingManager.LogException(GetType().Name,$"At ProcessCommandPair, unable to parse parameter: {parameter}", ex);
                }
            }

            // OTP and email are mandatory; without either, nothing is registered, resolved or
            // sent.
            if (string.IsNullOrWhiteSpace(otp) || string.IsNullOrWhiteSpace(email))
            {
                LoggingManager.LogMessage(LogLevel.Warning, GetType().Name, "At ProcessCommandPair, missing parameters to auto pair");
                return;
            }

            // Falls back to the local computer name, so IsValidMachineName later only rejects
            // names over 128 characters.
            if (string.IsNullOrWhiteSpace(machineName))
                machineName = Environment.MachineName;

            // When the URI gives an org id that parses and a server URL, the org is registered
            // from the URI's own parameters and DeviceInfo is rebuilt for that Guid before
            // GetRangerToUse looks the org up. Otherwise pairing targets an org already known or
            // the current one.
            if (!string.IsNullOrWhiteSpace(tmpOrgId) &&
                !string.IsNullOrWhiteSpace(serverUrl) &&
                Guid.TryParse(tmpOrgId, out var orgIdGuid))
            {
                ProcessCommandRegister();
                ClientCoreRuntimeContext.Instance.DeviceInfo =
                    new ClientDeviceInfo(ClientCoreRuntimeContext.Instance, orgIdGuid, LoggingManager);
            }

            // tmpOrgId is passed even when it failed to parse above; e.g. "abc" makes
            // GetRangerToUse log an invalid organization, and pairing stops.
            if (!GetRangerToUse(tmpOrgId, out var rangerService))
                return;

            // Email must survive a MailAddress round trip unchanged; this is checked only after a
            // ranger service has been resolved.
            if (string.IsNullOrEmpty(email) || !IsValidEmail(email))
            {
                LoggingManager.LogMessage(LogLevel.Warning, GetType().Name,
                    "Auto paired for client failed. Invalid email");
                return;
            }

            // Null means rejection, e.g. a 129-character name; otherwise the returned name
            // replaces the local value.
            var machineNameValidated = IsValidMachineName(machineName);
            if (machineNameValidated == null)
            {
                LoggingManager.LogMessage(LogLevel.Warning, GetType().Name,
                    "Auto paired for client failed. Invalid MachineName, cannot exceed 128 characters.");
                return;
            }

            machineName = machineNameValidated;

            // The uppercased OTP, the machine name and the uppercased email go to the ranger
            // service, which returns a result code and, through out, the pairing token.
            var result = rangerService.AutoPairClient(otp, machineName, email, out var pairingToken);
            if (result == AutoPairResult.Success)
            {
                // Token and email are kept and persisted only when a current org connection
                // exists; without one, a successful pair saves nothing and logs nothing.
                if (ClientCoreRuntimeContext.Instance.DeviceInfo?.OrgConnectionInfo != null)
                {
                    ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.Email = email;
                    ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken = pairingToken;

                    LoggingManager.LogMessage(LogLevel.Debug, GetType().Name,
                        "Auto paired for client succeeded");

                    // Both values go under the org's own HKCU subkey, named from
                    // OrgConnectionInfo.OrgId; the token passes through DpapiHelper.Encrypt before
                    // storage, while the email is written as given.
                    RegistryHelper.SaveRegistryStatic($"{ClientRegistryPath}\\{ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.OrgId}",
                        "PairingToken",
                        DpapiHelper.Encrypt(pairingToken, LoggingManager), RegistryKeyType.HKCU,
                        Microsoft.Win32.RegistryValueKind.String);

                    RegistryHelper.SaveRegistryStatic($"{ClientRegistryPath}\\{ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.OrgId}",
                        "Email",
                        email, RegistryKeyType.HKCU,
                        Microsoft.Win32.RegistryValueKind.String);
                }
            }
            else
            {
                // A non-success result is only logged; nothing is saved.
                LoggingManager.LogMessage(LogLevel.Warning, GetType().Name,
                    $"Auto paired for client failed. Result {result}");
            }
        }

        private bool IsValidEmail(string email)
        {
            try
            {
                return new MailAddress(email).Address == email;
            }
            catch
            {
                return false;
            }
        }

        private string IsValidMachineName(string machineName)
        {
            try
            {
                // Returns the local computer name for blank input, null for more than 128
                // characters, and the input unchanged otherwise; e.g. 128 characters pass, 129
                // return null.
                return string.IsNullOrWhiteSpace(machineName) ? Environment.MachineName : machineName.Length > 128 ? null : machineName;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Processes the Command info received as register, only orgId, OrganizationName and ServerUrl , "ORGID", "ORGNAME", "SERVERURL" are the only retrieved parameters since are the only required ones.
        /// </summary>
        private void ProcessCommandRegister()
        {
            // OrgId is cleared first so a value left from an earlier URI cannot steer these
            // writes; only ProcessParameterOrgIdForSubKey sets it again.
            OrgId = null;
            if (AlrovelUri == null)
            {
                LoggingManager.LogMessage(LogLevel.Info, GetType().Name, $"At ProcessCommandRegister, Alrovel uri is null");
                return;
            }

            // First pass: only the first ORGID key, in any case, is handled; it creates the org
            // subkey if needed and sets OrgId, and the break skips any later ORGID entry.
            for (var i = 0; i < AlrovelUri.Parameters.Count; i++)
            {
                if (AlrovelUri.Parameters.GetKey(i).ToUpper() == "ORGID")
                {
                    ProcessParameterOrgIdForSubKey(AlrovelUri.Parameters.GetKey(i), AlrovelUri.Parameters[i]);
                    break;
                }
            }

            // An org id that is missing or not a Guid leaves OrgId null, so no other value is
            // written.
            if (string.IsNullOrWhiteSpace(OrgId))
            {
                LoggingManager.LogMessage(LogLevel.Info, GetType().Name, "At ProcessCommandRegister, The Alrovel Uri received does not contains an OrgId value");
                return;
            }


            // Second pass writes values under the org subkey. Because OrgId is already fixed, URI
            // parameter order does not matter, e.g. SERVERURL listed before ORGID is still saved.
            // Each writer also rechecks OrgId and the subkey itself.
            for (var i = 0; i < AlrovelUri.Parameters.Count; i++)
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
        /// Processes the Command info received as connect
        /// </summary>
        private void ProcessCommandConnect()
        {
            ProcessGuestUri();
        }

        /// <summary>
        /// Method to process the guest join URI.
        /// </summary>
        private void ProcessGuestUri()
        {
            // CONNECT does nothing while the client app is running, or when the hub host, a
            // non-default port and the hub certificate are not all present.
            if (LauncherRunningContext.Instance.IsClientAppRunning) return;
            LoadGuestParameters(AlrovelUri.Parameters, out var guestParameterFound);
            if (!guestParameterFound) return;
            var registryKeyType = default(RegistryKeyType);
            // The client executable path is the LastExePath value under the client root, read with
            // local-machine precedence; a missing or blank value stops the launch with a warning.
            var clientFilePath = RegistryHelper.GetRegistryWithLocalMachinePrecedence(ClientRegistryPath, "LastExePath", out registryKeyType) as string;
            try
            {
                if (string.IsNullOrWhiteSpace(clientFilePath))
                {
                    LoggingManager.LogMessage(LogLevel.Warning, GetType().Name, $"At ProcessGuestUri, unable to find Intel Alrovel Client.exe in RegKey LastExePath: {clientFilePath}.");
                    return;
                }

                // A blank absolute URI starts the client with no arguments; otherwise the whole
                // URI is passed as its argument string.
                if (string.IsNullOrWhiteSpace(AlrovelUri.AbsoluteUri))
                {
                    Process.Start(clientFilePath);
                    LoggingManager.LogMessage(LogLevel.Info, GetType().Name, $"Launched {clientFilePath}");
                }
                else
                {
                    Process.Start(clientFilePath, AlrovelUri.AbsoluteUri);
                    LoggingManager.LogMessage(LogLevel.Info, GetType().Name, $"Launched {clientFilePath} with parameters {AlrovelUri.AbsoluteUri}");
                }

                // The launcher shuts down only after Process.Start returns without throwing; any
                // exception is logged and leaves it running.
                LauncherRunningContext.Instance.Shutdown();
            }
            catch (FileNotFoundException e)
            {
                LoggingManager.LogException(GetType().Name, $"Unable to launch Intel Alrovel Client.exe since it was not found at {clientFilePath}", e);
            }
            catch (Exception e)
            {
                LoggingManager.LogException(GetType().Name, $"Unable to launch Intel Alrovel Client.exe at {clientFilePath}", e);
            }
        }

        /// <summary>
        /// Processes the URI parameter representing the Organization Id
        /// </summary>
        /// <param name="key">The key. It must be 'ORGID' (case insensitive)</param>
        /// <param name="value">OrgID, it must be a valid Guid</param>
        private void ProcessParameterOrgId(string key, string value)
        {
            // Writes only when ProcessParameterOrgIdForSubKey has set OrgId and its subkey exists.
            // The value stored is the URI's own text, which already passed the Guid check when
            // OrgId was set, so the key and format checks below repeat that check.
            if (string.IsNullOrWhiteSpace(OrgId) || !RegistryHelper.DoesKeyExist(ClientRegistryPath + "\\" + OrgId))
            {
                LoggingManager.LogMessage(LogLevel.Info, GetType().Name,
                    $"Key folder OrganizationId with name \"{OrgId}\" wasn´t found in {RegistryKeyType.HKCU} at {ClientRegistryPath}");
                return;
            }

            if (!key.ToUpper().Equals("ORGID"))
            {
                LoggingManager.LogMessage(LogLevel.Warning, GetType().Name, $"Invalid key for ProcessAlrovelUriParameterOrgId. key:{key}");
                return;
            }

            // The parsed Guid is discarded; only the format is checked, and the string is stored
            // as given, e.g. a lowercase Guid stays lowercase.
            if (!Guid.TryParse(value, out _))
            {
                LoggingManager.LogMessage(LogLevel.Warning, GetType().Name, $"Invalid value for ProcessAlrovelUriParameterOrgId. value:{value}");
                return;
            }

            RegistryHelper.SaveRegistryStatic(ClientRegistryPath + "\\" + OrgId,
                "OrganizationId", value, RegistryKeyType.HKCU, Microsoft.Win32.RegistryValueKind.String);

            LoggingManager.LogMessage(LogLevel.Info, GetType().Name,
                $"Saved key OrganizationId of type {Microsoft.Win32.RegistryValueKind.String} with value {value} in {RegistryKeyType.HKCU} at {ClientRegistryPath}");
        }

        /// <summary>
        /// Processes the URI parameter representing the Organization Id, also saves the org subkey to currentUser hive
        /// </summary>
        /// <param name="key">The key. It must be 'ORGID' (case insensitive)</param>
        /// <param name="value">OrgID, it must be a valid Guid</param>
        private void ProcessParameterOrgIdForSubKey(string key, string value)
        {
            // Key and Guid format are checked before any registry access, so a malformed id
            // creates no subkey and leaves OrgId null.
            if (!key.ToUpper().Equals("ORGID"))
            {
                LoggingManager.LogMessage(LogLevel.Warning, GetType().Name,
                    $"Invalid key for ProcessAlrovelUriParameterOrgIdForSubKey. key:{key}");
                return;
            }

            if (!Guid.TryParse(value, out _))
            {
                LoggingManager.LogMessage(LogLevel.Warning, GetType().Name,
                    $"Invalid value for ProcessAlrovelUriParameterOrgIdForSubKey. value:{value}");
                return;
            }

            // An existing subkey is reused and OrgId is still set, so repeating a REGISTER URI for
            // the same org does not recreate the key.
            if (RegistryHelper.DoesKeyExist(ClientRegistryPath + "\\" + value))
            {
                LoggingManager.LogMessage(LogLevel.Info, GetType().Name, "Org ID key already exists");
                OrgId = value;
                return;
            }

            // New org: the subkey is created under HKCU before OrgId is set, so the writers that
            // run next find an existing key.
            RegistryHelper.SaveSubKey(ClientRegistryPath, value, RegistryKeyType.HKCU);
            OrgId = value;

            LoggingManager.LogMessage(LogLevel.Info, GetType().Name,
                $"Saved key folder OrganizationId with name {value} in {RegistryKeyType.HKCU} at {ClientRegistryPath}");
        }

        /// <summary>
        /// Processes the URI parameter representing the Organization Name
        /// </summary>
        /// <param name="key">The key. It must be 'ORGNAME'</param>
        /// <param name="value">The name of the org, can be any string value</param>
        private void ProcessParameterOrgName(string key, string value)
        {
            LoggingManager.LogMessage(LogLevel.Debug, GetType().Name,
                $"ProcessAlrovelUriParameterOrgName {key}: {value}");

            // Same OrgId and subkey guard as the other writers. The name gets no further
            // validation, so any string, even an empty one, is written.
            if (string.IsNullOrWhiteSpace(OrgId) || !RegistryHelper.DoesKeyExist(ClientRegistryPath + "\\" + OrgId))
            {
                LoggingManager.LogMessage(LogLevel.Info, GetType().Name,
                    $"Key folder OrganizationId with name \"{OrgId}\" wasn´t found in {RegistryKeyType.HKCU} at {ClientRegistryPath}");
                return;
            }

            if (!key.ToUpper().Equals("ORGNAME"))
            {
                LoggingManager.LogMessage(LogLevel.Warning, GetType().Name,
                    $"Invalid key, {key} for ProcessAlrovelUriParameterOrgName. key:{key}");
                return;
            }

            RegistryHelper.SaveRegistryStatic(ClientRegistryPath + "\\" + OrgId,
                "OrganizationName", value, RegistryKeyType.HKCU, Microsoft.Win32.RegistryValueKind.String);

            LoggingManager.LogMessage(LogLevel.Info, GetType().Name,
                $"Saved key OrganizationName with value {value} in {RegistryKeyType.HKCU} at {ClientRegistryPath}");
        }

        /// <summary>
        /// Processes the URI parameter representing the Ranger URL (Server URL)
        /// </summary>
        /// <param name="key">The key. It must be 'SERVERURL'</param>
        /// <param name="value">The ranger URL. It must be a valid absolute URL</param>
        private void ProcessParameterRangerUrl(string key, string value)
        {
            // Without a current org subkey the URL is dropped, not saved elsewhere.
            if (string.IsNullOrWhiteSpace(OrgId) || !RegistryHelper.DoesKeyExist(ClientRegistryPath + "\\" + OrgId))
            {
                LoggingManager.LogMessage(LogLevel.Info, GetType().Name,
                    $"Key folder OrganizationId with name \"{OrgId}\" wasn´t found in {RegistryKeyType.HKCU} at {ClientRegistryPath}");
                return;
            }

            if (!key.ToUpper().Equals("SERVERURL"))
            {
                LoggingManager.LogMessage(LogLevel.Warning, GetType().Name, $"Invalid key for ProcessAlrovelUriParameterRangerUrl. key:{key}");
                return;
            }

            // A value ValidateAbsoluteUri rejects is logged and not written, leaving any earlier
            // ServerUrl for this org unchanged.
            if (!value.ValidateAbsoluteUri())
            {
                LoggingManager.LogMessage(LogLevel.Warning, GetType().Name, $"Invalid value for ProcessAlrovelUriParameterRangerUrl. value:{value}");
                return;
            }

            RegistryHelper.SaveRegistryStatic(ClientRegistryPath + "\\" + OrgId,
                "ServerUrl", value, RegistryKeyType.HKCU, Microsoft.Win32.RegistryValueKind.String);

            LoggingManager.LogMessage(LogLevel.Info, GetType().Name,
                $"Saved key ServerUrl of type {Microsoft.Win32.RegistryValueKind.String} with value {value} in {RegistryKeyType.HKCU} at {ClientRegistryPath}");
        }

        /// <summary>
        /// Processes and loads guest parameters (HUBIP, HUBPORT, HUBCERT and hubCertAlgorithm). The hub ip and port are taken from the uri host and port,
        /// the hub certificate and its algorithm from the uri parameters.
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="guestParameterFound"></param>
        private void LoadGuestParameters(System.Collections.Specialized.NameValueCollection parameters, out bool guestParameterFound)
        {
            // Hub IP, port and certificate start empty and the algorithm defaults to Sha256, so
            // only the first three must come from the URI for the flag to turn true.
            guestParameterFound = false;
            var hubIpSend = new KeyValuePair("HUBIP", null);
            var hubPortSend = new KeyValuePair("HUBPORT", null);
            var hubCertSend = new KeyValuePair("HUBCERT", null);
            var hubCertAlgorithmSend = new KeyValuePair("hubCertAlgorithm", "Sha256");

            for (var i = 0; i < parameters.Count; i++)
            {
                // Only HUBCERT and HUBCERTALGORITHM are read from the query, case-insensitively; a
                // blank value keeps the current one, e.g. an empty HUBCERTALGORITHM leaves Sha256.
                switch (parameters.GetKey(i).ToUpper())
                {
                    case "HUBCERT":
                        if (!string.IsNullOrWhiteSpace(parameters[i])) hubCertSend.Value = parameters[i];
                        break;
                    case "HUBCERTALGORITHM":
                        if (!string.IsNullOrWhiteSpace(parameters[i])) hubCertAlgorithmSend.Value = parameters[i];
                        break;
                }
            }

            // Host and port come from the URI authority, not the query: a localhost host leaves
            // the IP empty, and a default port leaves the port empty, so either one makes the
            // result false.
            if (AlrovelUri.Host?.ToUpper() != "LOCALHOST")
            {
                hubIpSend.Value = AlrovelUri.Host;
            }

            if (!AlrovelUri.IsDefaultPort)
            {
                hubPortSend.Value = AlrovelUri.Port.ToString();
            }

            var tempKeyValues = new Collection<KeyValuePair>
            {
                hubIpSend,
                hubPortSend,
                hubCertSend,
                hubCertAlgorithmSend
            };
            // Example: host hub01, port 4000 and HUBCERT=abc with no algorithm give four non-blank
            // values, so guestParameterFound becomes true; drop the port and it stays false.
            if (tempKeyValues.All(x => !string.IsNullOrWhiteSpace(x.Value)))
                guestParameterFound = true;
        }

        /// <summary>
        /// Processes the Command info received as GoToForeground
        /// </summary>
        private void ProcessCommandGoToForeground()
        {
            // The URI's parameters play no part; the running context alone handles the switch to
            // the foreground.
            LauncherRunningContext.Instance.GoToForeground();
        }

    }
}
