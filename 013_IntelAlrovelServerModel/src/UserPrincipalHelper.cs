using System.DirectoryServices.AccountManagement;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Gets or sets the user principal helper.
    /// </summary>
    public class UserPrincipalHelper : IUserPrincipalHelper
    {
        /// <summary>
        /// Gets or sets the user principal.
        /// </summary>
        /// <value>
        /// The user principal.
        /// </value>
        public UserPrincipal UserPrincipal { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserPrincipalHelper"/> class.
        /// </summary>
        /// <param name="userPrincipal">The user principal.</param>
        public UserPrincipalHelper(UserPrincipal userPrincipal)
        {
            // A null principal is accepted here and handled later in IsMemberOf.
            UserPrincipal = userPrincipal;
        }
        /// <summary>
        /// Determines whether [is member of] [the specified group principal].
        /// </summary>
        /// <param name="groupPrincipal">The group principal.</param>
        /// <returns>
        ///   <c>true</c> if [is member of] [the specified group principal]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsMemberOf(GroupPrincipal groupPrincipal)
        {
            // A null principal yields false instead of throwing, so a user with no directory entry
            // is treated as a member of no group; the group argument is passed through unchecked.
            return UserPrincipal != null && UserPrincipal.IsMemberOf(groupPrincipal);
        }
    }
}
