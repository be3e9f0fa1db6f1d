/*
 * Reads the display name and email address of the current user principal, reading
 * UserPrincipal.Current again on every property access.
 */
using System.DirectoryServices.AccountManagement;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public class UserPrincipalWrapper : IUserPrincipalWrapper
    {
        public virtual string DisplayName => UserPrincipal.Current.DisplayName;

        public virtual string EmailAddress => UserPrincipal.Current.EmailAddress;
    }
}
