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
        /// RoleId is the sole key, so each role can hold only one row here.
        /// </summary>
        [Key]
        public string RoleId { get; set; }

        /// <summary>
        /// Role permission GUID
        /// </summary>
        public string PermissionId { get; set; }
    }
}
