using System.DirectoryServices.AccountManagement;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Interface IUserPrincipalHelper
    /// </summary>
    public interface IUserPrincipalHelper
    {
        /// <summary>
        /// Determines whether [is member of] [the specified group principal].
        /// </summary>
        /// <param name="groupPrincipal">The group principal.</param>
        /// <returns>
        ///   <c>true</c> if [is member of] [the specified group principal]; otherwise, <c>false</c>.
        /// </returns>
        bool IsMemberOf(GroupPrincipal groupPrincipal);
    }
}
