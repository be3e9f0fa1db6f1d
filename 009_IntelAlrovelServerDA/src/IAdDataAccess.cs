/*
 * Declares the contract for directory access. It covers read-only connection settings (an SSL
 * flag, LDAP paths, a global catalog path and credentials), a connection test, and login by user
 * name and password. It also covers lookups of groups, users, organizational units under a root
 * distinguished name, a user's group memberships and domains.
 */
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.DA
{
    public interface IAdDataAccess
    {
        bool UseSsl { get; }
        string[] LdapPaths { get; }
        string GlobalCatalogPath { get; }
        string AdUsername { get; }
        string AdUserPassword { get; }

        void TestConnection();
        IUserPrincipalHelper UserLogin(string userName, string password);
        GroupPrincipal FindGroupPrincipal(string groupName);
        string GetGroupDistinguishedName(string groupName);
        IEnumerable<AdGroup> FindGroup(string groupName);
        IEnumerable<ActiveDirectoryNavTreeModel> GetOus(string rootDistinguishedName);
        UserPrincipal FindUser(string userName);
        IEnumerable<string> FindUserGroups(List<string> adGroupList, string userName);
        IEnumerable<AdDomain> GetAdDomains();
    }
}
