/*
 * Searches Active Directory through a set of LDAP servers and an optional global catalog, using
 * DirectorySearcher for raw filter queries and PrincipalContext for user and group lookups.
 * Configuration is set once in the constructor and only read afterwards, so each call builds its
 * own entries, searchers and contexts from the same credentials and SSL flag. Most methods walk
 * LdapPaths in their stored order and stop at the first server that yields a result. Where the
 * global catalog is configured, TestConnection, FindGroup and GetParentOuForComputer query it
 * before the LDAP servers. Failures are usually logged and either skipped or turned into an
 * ApiException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.DA
{
	/// <summary>
	/// Implements IAdDataAccess with read-only connection settings.
	/// </summary>
	public class ActiveDirectoryDataAccess : IAdDataAccess
	{
		public bool UseSsl { get; }
		public string[] LdapPaths { get; }
		public string GlobalCatalogPath { get; }
		public string AdUsername { get; }
		public string AdUserPassword { get; }

		/// <summary>
		/// Blank and whitespace-only paths are dropped, so every loop over LdapPaths sees a usable
		/// server string; for example {"dc1.corp.local", " ", ""} becomes {"dc1.corp.local"}.
		/// </summary>
		public ActiveDirectoryDataAccess(string[] ldapPaths, string globalCatalogPath, string adUsername, string adUserPassword, bool useSsl)
		{
			LdapPaths = ldapPaths.Where(p => !string.IsNullOrWhiteSpace(p)).ToArray();
			GlobalCatalogPath = globalCatalogPath;
			AdUsername = adUsername;
			AdUserPassword = adUserPassword;
			UseSsl = useSsl;
		}

		private DirectoryEntry GetDirectoryEntryForGc()
		{
			const string adPath = "GC://";
			var gcDirectoryPath = adPath + GlobalCatalogPath;

			var userName = string.IsNullOrWhiteSpace(AdUsername) ? null : AdUsername;
			var password = string.IsNullOrWhiteSpace(AdUserPassword) ? null : AdUserPassword;

			var directoryEntry = UseSsl
				? new DirectoryEntry(gcDirectoryPath, userName, password, AuthenticationTypes.Secure | AuthenticationTypes.Encryption)
				: new DirectoryEntry(gcDirectoryPath, userName, password);

			return directoryEntry;
		}

		private DirectoryEntry GetDirectoryEntry(string serverPath)
		{
			const string adPath = "LDAP://";
			var directoryPath = adPath + serverPath;

			var userName = string.IsNullOrWhiteSpace(AdUsername) ? null : AdUsername;
			var password = string.IsNullOrWhiteSpace(AdUserPassword) ? null : AdUserPassword;

			var directoryEntry = UseSsl
				? new DirectoryEntry(directoryPath, userName, password, AuthenticationTypes.Secure | AuthenticationTypes.Encryption)
				: new DirectoryEntry(directoryPath, userName, password);

			return directoryEntry;
		}

		/// <summary>
		/// Builds a domain context against one server, with a null container. Blank credentials
		/// become null, and UseSsl switches to SSL plus Negotiate options.
		/// </summary>
		private PrincipalContext CreatePrincipalContext(string server)
		{
			var userName = string.IsNullOrWhiteSpace(AdUsername) ? null : AdUsername;
			var password = string.IsNullOrWhiteSpace(AdUserPassword) ? null : AdUserPassword;

			return UseSsl
				? new PrincipalContext(ContextType.Domain, server, null, ContextOptions.SecureSocketLayer | ContextOptions.Negotiate, userName, password)
				: new PrincipalContext(ContextType.Domain, server, userName, password);
		}

		/// <summary>
		/// Probes the global catalog first, if one is set, and then each LDAP path in order. An
		/// empty result counts as success and only an exception counts as failure. The first
		/// failure is logged and rethrown as ADP_LDAP_QUERY_FAILURE, so no server after it is
		/// tried.
		/// </summary>
		public void TestConnection()
		{
			if (LdapPaths == null)
			{
				throw new ApiException(ApiError.ADP_NO_DOMAINS);
			}

			if (!string.IsNullOrEmpty(GlobalCatalogPath))
			{
				using (var searcher = new DirectorySearcher(GetDirectoryEntryForGc()))
				{
					var filter = "(objectClass=user)";
					// A page and size limit of one keep the probe to a single entry, and with
					// referrals not chased each server must answer for itself.
					searcher.PageSize = 1;
					searcher.SizeLimit = 1;
					searcher.Filter = filter;
					searcher.ReferralChasing = ReferralChasingOption.None;
					searcher.PropertiesToLoad.AddRange(new[] { "DistinguishedName", "samAccountName" });
					try
					{
						searcher.FindOne();
					}
					catch (Exception ex)
					{
						Log.Instance.LogException(GetType().Name, ex.Message, ex);
						throw new ApiException(ApiError.ADP_LDAP_QUERY_FAILURE);
					}
				}
			}

			foreach (var ldapPath in LdapPaths)
			{
				using (var searcher = new DirectorySearcher(GetDirectoryEntry(ldapPath)))
				{
					var filter = "(objectClass=user)";
					searcher.PageSize = 1;
					searcher.SizeLimit = 1;
					searcher.Filter = filter;
					searcher.ReferralChasing = ReferralChasingOption.None;
					searcher.PropertiesToLoad.AddRange(new[] { "DistinguishedName", "samAccountName" });
					try
					{
						searcher.FindOne();
					}
					catch (Exception ex)
					{
						Log.Instance.LogException(GetType().Name, ex.Message, ex);
						throw new ApiException(ApiError.ADP_LDAP_QUERY_FAILURE);
					}
				}
			}
		}

		/// <summary>
		/// A server is only searched for the principal once it accepts the credentials under
		/// Negotiate, and the loop ends at the first principal found. Lookup errors are logged and
		/// the next server is tried. If no server both validates and finds the user, the helper
		/// wraps null.
		/// </summary>
		public IUserPrincipalHelper UserLogin(string userName, string password)
		{
			UserPrincipal userPrincipal = null;
			foreach (var ldapPath in LdapPaths)
			{
				var principalContext = CreatePrincipalContext(ldapPath);
				if (principalContext.ValidateCredentials(userName, password, ContextOptions.Negotiate))
				{
					try
					{
						userPrincipal = UserPrincipal.FindByIdentity(principalContext, userName);
						if (userPrincipal != null)
						{
							break;
						}
					}
					catch (Exception ex)
					{
						Log.Instance.LogException(GetType().Name, ex.Message, ex);
					}
				}
			}

			return new UserPrincipalHelper(userPrincipal);
		}

		/// <summary>
		/// Same server order as UserLogin but with no credential check. It returns null when no
		/// server finds the user, and a server that throws is logged and skipped.
		/// </summary>
		public UserPrincipal FindUser(string userName)
		{
			UserPrincipal userPrincipal = null;
			foreach (var ldapPath in LdapPaths)
			{
				var principalContext = CreatePrincipalContext(ldapPath);
				try
				{
					userPrincipal = UserPrincipal.FindByIdentity(principalContext, userName);
					if (userPrincipal != null)
					{
						break;
					}
				}
				catch (Exception ex)
				{
					Log.Instance.LogException(GetType().Name, ex.Message, ex);
				}
			}

			return userPrincipal;
		}

		/// <summary>
		/// Returns the group from the first server that resolves the name, or null if none does.
		/// Nothing here catches exceptions, so a lookup error reaches the caller.
		/// </summary>
		public GroupPrincipal FindGroupPrincipal(string groupName)
		{
			foreach (var ldapPath in LdapPaths)
			{
				var groupPrincipal = GroupPrincipal.FindByIdentity(CreatePrincipalContext(ldapPath), groupName);

				if (groupPrincipal != null)
				{
					return groupPrincipal;
				}
			}

			return null;
		}

		/// <summary>
		/// For each server where the user resolves, checks every requested group name on that same
		/// server and records the name when the user is a member. Names are added once per matching
		/// server, so a user who resolves on two servers with the same membership yields the name
		/// twice. An exception on a server is logged and that server's remaining groups are
		/// skipped.
		/// </summary>
		public IEnumerable<string> FindUserGroups(List<string> adGroupList, string userName)
		{
			var groupNameList = new List<string>();
			foreach (var ldapPath in LdapPaths)
			{
				try
				{
					var principalContext = CreatePrincipalContext(ldapPath);
					var userPrincipal =
						UserPrincipal.FindByIdentity(principalContext, userName);

					if (userPrincipal == null)
					{
						continue;
					}

					foreach (var adGroup in adGroupList)
					{
						var groupPrincipal = GroupPrincipal.FindByIdentity(principalContext, adGroup);
						if (groupPrincipal != null && userPrincipal.IsMemberOf(groupPrincipal))
						{
							groupNameList.Add(adGroup);
						}
					}
				}
				catch (Exception ex)
				{
					Log.Instance.LogException(GetType().Name, ex.Message, ex);
				}
			}
			return groupNameList;
		}

		/// <summary>
		/// Exact-name group search, taking the DistinguishedName of the first result. The loop
		/// stops at the first server that gives a non-empty value. When a server returns no
		/// results, the null-conditional sets the value to null, so the method returns null if the
		/// last server tried found nothing, and returns the initial empty string only when
		/// LdapPaths is empty.
		/// </summary>
		public string GetGroupDistinguishedName(string groupName)
		{
			var distinguishedName = string.Empty;
			// Escapes LDAP filter special characters such as "*", "(" and ")" so the name is
			// matched literally inside the filter.
			var safeGroupName = Microsoft.Security.Application.Encoder.LdapFilterEncode(groupName);
			foreach (var ldapPath in LdapPaths)
			{
				using (var searcher = new DirectorySearcher(GetDirectoryEntry(ldapPath)))
				{
					var filter = "(&(Name=" + safeGroupName + ")(objectClass=Group))";
					searcher.PageSize = 1000;
					searcher.Filter = filter;
					searcher.ReferralChasing = ReferralChasingOption.None;
					searcher.PropertiesToLoad.AddRange(new[] { "DistinguishedName", "samAccountName" });
					SearchResultCollection searchResults;
					try
					{
						searchResults = searcher.FindAll();
					}
					catch (Exception ex)
					{
						Log.Instance.LogException(GetType().Name, ex.Message, ex);
						throw new ApiException(ApiError.ADP_LDAP_QUERY_FAILURE);
					}

					distinguishedName = searchResults.Cast<SearchResult>().FirstOrDefault()?.Properties["DistinguishedName"][0]
						.ToString();
				}

				if (!string.IsNullOrEmpty(distinguishedName))
				{
					break;
				}
			}

			return distinguishedName;
		}

		/// <summary>
		/// Prefix search: a name such as "Sales" matches "Sales" and "SalesEU". Results come first
		/// from the global catalog, then from each LDAP server, and the LDAP results skip any
		/// DistinguishedName already collected. If the catalog query throws, the method logs it and
		/// returns the still-empty list without querying any LDAP server. An LDAP server that
		/// throws is logged and skipped.
		/// </summary>
		public IEnumerable<AdGroup> FindGroup(string groupName)
		{
			var foundGroups = new List<AdGroup>();
			var safeGroupName = Microsoft.Security.Application.Encoder.LdapFilterEncode(groupName);
			if (!string.IsNullOrEmpty(GlobalCatalogPath))
			{
				using (var searcher = new DirectorySearcher(GetDirectoryEntryForGc()))
				{
					// The trailing "*" is added after encoding, so it stays a wildcard while any
					// "*" typed by the caller is escaped.
					var filter = "(&(Name=" + safeGroupName + "*)(objectClass=Group))";
					searcher.PageSize = 1000;
					searcher.Filter = filter;
					searcher.ReferralChasing = ReferralChasingOption.None;
					searcher.PropertiesToLoad.AddRange(new[] { "DistinguishedName", "samAccountName" });
					SearchResultCollection searchResults = null;
					try
					{
						searchResults = searcher.FindAll();
					}
					catch (Exception ex)
					{
						Log.Instance.LogException(GetType().Name, ex.Message, ex);
					}

					if (searchResults == null)
					{
						return foundGroups;
					}

					foreach (SearchResult searchResult in searchResults)
					{
						var adGroup = new AdGroup
						{
							Name = searchResult.Properties["samAccountName"][0].ToString(),
							DistinguishedName = searchResult.Properties["DistinguishedName"][0].ToString()
						};

						foundGroups.Add(adGroup);
					}
				}
			}

			if (LdapPaths != null)
			{
				foreach (var ldapPath in LdapPaths)
				{
					using (var searcher = new DirectorySearcher(GetDirectoryEntry(ldapPath)))
					{
						var filter = "(&(Name=" + safeGroupName + "*)(objectClass=Group))";
						searcher.PageSize = 1000;
						searcher.Filter = filter;
						searcher.ReferralChasing = ReferralChasingOption.None;
						searcher.PropertiesToLoad.AddRange(new[] { "DistinguishedName", "samAccountName" });
						SearchResultCollection searchResults;
						try
						{
							searchResults = searcher.FindAll();
						}
						catch (Exception ex)
						{
							Log.Instance.LogException(GetType().Name, ex.Message, ex);
							continue;
						}

						foreach (SearchResult searchResult in searchResults)
						{
							// Deduplicates against everything gathered so far, including catalog
							// results. Entries within the catalog results themselves are not
							// compared.
							if (foundGroups.Any(x =>
								x.DistinguishedName == searchResult.Properties["DistinguishedName"][0].ToString()))
							{
								continue;
							}

							var adGroup = new AdGroup
							{
								Name = searchResult.Properties["samAccountName"][0].ToString(),
								DistinguishedName = searchResult.Properties["DistinguishedName"][0].ToString()
							};
							foundGroups.Add(adGroup);
						}
					}
				}
			}

			return foundGroups;
		}

		/// <summary>
		/// Lists only the direct child organizational units of the given object, because the scope
		/// is OneLevel. ParentOu keeps the caller's unencoded value. A failed search is logged and
		/// gives an empty list, and the result is sorted by Name from Z to A.
		/// </summary>
		public IEnumerable<ActiveDirectoryNavTreeModel> GetOus(string rootDistinguishedName)
		{
			var ous = new List<ActiveDirectoryNavTreeModel>();
			var safeRootDistinguishedName = Microsoft.Security.Application.Encoder.LdapFilterEncode(rootDistinguishedName);
			using (var searcher = new DirectorySearcher(GetDirectoryEntry(safeRootDistinguishedName)))
			{
				const string filter = "(objectClass=organizationalUnit)";
				searcher.PageSize = 1000;
				searcher.Filter = filter;
				searcher.SearchScope = SearchScope.OneLevel;
				searcher.ReferralChasing = ReferralChasingOption.None;
				searcher.PropertiesToLoad.AddRange(new[] { "DistinguishedName", "Name" });
				SearchResultCollection searchResults = null;
				try
				{
					searchResults = searcher.FindAll();
				}
				catch (Exception ex)
				{
					Log.Instance.LogException(GetType().Name, ex.Message, ex);
				}

				if (searchResults == null)
				{
					return ous;
				}

				foreach (SearchResult searchResult in searchResults)
				{
					var tree = new ActiveDirectoryNavTreeModel
					{
						ParentOu = rootDistinguishedName,
						Name = searchResult.Properties["Name"][0].ToString(),
						Ou = searchResult.Properties["DistinguishedName"][0].ToString()
					};

					ous.Add(tree);
				}
			}

			return ous.OrderByDescending(x => x.Name);
		}

		/// <summary>
		/// Computer accounts carry a trailing "$" on samAccountName, so the filter appends one.
		/// Only a single unique match is accepted. A catalog result count other than one falls
		/// through to the LDAP servers, and any exception is logged and yields an empty string.
		/// </summary>
		public string GetParentOuForComputer(string computerName)
		{
			try
			{
				var safeComputerName = Microsoft.Security.Application.Encoder.LdapFilterEncode(computerName);
				if (!string.IsNullOrEmpty(GlobalCatalogPath))
				{
					using (var searcher = new DirectorySearcher(GetDirectoryEntryForGc()))
					{
						var filter =
							"(&(samAccountName=" + safeComputerName + "$)(objectCategory=Computer))";
						searcher.PageSize = 1000;
						searcher.Filter = filter;
						searcher.ReferralChasing = ReferralChasingOption.None;
						searcher.PropertiesToLoad.AddRange(new[] { "DistinguishedName", "samAccountName" });
						var searchResults = searcher.FindAll();

						if (searchResults.Count == 1)
						{
							var distinguishedName = searchResults[0].Properties["DistinguishedName"][0].ToString();
							// Strips everything through the first "CN=" and then through the next
							// comma, leaving the parent container. For example,
							// "CN=PC01,OU=Laptops,DC=corp,DC=local" becomes
							// "PC01,OU=Laptops,DC=corp,DC=local" and then
							// "OU=Laptops,DC=corp,DC=local".
							var pt1 = distinguishedName.Remove(0,
								distinguishedName.IndexOf("CN=", StringComparison.Ordinal) + "CN=".Length);
							return pt1.Remove(0, pt1.IndexOf(",", StringComparison.Ordinal) + ",".Length);
						}
					}
				}

				if (LdapPaths == null)
				{
					return string.Empty;
				}

				foreach (var ldapPath in LdapPaths)
				{
					using (var searcher = new DirectorySearcher(GetDirectoryEntry(ldapPath)))
					{
						var filter =
							"(&(samAccountName=" + safeComputerName + "$)(objectCategory=Computer))";
						searcher.PageSize = 1000;
						searcher.Filter = filter;
						searcher.ReferralChasing = ReferralChasingOption.None;
						searcher.PropertiesToLoad.AddRange(new[] { "DistinguishedName", "samAccountName" });
						var searchResults = searcher.FindAll();

						if (searchResults.Count != 1)
						{
							continue;
						}

						var distinguishedName = searchResults[0].Properties["DistinguishedName"][0].ToString();
						var pt1 = distinguishedName.Remove(0,
							distinguishedName.IndexOf("CN=", StringComparison.Ordinal) + "CN=".Length);
						return pt1.Remove(0, pt1.IndexOf(",", StringComparison.Ordinal) + ",".Length);
					}
				}
			}
			catch (Exception ex)
			{
				Log.Instance.LogException(GetType().Name, ex.Message, ex);
			}

			return string.Empty;
		}

		/// <summary>
		/// Derives a domain from each path's host name. For example, "corp.example.local:636"
		/// becomes "corp.example.local", which gives Name "corp" and DistinguishedName
		/// "DC=corp,DC=example,DC=local". ToList runs the projection inside the try, so any error
		/// surfaces as ADP_NO_DOMAINS.
		/// </summary>
		public IEnumerable<AdDomain> GetAdDomains()
		{
			try
			{
				return LdapPaths.Select(ldapPath =>
				{
					var serverName = ldapPath;

					// Removes everything from the first colon to the end, which drops a port
					// suffix.
					if (serverName.Contains(":"))
					{
						serverName = serverName.Remove(serverName.IndexOf(":", StringComparison.Ordinal),
							serverName.Length - serverName.IndexOf(":", StringComparison.Ordinal));
					}

					return serverName;
				}).Select(serverName =>
				{
					var nameParts = serverName.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries);

					return new AdDomain
					{
						Name = nameParts.FirstOrDefault(),
						DistinguishedName = string.Join(",", nameParts.Select(n => "DC=" + n))
					};
				}).ToList();
			}
			catch (Exception)
			{
				throw new ApiException(ApiError.ADP_NO_DOMAINS);
			}
		}
	}
}
