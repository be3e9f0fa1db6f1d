/*
 * Works out which organization connection a device uses by combining organization entries read
 * from registry subkeys with DNS auto-discovery. Each constructor first fills
 * OrgConnectionsInRegistry from LocalMachine subkeys, then from CurrentUser subkeys. Each
 * organization's values are read and its tokens decrypted. The constructor without an id prefers a
 * DNS result and otherwise falls back to the registry only when it holds exactly one organization.
 * The constructor with an id prefers the matching registry entry, then DNS, and throws when
 * neither yields one. DNS results are completed with tokens and flags from the registry folder
 * named by their id.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Utilities.Extension;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry;
using Intel.Alrovel.Windows.Core.Utils;


namespace Intel.Alrovel.Windows.Core.Context
{
    public abstract class DeviceInfoBase : IDeviceInfo
    {
        /// <summary>
        /// Registry path whose subkeys name organizations; also the folder read for
        /// DisableAutoDiscovery.
        /// </summary>
        private readonly string _baseRegistryKey;

	    /// <summary>
	    /// Static, so the auto-discovery state is logged once per process across all instances, not
	    /// once per instance.
	    /// </summary>
	    private static bool _isDnsDisabledLogged;

        private readonly IRegistryKeyHelper _registryHelper;
		private readonly IDpapiHelper _dpapiHelper;

		protected readonly ILoggingManager LoggingManager;

        protected ICoreRuntimeContext RuntimeContext { get; set; }

        public OrgConnectionInfo OrgConnectionInfo { get; set; }

        public Collection<OrgConnectionInfo> OrgConnectionsInRegistry { get; }

		/// <summary>
		/// Chains to the private constructor so LoggingManager is set before registry reads that
		/// may log. The collection and RuntimeContext must exist before LoadFromRegistryKeys, which
		/// adds to the one and reads ApplicationType from the other.
		/// </summary>
		protected DeviceInfoBase(ICoreRuntimeContext context, 
			string baseRegistryKey, 
			ILoggingManager loggingManager,
			IRegistryKeyHelper registryHelper,
			IDpapiHelper dpapiHelper,
			IDnsRecordHelper dnsRecordHelper)
			: this(loggingManager)
	    {
            OrgConnectionsInRegistry = new Collection<OrgConnectionInfo>();

            RuntimeContext = context ?? throw new ArgumentNullException(nameof(context));

            _baseRegistryKey = baseRegistryKey ?? throw new ArgumentNullException(nameof(baseRegistryKey));

            _registryHelper = registryHelper ?? throw new ArgumentNullException(nameof(registryHelper));

            _dpapiHelper = dpapiHelper ?? throw new ArgumentNullException(nameof(dpapiHelper));

            // With a null preferred id, preferredOrg always comes back null and entries without an
            // OrganizationId value are dropped.
            LoadFromRegistryKeys(out OrgConnectionInfo preferredOrg, null);

            OrgConnectionInfo orgConnectionInfoFromDns = null;

            // DNS is queried only when the registry does not disable auto-discovery.
            if (!IsAutoDiscoveryDisabled(out RegistryKeyType _))
            {
                orgConnectionInfoFromDns = dnsRecordHelper.SearchDnsRecordsStr();
            }

            if (orgConnectionInfoFromDns != null)
            {
                //Based on the Org Id from DNS we have to fill all the information
                CompleteAutoDiscoveredOrgInformation(orgConnectionInfoFromDns, orgConnectionInfoFromDns.OrgId);
                OrgConnectionInfo = orgConnectionInfoFromDns;
            }
            else
            {
                //Test if we have only one org in the registry:
                if (OrgConnectionsInRegistry.Count == 1)
                {
                    // Reached only with exactly one registry organization; with zero or several
                    // and no DNS result, OrgConnectionInfo stays null.
                    OrgConnectionInfo = OrgConnectionsInRegistry[0];
                }
            }
        }

        /// <summary>
        /// First step of the constructor above: a null logger throws before anything else runs.
        /// </summary>
        private DeviceInfoBase(ILoggingManager loggingManager)
        {
            LoggingManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));
        }

        /// <summary>
        /// Unlike the other constructor, a registry entry matching orgId beats DNS, and failing to
        /// resolve any organization throws.
        /// </summary>
        protected DeviceInfoBase(ICoreRuntimeContext context,
            string baseRegistryKey,
            Guid orgId,
            ILoggingManager loggingManager,
            IRegistryKeyHelper registryHelper,
            IDpapiHelper dpapiHelper,
            IDnsRecordHelper dnsRecordHelper)
        {
            LoggingManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));
            OrgConnectionsInRegistry = new Collection<OrgConnectionInfo>();

            RuntimeContext = context ?? throw new ArgumentNullException(nameof(context));

            _baseRegistryKey = baseRegistryKey ?? throw new ArgumentNullException(nameof(baseRegistryKey));
            _dpapiHelper = dpapiHelper ?? throw new ArgumentNullException(nameof(dpapiHelper));
            _registryHelper = registryHelper ?? throw new ArgumentNullException(nameof(registryHelper));

            // Passing the id lets a subkey named by the id stand in for a missing OrganizationId
            // value and selects the matching entry as preferredOrg. Guid.ToString gives the
            // lowercase hyphenated form, which is matched ignoring case.
            LoadFromRegistryKeys(out OrgConnectionInfo preferredOrg, orgId.ToString());

            if (preferredOrg != null)
            {
                OrgConnectionInfo = preferredOrg;
            }
            else
            {
                //If we can't find the org from the registry,
                OrgConnectionInfo orgConnectionInfoFromDns = null;

                if (!IsAutoDiscoveryDisabled(out RegistryKeyType _))
                {
                    orgConnectionInfoFromDns = dnsRecordHelper.SearchDnsRecordsStr();
                }

                if (orgConnectionInfoFromDns != null)
                {                                     
                    //Based on the Org Id from DNS we have to fill all the information
                    CompleteAutoDiscoveredOrgInformation(orgConnectionInfoFromDns, orgConnectionInfoFromDns.OrgId);
                    OrgConnectionInfo = orgConnectionInfoFromDns;
                }
                else
                {
                    // An empty orgId throws at once; otherwise the registry list is searched by
                    // Guid, and a miss throws InvalidOperationException.
                    if (Guid.Empty != orgId)
                    {
                        OrgConnectionInfo = OrgConnectionsInRegistry.FirstOrDefault(x => x.OrgId == orgId);

                        if (OrgConnectionInfo == null)
                            throw new InvalidOperationException($"{nameof(orgId)} not found: {orgId}");
                    }
                    else
                    {
                        throw new InvalidOperationException($"{nameof(orgId)} not found: {orgId}");
                    }
                }

            }
        }

        /// <summary>
        /// Indicate if the dns auto discovery is disabled.
        /// </summary>
        /// <returns></returns>
        public bool IsAutoDiscoveryDisabled(out RegistryKeyType found)
        {
            // Example: LocalMachine 0 with CurrentUser 1 gives false, because a LocalMachine
            // integer value wins; with no LocalMachine value, CurrentUser 1 gives true. A value
            // that is not an int counts as absent through the as-cast.
            var regVal = _registryHelper.GetRegistry(_baseRegistryKey, "DisableAutoDiscovery", RegistryKeyType.LocalMachine) as int?;

            var result = regVal.HasValue
                ? regVal == 1
                : (_registryHelper.GetRegistry(_baseRegistryKey, "DisableAutoDiscovery", RegistryKeyType.CurrentUser) as int?) == 1;

            // found reports CurrentUser whenever LocalMachine has no int value, even if
            // CurrentUser has none either.
            found = regVal.HasValue ? RegistryKeyType.LocalMachine : RegistryKeyType.CurrentUser;

            if (_isDnsDisabledLogged)
            {
                return result;
            }

            _isDnsDisabledLogged = true;

            LoggingManager?.LogMessage(LogLevel.Debug, nameof(DeviceInfoBase), $"At {nameof(IsAutoDiscoveryDisabled)}: {result}");

            return result;
        }

        private void LoadFromRegistryKeys(out OrgConnectionInfo preferredOrgFound, string preferredOrgId = null)
        {
            preferredOrgFound = null;

            // Subkey names are uppercased so the union below removes case-only duplicates; a null
            // subkey list from the helper becomes empty.
            var registryKeyOrganizationsLocalMachine =
                (_registryHelper.GetLocalMachineSubKey(_baseRegistryKey) ?? new string[0])
                .Select(x => x.ToUpperInvariant())
                .ToArray();

            // The extra LocalMachine path is the client path only for a client application; any
            // other type uses the hub path.
            var baseClientRegistryKeyPath = RuntimeContext.ApplicationType == ApplicationType.Client ? @"SOFTWARE\WOW6432Node\Intel\Intel Alrovel\Client" : @"SOFTWARE\WOW6432Node\Intel\Intel Alrovel\Hub";

            var registryKeyOrganizationsLocalMachineClient = _registryHelper.GetLocalMachineSubKey(baseClientRegistryKeyPath) ?? new string[0];

            var isLocalMachine32Missing = registryKeyOrganizationsLocalMachineClient
                .Select(x => x.ToUpperInvariant())
                .ToArray();

            var registryKeyOrganizationsCurrentUser =
                (_registryHelper.GetSubKey(_baseRegistryKey) ?? new string[0])
                .Select(x => x.ToUpperInvariant())
                .ToArray();

            var allLocalMachine = registryKeyOrganizationsLocalMachine
                .Union(isLocalMachine32Missing)
                .ToArray();

            // LocalMachine names are filled before CurrentUser, so when both hold the same OrgId
            // the LocalMachine entry is kept and marked as not deletable.
            FillOrgConnectionsInRegistry(allLocalMachine, RegistryKeyType.LocalMachine, preferredOrgId);
            FillOrgConnectionsInRegistry(registryKeyOrganizationsCurrentUser, RegistryKeyType.CurrentUser,
                preferredOrgId);

            preferredOrgFound = GetPreferredOrgFound(preferredOrgId);
        }

        private void FillOrgConnectionsInRegistry(string[] organization,
            RegistryKeyType registryKeyWhereOrgBelongs, string preferredOrgId)
	    {
            // A null or empty name list adds nothing.
            if ((organization?.Length ?? 0) == 0)
            {
                return;
            }

		    foreach (var org in organization)
		    {
			    if (string.IsNullOrWhiteSpace(org))
			    {
				    continue;
			    }

                var orgInfo = ReadOrgConnectionInfo(org, preferredOrgId, registryKeyWhereOrgBelongs);
                // Entries are deduplicated by OrgId, first one wins; entries ReadOrgConnectionInfo
                // rejects come back null and are skipped.
                if (orgInfo != null &&
                    OrgConnectionsInRegistry.All(x => x.OrgId != orgInfo.OrgId))
                {
                    OrgConnectionsInRegistry.Add(orgInfo);
                }
            }
		}

        /// <summary>
        /// Returns the first registry entry whose OrgId text equals preferredOrgId ignoring case,
        /// or null when no id was given or none matches.
        /// </summary>
        private OrgConnectionInfo GetPreferredOrgFound(string preferredOrgId)
        {
            if (OrgConnectionsInRegistry?.Count > 0)
            {
                foreach (var orgConnectionInfo in OrgConnectionsInRegistry)
                {
                    if (preferredOrgId != null && preferredOrgId.Equals(orgConnectionInfo.OrgId.ToString(),
                            StringComparison.InvariantCultureIgnoreCase))
                    {
                        return orgConnectionInfo;
                    }
                }
            }

            return null;
        }	


        [SuppressMessage("StyleCop.CSharp.ReadabilityRules", 
            "SA1118:ParameterMustNotSpanMultipleLines", 
            Justification = "Reviewed. Suppression is OK here.")]
        private OrgConnectionInfo ReadOrgConnectionInfo(string org, 
            string preferredOrgId, 
            RegistryKeyType registryKeyType)
        {
			try
			{
				// All values are read from the folder under the base key named by the subkey,
				// whichever registry root listed that name.
				var orgFullRegistryFolder = _baseRegistryKey + @"\" + org;

				var serverUrl = _registryHelper.GetRegistryWithLocalMachinePrecedenceWithOrg(
					orgFullRegistryFolder,
                    "ServerUrl", out RegistryKeyType _);
				// ServerUrl and OrganizationName are required; a missing one drops the entry.
				if (serverUrl == null)
				{
					return null;
				}

				var organizationId = _registryHelper.GetRegistryWithLocalMachinePrecedenceWithOrg(
					orgFullRegistryFolder,
                    "OrganizationId", out RegistryKeyType _);
				// Without an OrganizationId value the subkey name serves as the id, but only when
				// it equals the preferred id; otherwise the entry is dropped.
				if (organizationId == null)
				{
                    if (preferredOrgId != null && preferredOrgId.Equals(org, StringComparison.InvariantCultureIgnoreCase))
                        organizationId = org;
					else
		                return null;
				}

				var organizationName = _registryHelper.GetRegistryWithLocalMachinePrecedenceWithOrg(
					orgFullRegistryFolder,
                    "OrganizationName", out RegistryKeyType _);

                if (organizationName == null)
                {
                    return null;
				}

                var pairingToken = _registryHelper.GetRegistryWithLocalMachinePrecedenceWithOrg(
                    orgFullRegistryFolder, 
                    "PairingToken", out RegistryKeyType _);

                var moderationToken = _registryHelper.GetRegistryWithLocalMachinePrecedenceWithOrg(
                    orgFullRegistryFolder, 
                    "ModerationToken", out RegistryKeyType _);

                var shortCode = _registryHelper.GetRegistryWithLocalMachinePrecedenceWithOrg(
                    orgFullRegistryFolder, 
                    "ShortToken", out RegistryKeyType _);

                var privacyStatement = _registryHelper.GetRegistryWithLocalMachinePrecedenceWithOrg(
                    orgFullRegistryFolder, 
                    "PrivacyStatementAccepted", out RegistryKeyType _);

                var email = _registryHelper.GetRegistryWithLocalMachinePrecedenceWithOrg(
                    orgFullRegistryFolder, 
                    "Email", out RegistryKeyType _);

                // A stored ServerUrl X becomes X/1.0. Guid.Parse throws on an id that is not a
                // GUID, which the catch turns into a null result. Tokens are decrypted through the
                // DPAPI helper, absent values stay null, and only CurrentUser entries may be
                // deleted.
                var orgConnectionInfo = new OrgConnectionInfo
				{
					ServerUrl = $"{serverUrl}/1.0",
					OrgId = Guid.Parse(organizationId.ToString()),
					PairingToken = pairingToken != null ? _dpapiHelper.DecryptStr(pairingToken.ToString(), LoggingManager) : null,
                    ModerationToken = moderationToken != null ? _dpapiHelper.DecryptStr(moderationToken.ToString(), LoggingManager) : null,
                    ShortCode = shortCode != null ? shortCode.ToString() : null,
                    Email = email != null ? email.ToString() : null,
					OrgName = organizationName.ToString(),
                    IsDeleteAllowed = registryKeyType == RegistryKeyType.CurrentUser
				};

                // Accepted only when the stored text is exactly "1" by ordinal comparison; with no
                // value the property keeps its default.
                if (privacyStatement != null)
                {
                    orgConnectionInfo.PrivacyStatementAccepted = string.CompareOrdinal(privacyStatement.ToString(), "1") == 0;
                }

                return orgConnectionInfo;
			}
			catch (Exception ex)
			{
				// Any failure while reading or decrypting logs the org name and returns null, so
				// one bad entry does not stop the others from loading.
				LoggingManager?.LogException(GetType().Name, $"Unable to ReadOrgConnectionInfo for org {org}", ex);

				return null;
			}
		}

        /// <summary>
        /// Fills the DNS result in place from the folder named by the id's Guid string. ServerUrl
        /// and OrgName from DNS are kept, while tokens, short code and email are replaced, becoming
        /// null when the registry has none.
        /// </summary>
        private void CompleteAutoDiscoveredOrgInformation(OrgConnectionInfo information, Guid orgId)
        {
            information.OrgId = orgId;

            var orgFullRegistryFolder = _baseRegistryKey + @"\" + information.OrgId;

            var pairingToken = _registryHelper.GetRegistryWithLocalMachinePrecedence(
                orgFullRegistryFolder, 
                "PairingToken", out RegistryKeyType _);

            var moderationToken = _registryHelper.GetRegistryWithLocalMachinePrecedence(
                orgFullRegistryFolder, 
                "ModerationToken", out RegistryKeyType _);

            var shortCode = _registryHelper.GetRegistryWithLocalMachinePrecedence(
                orgFullRegistryFolder, 
                "ShortToken", out RegistryKeyType _);

            var privacyStatement = _registryHelper.GetRegistryWithLocalMachinePrecedence(
                orgFullRegistryFolder, 
                "PrivacyStatementAccepted", out RegistryKeyType _);

            var email = _registryHelper.GetRegistryWithLocalMachinePrecedence(
                orgFullRegistryFolder, 
                "Email", out RegistryKeyType _);

            information.PairingToken = pairingToken != null ? _dpapiHelper.DecryptStr(pairingToken.ToString(), LoggingManager) : null;
            information.ModerationToken = moderationToken != null ? _dpapiHelper.DecryptStr(moderationToken.ToString(), LoggingManager) : null;
            information.ShortCode = shortCode != null ? shortCode.ToString() : null;

            // An absent value leaves PrivacyStatementAccepted as the DNS result supplied it.
            if (privacyStatement != null)
            {
                information.PrivacyStatementAccepted = string.CompareOrdinal(privacyStatement.ToString(), "1") == 0;
            }

            information.Email = email != null ? email.ToString() : null;
        }
    }
}
