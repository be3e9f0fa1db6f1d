/*
 * Runs the role, Active Directory group, server property, data type, meeting, moderator and
 * cleanup operations for the MySQL data access class. Each method wraps its arguments in a
 * StoredProcedure with named MySqlParameters and passes it to one of the class's shared execution
 * helpers: scalar, list, async list or paginated. Write operations mostly convert the returned
 * scalar to an int and treat a positive value as success. Single-row lookups take the first row of
 * a list and fall back to a new, empty model when nothing matches. Two bulk operations turn their
 * input into an XML string that travels as a single parameter.
 */
namespace Intel.Alrovel.Server.DA
{
    using LogManager;
    using Model;
    using MySql.Data.MySqlClient;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Threading.Tasks;
    using System.Xml;

    public partial class MySqlDataAccess : IDataAccess, IData, IDisposable
    {
        /// <summary>
        /// Adds a role to an organisation. Convert.ToInt32 turns a null scalar into 0, so a
        /// procedure that returns nothing gives false. A non-numeric string scalar makes the
        /// conversion throw instead of returning false.
        /// </summary>
        public bool InsertRole(string orgId, string roleId, string roleName)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_role_insert",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_role_id", roleId),
                    new MySqlParameter("_role_name", roleName)
                }
            };

            var result = Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure));

            return result > 0;
        }

        /// <summary>
        /// Updates a role through two independent procedure calls: permissions first, then the
        /// name. Both calls always run, because the first result does not gate the second. The
        /// method returns true if either step reports a positive count. For example, permissions
        /// that return 0 with a rename that returns 1 still give true.
        /// </summary>
        public bool UpdateRole(string orgId, string roleId, string roleName, string permissionsXml)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_role_update_permissions",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_role_id", roleId),
                    new MySqlParameter("_permissions_xml", permissionsXml)
                }
            };

            // The permissions count is kept in its own variable because storedProcedure is
            // reassigned below, and the final return needs both results.
            var permissionResult = Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure));

            storedProcedure = new StoredProcedure
            {
                Name = "usp_role_update",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_role_id", roleId),
                    new MySqlParameter("_role_name", roleName)
                }
            };

            var result = Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure));

            // With both counts at 0, for example when the role id matches nothing, the method
            // returns false. It gives no sign of which step failed.
            return result > 0 || permissionResult > 0;
        }

        /// <summary>
        /// Deletes one role of an organisation. A positive scalar means success, and a null scalar
        /// converts to 0 and gives false.
        /// </summary>
        public bool DeleteRole(string orgId, string roleId)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_role_delete",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_role_id", roleId)
                }
            };

            var result = Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure));

            return result > 0;
        }

        /// <summary>
        /// Deletes many roles in one database call. Only RoleId is read from each input item, and
        /// the input list is not changed. The return value is whatever rows the procedure selects,
        /// mapped to Role, not the input list.
        /// </summary>
        public List<Role> DeleteRoleBulk(string orgId, List<Role> roles)
        {
            // XmlDocument builds the payload so that characters such as & or quotes in role ids
            // are escaped in InnerXml, which string concatenation would not do.
            var xmlDoc = new XmlDocument();
            var root = (XmlElement)xmlDoc.AppendChild(xmlDoc.CreateElement("Roles"));
            // A null list throws here before any database call. An empty list leaves only the root
            // element, so the procedure receives "<Roles />".
            foreach (var role in roles)
            {
                var roleXml = (XmlElement)root.AppendChild(xmlDoc.CreateElement("Role"));
                // Each Role element carries one role_id attribute. For example, two roles give
                // <Roles><Role role_id="r1" /><Role role_id="r2" /></Roles>.
                roleXml.SetAttribute("role_id", role.RoleId);
            }

            var storedProcedure = new StoredProcedure
            {
                Name = "usp_role_bulk_delete",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_roles_xml", xmlDoc.InnerXml)
                }
            };

            return ExecuteStoredProcedure<Role>(storedProcedure);
        }

        /// <summary>
        /// Reports whether a role is a moderator role. Unlike the other methods here, it catches
        /// exceptions itself.
        /// </summary>
        public bool RoleIsModerator(string roleId)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_role_is_moderator",
                Parameters = new List<IDbDataParameter>
                {
                  new MySqlParameter("_role_id", roleId)
                }
            };

            try
            {
                var result = Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure));
                // Only a scalar of exactly 1 counts as yes. A value of 0, 2 or a negative number
                // all return false.
                return result == 1;
            }
            catch (Exception ex)
            {
                // Any failure is logged and turned into false, including a scalar that cannot be
                // converted. Callers therefore cannot tell a database error from a role that is
                // not a moderator.
                Log.Instance.LogException("SqlDataAccess - Verifying moderator ", ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// Lists Active Directory groups with no filter. It passes an empty parameter list rather
        /// than leaving Parameters unset.
        /// </summary>
        public List<ActiveDirectoryGroup> GetActiveDirectoryGroup()
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_role_ad_group_get",
                Parameters = new List<IDbDataParameter>()
            };

            return ExecuteStoredProcedure<ActiveDirectoryGroup>(storedProcedure);
        }

        /// <summary>
        /// Lists the Active Directory groups of an organisation, filtered by group name. It uses
        /// the same procedure and parameters as GetActiveDirectoryGroupsAsync, so a change to one
        /// should be copied to the other.
        /// </summary>
        public List<ActiveDirectoryGroup> GetActiveDirectoryGroups(string orgId, string groupName)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_role_ad_group_get_list",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_group_name", groupName)
                }
            };

            return ExecuteStoredProcedure<ActiveDirectoryGroup>(storedProcedure);
        }

        /// <summary>
        /// Asynchronous twin of GetActiveDirectoryGroups. It builds the same procedure call and
        /// awaits the async list helper.
        /// </summary>
        public async Task<List<ActiveDirectoryGroup>> GetActiveDirectoryGroupsAsync(string orgId, string groupName)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_role_ad_group_get_list",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_group_name", groupName)
                }
            };

            return await ExecuteStoredProcedureAsync<ActiveDirectoryGroup>(storedProcedure);
        }

        /// <summary>
        /// Links a role to an Active Directory group and returns the scalar as text. ToString is
        /// called directly, so a null scalar raises NullReferenceException instead of returning a
        /// string.
        /// </summary>
        public string MapActiveDirectoryGroup(string roleId, string groupName)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_role_ad_group_create",
                Parameters = new List<IDbDataParameter>
                {
                   new MySqlParameter("_role_id", roleId),
                   new MySqlParameter("_group_name", groupName)
                }
            };

            return ExecuteScalarStoredProcedure(storedProcedure).ToString();
        }

        /// <summary>
        /// Removes the Active Directory group mapping of a role. As in MapActiveDirectoryGroup, the
        /// scalar is returned as text and must not be null.
        /// </summary>
        public string DeleteActiveDirectoryGroup(string roleId)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_role_ad_group_delete",
                Parameters = new List<IDbDataParameter>
                {
                   new MySqlParameter("_role_id", roleId)
                }
            };

            return ExecuteScalarStoredProcedure(storedProcedure).ToString();
        }

        /// <summary>
        /// Changes the group name mapped to a role. It returns the scalar as text, with the same
        /// non-null requirement as the other group methods.
        /// </summary>
        public string UpdateActiveDirectoryGroup(string roleId, string groupName)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_role_ad_group_update",
                Parameters = new List<IDbDataParameter>
                {
                   new MySqlParameter("_role_id", roleId),
                   new MySqlParameter("_group_name", groupName)
                }
            };

            return ExecuteScalarStoredProcedure(storedProcedure).ToString();
        }

        /// <summary>
        /// Returns a page of permissions. Only language is required. Optional sort, filter and
        /// paging arguments that are left null are sent as null parameter values, so the procedure
        /// decides what those defaults mean.
        /// </summary>
        public PaginatedData<Permission> GetExistingPermissionList(string language, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_permission_get_list",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_order_by_column", orderByColumn),
                    new MySqlParameter("_ascend", ascend),
                    new MySqlParameter("_query", query),
                    new MySqlParameter("_current_page", currentPage),
                    new MySqlParameter("_page_size", pageSize),
                    new MySqlParameter("_language", language)
                }
            };

            return ExecutePaginatedStoredProcedure<Permission>(storedProcedure);
        }

        /// <summary>
        /// Returns a page of server properties for one organisation. It takes the same optional
        /// sort, filter and paging arguments as GetExistingPermissionList, with orgId and language
        /// added.
        /// </summary>
        public PaginatedData<ServerPropertyModel> GetServerProperties(string orgId, string language, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_server_property_get_list",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_language", language),
                    new MySqlParameter("_order_by_column", orderByColumn),
                    new MySqlParameter("_ascend", ascend),
                    new MySqlParameter("_query", query),
                    new MySqlParameter("_current_page", currentPage),
                    new MySqlParameter("_page_size", pageSize)
                }
            };

            return ExecutePaginatedStoredProcedure<ServerPropertyModel>(storedProcedure);
        }

        /// <summary>
        /// Returns the setup list of server properties for an organisation, without paging, sorting
        /// or language.
        /// </summary>
        public List<ServerPropertyModel> GetSetupServerProperties(string orgId)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_server_property_get_setup_list",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("org_id", orgId)
                }
            };

            return ExecuteStoredProcedure<ServerPropertyModel>(storedProcedure);
        }

        /// <summary>
        /// Looks up one server property by key, with language defaulting to "en".
        /// </summary>
        public ServerPropertyModel GetServerPropertyByKey(string orgId, string key, string language = "en")
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_server_property_get_by_key",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_server_property_key", key),
                    new MySqlParameter("_language", language)
                }
            };

            var result = ExecuteStoredProcedure<ServerPropertyModel>(storedProcedure);

            // When nothing matches, the method returns a new model with default field values
            // instead of null. Callers must check fields, not test for null. When several rows
            // match, only the first is used.
            if (result.Count <= 0)
                return new ServerPropertyModel();

            return result[0];
        }

        /// <summary>
        /// Asynchronous twin of GetServerPropertyByKey. It calls the same procedure with the same
        /// empty-model fallback.
        /// </summary>
        public async Task<ServerPropertyModel> GetServerPropertyByKeyAsync(string orgId, string key, string language = "en")
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_server_property_get_by_key",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_server_property_key", key),
                    new MySqlParameter("_language", language)
                }
            };

            var result = await ExecuteStoredProcedureAsync<ServerPropertyModel>(storedProcedure);

            return result.Count > 0 ? result[0] : new ServerPropertyModel();
        }

        /// <summary>
        /// Stores the ous value for the device that the long token identifies, within an
        /// organisation. A positive scalar means the update was applied.
        /// </summary>
        public bool UpdateOus(string orgId, string longToken, string ous)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_device_update_ous",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_long_token", longToken),
                    new MySqlParameter("_ous", ous)
                }
            };

            var result = Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure));

            return result > 0;
        }

        /// <summary>
        /// Sets the value of one server property by key. A positive scalar means success, and a
        /// null scalar converts to 0 and gives false.
        /// </summary>
        public bool UpdateServerProperty(string orgId, string key, string value)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_server_property_update_value",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_server_property_key", key),
                    new MySqlParameter("_server_property_value", value)
                }
            };

            var result = Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure));

            return result > 0;
        }

        /// <summary>
        /// Updates many server properties in one call by sending them as XML. Each dictionary must
        /// hold "key" and "value" entries. A missing entry throws KeyNotFoundException while the
        /// XML is being built, before anything reaches the database.
        /// </summary>
        public bool UpdateServerProperties(string orgId, List<Dictionary<string, string>> properties)
        {
            var xmlDoc = new XmlDocument();
            var root = (XmlElement)xmlDoc.AppendChild(xmlDoc.CreateElement("Properties"));
            foreach (var property in properties)
            {
                var propertiesXml = (XmlElement)root.AppendChild(xmlDoc.CreateElement("Property"));
                // For example, one dictionary with key "a" and value "1" becomes
                // <Properties><Property property_key="a" property_value="1" /></Properties>. An
                // empty list sends just "<Properties />".
                propertiesXml.SetAttribute("property_key", property["key"]);
                propertiesXml.SetAttribute("property_value", property["value"]);
            }

            var storedProcedure = new StoredProcedure
            {
                Name = "usp_server_property_update_value_bulk",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_properties_xml", xmlDoc.InnerXml)
                }
            };

            // The whole batch is judged by one scalar, so the method reports only overall success,
            // not which property changed.
            var result = Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure));

            return result > 0;
        }

        /// <summary>
        /// Looks up a data type by numeric id, with language defaulting to "en". It returns the
        /// first row, or a new empty DataType when there are no rows.
        /// </summary>
        public DataType GetDataTypeById(int dataTypeId, string language = "en")
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_data_type_get_by_id",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_data_type_id", dataTypeId),
                    new MySqlParameter("_language", language)
                }
            };

            var result = ExecuteStoredProcedure<DataType>(storedProcedure);

            if (result.Count <= 0)
                return new DataType();

            return result[0];
        }

        /// <summary>
        /// Lists all data types in the given language as the lighter BasicDataType model.
        /// </summary>
        public List<BasicDataType> GetDataTypes(string language = "en")
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_data_type_get_list",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_language", language)
                }
            };

            return ExecuteStoredProcedure<BasicDataType>(storedProcedure);
        }

        /// <summary>
        /// Looks up a meeting by id within an organisation. It returns the first row, or a new
        /// empty Meeting when nothing matches, so the result is never null.
        /// </summary>
        public Meeting GetMeeting(string orgId, string meetingId)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_meeting_get_detail",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_meeting_id", meetingId)
                }
            };

            var result = ExecuteStoredProcedure<Meeting>(storedProcedure);

            if (result.Count <= 0)
                return new Meeting();

            return result[0];
        }

        /// <summary>
        /// Same as GetMeeting, but finds the meeting through a device's long token. It has the same
        /// empty-Meeting fallback.
        /// </summary>
        public Meeting GetMeetingByLongToken(string orgId, string token)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_meeting_get_detail_by_long_token",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_long_token", token)
                }
            };

            var result = ExecuteStoredProcedure<Meeting>(storedProcedure);

            if (result.Count <= 0)
                return new Meeting();

            return result[0];
        }

        /// <summary>
        /// Lists the connection info of the devices in a meeting.
        /// </summary>
        public List<DeviceConnectionInfo> GetDeviceListByMeeting(string orgId, string meetingId)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_meeting_get_devices",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_meeting_id", meetingId)
                }
            };

            var result = ExecuteStoredProcedure<DeviceConnectionInfo>(storedProcedure);

            // An empty result is replaced with a new empty list. Callers get a list either way,
            // and a non-empty result is the helper's own list.
            if (result.Count <= 0)
                return new List<DeviceConnectionInfo>();

            return result;
        }

        /// <summary>
        /// Creates a meeting for an organisation. Every new meeting is inserted with the fixed
        /// status id 1. A positive scalar means the row was added.
        /// </summary>
        public bool AddMeeting(string orgId, string meetingId)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_meeting_add",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_meeting_id", meetingId),
                    new MySqlParameter("_meeting_status_id", 1)
                }
            };

            var result = Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure));

            return result > 0;
        }

        /// <summary>
        /// Deletes a meeting by id within an organisation. A positive scalar means success.
        /// </summary>
        public bool DeleteMeeting(string orgId, string meetingId)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_meeting_delete",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_meeting_id", meetingId)
                }
            };

            var result = Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure));

            return result > 0;
        }

        /// <summary>
        /// Adds the device identified by token to a meeting. A positive scalar means success, and 0
        /// or a null scalar gives false.
        /// </summary>
        public bool AddDeviceToMeeting(string orgId, string meetingId, string token)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_meeting_add_device",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_meeting_id", meetingId),
                    new MySqlParameter("_token", token)
                }
            };

            var result = Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure));

            return result > 0;
        }

        /// <summary>
        /// Removes a device, identified by token, from a meeting. The scalar check matches
        /// AddDeviceToMeeting.
        /// </summary>
        public bool DeleteDeviceFromMeeting(string orgId, string meetingId, string token)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_meeting_delete_device",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_meeting_id", meetingId),
                    new MySqlParameter("_token", token)
                }
            };

            var result = Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure));

            return result > 0;
        }

        /// <summary>
        /// Returns the tokens linked to an email address within an organisation. No empty-list
        /// substitution is done here.
        /// </summary>
        public List<Token> GetTokensByEmail(string orgId, string email)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_tokens_get_by_email",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_email", email)
                }
            };

            return ExecuteStoredProcedure<Token>(storedProcedure);
        }

        /// <summary>
        /// Asks the database to refresh an organisation's configuration cache. A positive scalar
        /// means success.
        /// </summary>
        public bool UpdateConfigurationCache(string orgId)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_configuration_cache_update",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId)
                }
            };

            var result = Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure));

            return result > 0;
        }

        // Moderator Methods
        public Guid CreateModerator(string orgId, ModeratorRequestModel request)
        {
            // Creates a moderator from the request's Email and Name. A null request throws when
            // these are read.
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_moderator_insert",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_email", request.Email),
                    new MySqlParameter("_name", request.Name)
                }
            };

            // The scalar must be GUID text. Guid.Parse throws FormatException on any other text,
            // and a null scalar throws on ToString before parsing.
            return Guid.Parse(ExecuteScalarStoredProcedure(storedProcedure).ToString());
        }

        /// <summary>
        /// Returns a page of an organisation's moderators. Sort, filter and paging arguments left
        /// null are passed through as null parameter values.
        /// </summary>
        public PaginatedData<Moderator> GetModerators(string orgId, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_moderator_get_list",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_order_by_column", orderByColumn),
                    new MySqlParameter("_ascend", ascend),
                    new MySqlParameter("_query", query),
                    new MySqlParameter("_current_page", currentPage),
                    new MySqlParameter("_page_size", pageSize)
                }
            };

            return ExecutePaginatedStoredProcedure<Moderator>(storedProcedure);
        }

        /// <summary>
        /// Finds a moderator by email. It returns the first row, or a new empty Moderator when
        /// nothing matches.
        /// </summary>
        public Moderator GetModeratorByEmail(string orgId, string email)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_moderator_get_by_email",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_email", email)
                }
            };

            // The four column names go to the list helper's overload. GetModeratorByToken uses the
            // same names, so the two lookups should be changed together.
            var result = ExecuteStoredProcedure<Moderator>(storedProcedure, new List<string>() { "ModeratorId", "ModeratorToken", "Email", "Name" });

            if (result.Count <= 0)
                return new Moderator();

            return result[0];
        }

        /// <summary>
        /// Finds a moderator by token. It uses the same column list and empty-Moderator fallback as
        /// GetModeratorByEmail.
        /// </summary>
        public Moderator GetModeratorByToken(string orgId, string token)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_moderator_get_by_token",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_token", token)
                }
            };

            var result = ExecuteStoredProcedure<Moderator>(storedProcedure, new List<string>() { "ModeratorId", "ModeratorToken", "Email", "Name" });

            if (result.Count <= 0)
                return new Moderator();

            return result[0];
        }

        /// <summary>
        /// Links a token to a moderator within an organisation. A positive scalar means success.
        /// </summary>
        public bool AsssignTokenToModerator(string orgId, string moderatorId, string token)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_moderator_assign_token",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_moderator_id", moderatorId),
                    new MySqlParameter("_token", token)
                }
            };

            var result = Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure));

            return result > 0;
        }

        /// <summary>
        /// Returns the raw integer from the email validity check rather than a bool, so the caller
        /// decides how to read each value.
        /// </summary>
        public int IsValidModeratorByEmail(string orgId, string email)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_moderator_valid_by_email",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_email", email)
                }
            };

            return Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure));
        }

        /// <summary>
        /// Like IsValidModeratorByEmail, but checks by moderator id. It also returns the raw
        /// integer unchanged.
        /// </summary>
        public int IsValidModeratorById(string orgId, string moderatorId)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_moderator_valid_by_id",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_moderator_id", moderatorId)
                }
            };

            return Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure));
        }

        /// <summary>
        /// Deletes a moderator by email. Unlike DeleteRole, it returns the raw integer scalar
        /// rather than turning it into a bool.
        /// </summary>
        public int DeleteModerator(string orgId, string email)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_moderator_delete",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_email", email)
                }
            };

            return Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure));
        }

        /// <summary>
        /// Removes expired pairing codes. No parameters are set on the procedure.
        /// </summary>
        public bool CleanExpiredPairingCodes()
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_paring_codes_clean",
            };

            // The cast unboxes the scalar directly, unlike the Convert.ToInt32 calls elsewhere. It
            // relies on the scalar being a boxed Int32, and a null scalar throws. Because the test
            // is >= 0, a run that removes nothing (0) still counts as success.
            return (int)ExecuteScalarStoredProcedure(storedProcedure) >= 0;
        }

        /// <summary>
        /// Removes expired device pins. It uses the same unboxing cast and &gt;= 0 success rule as
        /// CleanExpiredPairingCodes.
        /// </summary>
        public bool CleanExpiredPins()
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_device_clean_pins",
            };

            return (int)ExecuteScalarStoredProcedure(storedProcedure) >= 0;
        }

        /// <summary>
        /// Removes expired meetings. The time difference is passed straight through to the
        /// procedure, which interprets it.
        /// </summary>
        public bool CleanExpiredMeetings(int expirationMeetingTimeDiff)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_meeting_clean",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("expirationMeetingTimeDiff", expirationMeetingTimeDiff)
                }

            };

            // Zero or more cleaned rows give true. Only a negative scalar gives false, unless the
            // cast throws first.
            return (int)ExecuteScalarStoredProcedure(storedProcedure) >= 0;
        }

        /// <summary>
        /// Removes expired one-time-password tokens, with no parameters and the same &gt;= 0
        /// success rule.
        /// </summary>
        public bool CleanExpiredOtpTokens()
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_otp_token_clean",
            };

            return (int)ExecuteScalarStoredProcedure(storedProcedure) >= 0;
        }

        /// <summary>
        /// Deletes one organisation's telemetry that is older than the retention period in days.
        /// The day count is passed through without checks here.
        /// </summary>
        public bool CleanTelemetryData(string orgId, int metricsRetentionPolicyDays)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_metrics_clean",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("metricsRetentionPolicyDays", metricsRetentionPolicyDays)
                }
            };

            // As with the other cleanup methods, any non-negative scalar, including 0, counts as
            // success.
            return (int)ExecuteScalarStoredProcedure(storedProcedure) >= 0;
        }
    }
}
