using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.AspNet.Identity.EntityFramework;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Application user model 
    /// </summary>
    public class ApplicationUser : IdentityUser
    {
        /// <summary>
        /// Organization GUID
        /// </summary>
        public string OrgId { get; set; }

        /// <summary>
        /// Flag determining if user needs to update his/her password
        /// </summary>
        [IgnoreDataMember]
        public bool NeedReset { get; set; }

        /// <summary>
        /// Flag determining if user logged in succesfuly
        /// </summary>
        [IgnoreDataMember]
        public bool LoginSuccess { get; set; }

        /// <summary>
        /// Reset password token
        /// </summary>
        [IgnoreDataMember]
        public string PasswordResetToken { get; set; }

        /// <summary>
        /// Reset password token expiration date 
        /// </summary>
        [IgnoreDataMember]
        public long? PasswordResetTokenLifespan { get; set; }

        /// <summary>
        /// Collection of user roles
        /// </summary>
        public IEnumerable<Role> UserRoles { get; set; }

        /// <summary>
        /// Actual or original hashed password of the user. If user is associated with an Active Directory group, 
        /// the actual password is the password stored in Active Directory.  Otherwise, this will be the password stored in the database 
        /// </summary>
        [IgnoreDataMember]
        public string ActualPasswordHash { get; set; }
    }
}
