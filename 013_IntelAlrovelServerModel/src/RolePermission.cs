using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Role permission model 
    /// Permissions 
    /// RolePermissions
    /// RoleId, PermissionId
    /// </summary>
    public class RolePermission
    {
        /// <summary>
        /// RoleId and PermissionId together form the key, so each role can hold many rows here.
        /// </summary>
        [Key, Column(Order = 0)]
        public string RoleId { get; set; }

        /// <summary>
        /// Role permission GUID
        /// </summary>
        [Key, Column(Order = 1)]
        public string PermissionId { get; set; }
    }
}
