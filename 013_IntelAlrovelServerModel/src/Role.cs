using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.AspNet.Identity.EntityFramework;
using Newtonsoft.Json;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Server role model 
    /// Permissions 
    /// RolePermissions
    /// RoleId, PermissionId
    /// </summary>
    public class Role : IdentityRole
    {
        /// <summary>
        /// Organization GUID
        /// </summary>
        public string OrgId { get; set; }

        /// <summary>
        /// Server role GUID
        /// </summary>
        public string RoleId { get; set; }

        /// <summary>
        /// Key value for this role
        /// </summary>
        public string RoleKey { get; set; }

        /// <summary>
        /// Role name
        /// </summary>
        public string RoleName { get; set; }

        /// <summary>
        /// Collection of role permissions
        /// </summary>
        public List<RolePermission> RolePermissions { get; set; }

        /// <summary>
        /// Collection of permissions
        /// </summary>
        public List<Permission> Permissions { get; set; }


        /// <summary>
        /// Gets the list of Permissions
        /// </summary>
        /// <returns></returns>
        public List<Permission> getPermissions()
        {
            // Always returns null; read the Permissions property instead.
            return null;
        }

        /// <summary>
        /// Gets or sets the group name that this role maps to in Active Directory
        /// This contains a string value in cases where the local roles are mapped to Active Directory groups
        /// 
        /// </summary>
        public string GroupName { get; set; }
    }
}
