// Stand-in for System.DirectoryServices.AccountManagement, which Mono does not have. Only the members that
// Intel.Alrovel.Server.DA (ActiveDirectoryDataAccess) and Intel.Alrovel.Server.Model (UserPrincipalHelper) call:
// a context names a directory server ("host[:port]") and the account to search it with; users and groups are
// found by sAMAccountName or name, credentials are checked by binding as the user, and membership is the group's
// "member" list. The work is done over LDAP with Mono's System.DirectoryServices.
using System.Linq;
using System.Text.RegularExpressions;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Machine,
        Domain,
        ApplicationDirectory
    }

    [Flags]
    public enum ContextOptions
    {
        Negotiate = 1,
        SimpleBind = 2,
        SecureSocketLayer = 4,
        Signing = 8,
        Sealing = 16,
        ServerBind = 32
    }

    public class PrincipalContext : IDisposable
    {
        private readonly string _userName;
        private readonly string _password;

        public PrincipalContext(ContextType contextType, string name, string userName, string password)
            : this(contextType, name, null, ContextOptions.Negotiate, userName, password)
        {
        }

        public PrincipalContext(ContextType contextType, string name, string container, ContextOptions options, string userName, string password)
        {
            ContextType = contextType;
            Name = name;
            Container = container;
            Options = options;
            _userName = userName;
            _password = password;
        }

        public ContextType ContextType { get; }
        public string Name { get; }
        public string Container { get; }
        public ContextOptions Options { get; }

        /// <summary>Whether the user exists and a bind as that user with the password succeeds.</summary>
        public bool ValidateCredentials(string userName, string password, ContextOptions options)
        {
            var user = UserPrincipal.FindByIdentity(this, userName);
            if (user == null || string.IsNullOrEmpty(password))
                return false;
            try
            {
                using (var entry = Entry(user.DistinguishedName, user.DistinguishedName, password))
                    entry.RefreshCache();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>The one entry of the object class whose sAMAccountName or name is the value.</summary>
        internal SearchResult Find(string objectClass, string identityValue)
        {
            // The value is escaped for the filter (RFC 4515).
            var value = Regex.Replace(identityValue ?? string.Empty, @"[\\*()\x00]", m => "\\" + ((int)m.Value[0]).ToString("x2"));
            using (var searcher = new DirectorySearcher(Entry(Container, _userName, _password)))
            {
                searcher.Filter = "(&(objectClass=" + objectClass + ")(|(sAMAccountName=" + value + ")(name=" + value + ")))";
                return searcher.FindOne();
            }
        }

        private DirectoryEntry Entry(string dn, string userName, string password)
        {
            var path = "LDAP://" + Name + (string.IsNullOrEmpty(dn) ? string.Empty : "/" + dn);
            return (Options & ContextOptions.SecureSocketLayer) != 0
                ? new DirectoryEntry(path, userName, password, AuthenticationTypes.SecureSocketsLayer)
                : new DirectoryEntry(path, userName, password);
        }

        public void Dispose()
        {
        }
    }

    public abstract class Principal
    {
        public string DistinguishedName { get; private set; }

        internal static T From<T>(SearchResult result) where T : Principal, new()
        {
            return result == null ? null : new T { DistinguishedName = Value(result, "distinguishedName") };
        }

        internal static string Value(SearchResult result, string property)
        {
            var values = result.Properties[property];
            return values.Count > 0 ? values[0].ToString() : null;
        }
    }

    public class UserPrincipal : Principal
    {
        public static UserPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            return From<UserPrincipal>(context.Find("user", identityValue));
        }

        /// <summary>Whether the group lists this user among its members.</summary>
        public bool IsMemberOf(GroupPrincipal group)
        {
            return group != null && group.Members.Any(m => string.Equals(m, DistinguishedName, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class GroupPrincipal : Principal
    {
        internal string[] Members { get; private set; } = new string[0];

        public static GroupPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            var result = context.Find("group", identityValue);
            var group = From<GroupPrincipal>(result);
            if (group != null)
                group.Members = result.Properties["member"].Cast<object>().Select(m => m.ToString()).ToArray();
            return group;
        }
    }
}
