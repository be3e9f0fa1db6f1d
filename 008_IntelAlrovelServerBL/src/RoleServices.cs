using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;
using Newtonsoft.Json.Linq;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// The roles of an org, the level each grants of every permission, and the directory (Active Directory) group
   /// mapped to a role, whose members the role applies to.
   /// </summary>
   public class RoleServices
   {
      private readonly IDataAccess _dataAccess;

      public RoleServices(IDataAccess dataAccess)
      {
         _dataAccess = dataAccess;
      }

      public PaginatedData<Role> GetRoleList(string orgId, string sort, bool? ascend, string query, int? page, int? limit)
      {
         return _dataAccess.GetRoleList(orgId, HelperMethods.GetCurrentCultureString(), sort, ascend, query, page, limit);
      }

      /// <summary>
      /// The role with its permissions and group, or null when the org has no such role.
      /// </summary>
      public Role GetRole(string orgId, string roleId)
      {
         return _dataAccess.GetRole(orgId, roleId, HelperMethods.GetCurrentCultureString());
      }

      /// <summary>
      /// Whether another role of the org (not roleId) is mapped to the group.
      /// </summary>
      public bool GroupNameAlreadyExists(string orgId, string roleId, string groupName)
      {
         return _dataAccess.GetActiveDirectoryGroups(orgId, groupName).Any(g => g.RoleId != roleId);
      }

      /// <summary>
      /// Adds the role; false when the org has a role of that name.
      /// </summary>
      public bool RegisterRole(string orgId, string roleId, string roleName)
      {
         if (string.IsNullOrWhiteSpace(roleName))
            throw new ApiException(ApiError.RoleNameInvalid);
         return _dataAccess.InsertRole(orgId, roleId, roleName);
      }

      /// <summary>
      /// Renames the role (a null name keeps it) and sets the levels of the listed permissions (objects with the
      /// permission's key and levelId, as the permission list gives them).
      /// </summary>
      public bool UpdateRole(string orgId, string roleId, string roleName, JArray permissions)
      {
         var xml = new XElement("Permissions", (permissions?.ToObject<List<Permission>>() ?? new List<Permission>())
            .Select(p => new XElement("Permission", new XAttribute("key", p.Key ?? string.Empty), new XAttribute("level_id", p.LevelId))));
         return _dataAccess.UpdateRole(orgId, roleId, roleName, xml.ToString(SaveOptions.DisableFormatting));
      }

      /// <summary>
      /// Deletes the role and its permissions and group; false while users have the role.
      /// </summary>
      public bool DeleteRole(string orgId, string roleId)
      {
         if (GetRole(orgId, roleId) == null)
            throw new ApiException(ApiError.RoleIdDoesNotExist);
         return _dataAccess.DeleteRole(orgId, roleId);
      }

      public PaginatedData<Permission> GetExistingPermissionList(string orgId, string language, string sort, bool? ascend, string query, int? page, int? limit)
      {
         return _dataAccess.GetExistingPermissionList(orgId, language, sort, ascend, query, page, limit);
      }

      /// <summary>
      /// Maps the group to the role; an empty name maps nothing.
      /// </summary>
      public void MapActiveDirectoryGroup(string orgId, string roleId, string groupName)
      {
         if (!string.IsNullOrEmpty(groupName))
            _dataAccess.MapActiveDirectoryGroup(roleId, groupName);
      }

      /// <summary>
      /// Maps the role to another group; an empty name unmaps the role's group.
      /// </summary>
      public void UpdateActiveDirectoryGroup(string orgId, string roleId, string groupName)
      {
         if (string.IsNullOrEmpty(groupName))
            _dataAccess.DeleteActiveDirectoryGroup(roleId);
         else
            _dataAccess.UpdateActiveDirectoryGroup(roleId, groupName);
      }
   }
}
