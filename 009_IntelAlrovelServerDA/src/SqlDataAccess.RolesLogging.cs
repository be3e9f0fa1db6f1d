using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.DA
{
    /// <summary>
    /// The IDataAccess and IData members that the other parts of SqlDataAccess lacked, in the form of
    /// MySqlDataAccess's members of the same name.
    /// </summary>
    public partial class SqlDataAccess
    {
        #region Roles and Active Directory groups
        public string DeleteActiveDirectoryGroup(string roleId)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_role_ad_group_delete",
                Parameters = new List<IDbDataParameter>
                {
                   new SqlParameter("role_id", roleId)
                }
            };
            return ExecuteScalarStoredProcedure(storedProcedure).ToString();
        }

        public bool DeleteRole(string orgId, string roleId)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_role_delete",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("role_id", roleId)
                }
            };
            var result = Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure));
            return result > 0;
        }

        public List<Role> DeleteRoleBulk(string orgId, List<Role> roles)
        {
            var xmlDoc = new XmlDocument();
            var root = (XmlElement)xmlDoc.AppendChild(xmlDoc.CreateElement("Roles"));
            foreach (var role in roles)
            {
                var roleXml = (XmlElement)root.AppendChild(xmlDoc.CreateElement("Role"));
                roleXml.SetAttribute("role_id", role.RoleId);
            }
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_role_bulk_delete",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("roles_xml", xmlDoc.InnerXml)
                }
            };
            return ExecuteStoredProcedure<Role>(storedProcedure);
        }

        public List<ActiveDirectoryGroup> GetActiveDirectoryGroup()
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_role_ad_group_get",
                Parameters = new List<IDbDataParameter>()
            };
            return ExecuteStoredProcedure<ActiveDirectoryGroup>(storedProcedure);
        }

        public List<ActiveDirectoryGroup> GetActiveDirectoryGroups(string orgId, string groupName)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_role_ad_group_get_list",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("group_name", groupName)
                }
            };
            return ExecuteStoredProcedure<ActiveDirectoryGroup>(storedProcedure);
        }

        public async Task<List<ActiveDirectoryGroup>> GetActiveDirectoryGroupsAsync(string orgId, string groupName)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_role_ad_group_get_list",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("group_name", groupName)
                }
            };
            return await ExecuteStoredProcedureAsync<ActiveDirectoryGroup>(storedProcedure);
        }

        public bool InsertRole(string orgId, string roleId, string roleName)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_role_insert",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("role_id", roleId),
                    new SqlParameter("role_name", roleName)
                }
            };
            var result = Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure));
            return result > 0;
        }

        public string MapActiveDirectoryGroup(string roleId, string groupName)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_role_ad_group_create",
                Parameters = new List<IDbDataParameter>
                {
                   new SqlParameter("role_id", roleId),
                   new SqlParameter("group_name", groupName)
                }
            };
            return ExecuteScalarStoredProcedure(storedProcedure).ToString();
        }

        public bool RoleIsModerator(string roleId)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_role_is_moderator",
                Parameters = new List<IDbDataParameter>
                {
                  new SqlParameter("role_id", roleId)
                }
            };
            try
            {
                var result = Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure));
                return result == 1;
            }
            catch (Exception ex)
            {
                Log.Instance.LogException("SqlDataAccess - Verifying moderator ", ex.Message, ex);
                return false;
            }
        }

        public string UpdateActiveDirectoryGroup(string roleId, string groupName)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_role_ad_group_update",
                Parameters = new List<IDbDataParameter>
                {
                   new SqlParameter("role_id", roleId),
                   new SqlParameter("group_name", groupName)
                }
            };
            return ExecuteScalarStoredProcedure(storedProcedure).ToString();
        }

        public bool UpdateRole(string orgId, string roleId, string roleName, string permissionsXml)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_role_update_permissions",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("role_id", roleId),
                    new SqlParameter("permissions_xml", permissionsXml)
                }
            };
            var permissionResult = Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure));
            storedProcedure = new StoredProcedure
            {
                Name = "usp_role_update",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("role_id", roleId),
                    new SqlParameter("role_name", roleName)
                }
            };
            var result = Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure));
            return result > 0 || permissionResult > 0;
        }
        #endregion

        #region Cache-only members: this class keeps no cache
        public HealthDB CheckCacheRead(string instance)
        {
            return new HealthDB { Instance = instance };
        }

        public HealthDB CheckCacheWrite(string instance)
        {
            return new HealthDB { Instance = instance };
        }

        public DeviceProperties CleanDevicePin(string orgId)
        {
            return new DeviceProperties();
        }

        public void SetNotificationList(string lang, List<NotificationModel> notificationList)
        {
        }
        #endregion

        #region Roles
        public Role GetRole(string orgId, string roleId, string language)
        {
            var roles = ExecuteStoredProcedure<Role>(RoleDetailsProcedure(orgId, roleId, language));
            if (roles.Count == 0)
                return null;
            roles[0].Permissions = GetPermissionsList(orgId, roleId, language);
            return roles[0];
        }

        public async Task<Role> GetRoleAsync(string orgId, string roleId, string language)
        {
            var roles = await ExecuteStoredProcedureAsync<Role>(RoleDetailsProcedure(orgId, roleId, language));
            if (roles.Count == 0)
                return null;
            roles[0].Permissions = GetPermissionsList(orgId, roleId, language);
            return roles[0];
        }

        public PaginatedData<Role> GetRoleList(string orgId, string language, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            return ExecutePaginatedStoredProcedure<Role>(RoleListProcedure(orgId, language, orderByColumn, ascend, query, currentPage, pageSize));
        }

        public async Task<PaginatedData<Role>> GetRoleListAsync(string orgId, string language, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            return await ExecutePaginatedStoredProcedureAsync<Role>(RoleListProcedure(orgId, language, orderByColumn, ascend, query, currentPage, pageSize));
        }

        private static StoredProcedure RoleDetailsProcedure(string orgId, string roleId, string language)
        {
            return new StoredProcedure
            {
                Name = "usp_role_get_details",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("role_id", roleId),
                    new SqlParameter("language", language)
                }
            };
        }

        private static StoredProcedure RoleListProcedure(string orgId, string language, string orderByColumn, bool? ascend, string query, int? currentPage, int? pageSize)
        {
            return new StoredProcedure
            {
                Name = "usp_role_get_list",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("order_by_column", orderByColumn),
                    new SqlParameter("ascend", ascend),
                    new SqlParameter("query", query),
                    new SqlParameter("current_page", currentPage),
                    new SqlParameter("page_size", pageSize),
                    new SqlParameter("language", language)
                }
            };
        }
        #endregion

        #region Logging
        public bool InsertLogging(Guid orgId, LoggingModel.Log logEntry)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_logging_insert",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("fqdn", logEntry.Fqdn),
                    new SqlParameter("severity", logEntry.Severity),
                    new SqlParameter("source", logEntry.Source),
                    new SqlParameter("time_stamp", logEntry.TimeStamp),
                    new SqlParameter("message", logEntry.Message)
                }
            };
            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp)) > 0;
        }

        public int InsertLogs(Guid orgId, LoggingModel.Log[] logs)
        {
            return logs.Count(log => InsertLogging(orgId, log));
        }

        public PaginatedData<LoggingModel.Log> GetLogging(Guid orgId, long start, long end, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_logging_get_list",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("start", start),
                    new SqlParameter("end", end),
                    new SqlParameter("order_by_column", orderByColumn),
                    new SqlParameter("ascend", ascend),
                    new SqlParameter("query", query),
                    new SqlParameter("current_page", currentPage),
                    new SqlParameter("page_size", pageSize)
                }
            };
            return ExecutePaginatedStoredProcedure<LoggingModel.Log>(sp);
        }
        #endregion

        #region Telemetry
        public bool InsertMetrics(Guid orgId, string token, DeviceEventModel[] deviceEventModels)
        {
            // Each event is inserted before its metadata, which takes the new event's id.
            foreach (var deviceEvent in deviceEventModels)
            {
                var eventId = InsertDeviceEvents(orgId, token, deviceEvent.SessionId, deviceEvent.Source, deviceEvent.Id,
                    deviceEvent.StartTimestamp, deviceEvent.EndTimestamp, deviceEvent.DeviceType);
                foreach (var metadata in deviceEvent.Metadata ?? Enumerable.Empty<DeviceMetadataModel>())
                {
                    InsertDeviceMetadata(eventId, metadata.Key, metadata.Value);
                }
            }
            return true;
        }

        public bool InsertDeviceMetadata(Guid eventId, string key, string value)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_device_metadata_insert",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("device_event_id", eventId),
                    new SqlParameter("key", key),
                    new SqlParameter("value", value)
                }
            };
            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp)) > 0;
        }

        public List<DeviceEventModel> GetPendingDeviceEventList(string orgId)
        {
            return ExecuteStoredProcedure<DeviceEventModel>(OrgProcedure("usp_device_event_get_pending", orgId));
        }

        public List<DeviceMetadataModel> GetPendingDeviceMetadataList(string orgId)
        {
            return ExecuteStoredProcedure<DeviceMetadataModel>(OrgProcedure("usp_device_metadata_get_pending", orgId));
        }

        public List<DeviceEventModel> GetExportableDeviceEventList(string orgId)
        {
            return ExecuteStoredProcedure<DeviceEventModel>(OrgProcedure("usp_device_event_get_exportable", orgId));
        }

        public List<DeviceMetadataModel> GetExportableDeviceMetadataList(string orgId)
        {
            return ExecuteStoredProcedure<DeviceMetadataModel>(OrgProcedure("usp_device_metadata_get_exportable", orgId));
        }

        private static StoredProcedure OrgProcedure(string name, string orgId)
        {
            return new StoredProcedure
            {
                Name = name,
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId)
                }
            };
        }

        public bool UploadDeviceEvents(string eventId)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_device_event_set_uploaded",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("device_event_id", eventId)
                }
            };
            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp)) > 0;
        }

        public bool UploadDeviceMetadata(string deviceMetadataId)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_device_metadata_set_uploaded",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("device_metadata_id", deviceMetadataId)
                }
            };
            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp)) > 0;
        }

        public List<Org> GetTelemetryOrgs(int uploadIndex, int promptIndex)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_telemetry_get_orgs",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("upload_index", uploadIndex),
                    new SqlParameter("prompt_index", promptIndex)
                }
            };
            return ExecuteStoredProcedure<Org>(sp);
        }

        public List<TelemetryModel> GetSingleCountTelemetryReports(Guid orgId, long start, long end)
        {
            return ExecuteStoredProcedure<TelemetryModel>(ReportProcedure("usp_telemetry_get_single_count_reports", orgId, start, end));
        }

        public List<SessionedTelemetryModel> GetSessionedTelemetryReports(Guid orgId, long start, long end)
        {
            return ExecuteStoredProcedure<SessionedTelemetryModel>(ReportProcedure("usp_telemetry_get_sessioned_reports", orgId, start, end));
        }

        private static StoredProcedure ReportProcedure(string name, Guid orgId, long start, long end)
        {
            return new StoredProcedure
            {
                Name = name,
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("start", start),
                    new SqlParameter("end", end)
                }
            };
        }
        #endregion
    }
}
