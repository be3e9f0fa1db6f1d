/*
 * Wraps stored-procedure calls for module properties, organization units, configuration versions,
 * modules, hub lookups, and users, roles and permissions, as one part of the SqlDataAccess partial
 * class. Each method builds a StoredProcedure from a procedure name and SqlParameter values taken
 * from its arguments, then hands it to one of the class's shared executors: a typed list reader, a
 * scalar reader, a paginated reader or a configuration reader. Bulk operations serialize their
 * inputs into a small XML document and send its InnerXml as a single string parameter. Scalar
 * results become booleans by comparing them with zero or with exactly one. Single-row lookups take
 * the first row and fall back to null or to an empty model.
 */
using Intel.Alrovel.Server.Model;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Xml;

namespace Intel.Alrovel.Server.DA
{
    public partial class SqlDataAccess
    {
        #region PropertiesModel

        /// <summary>
        /// Looks up property rows for one node of an organization and forwards the language code as
        /// a third parameter. The list comes straight from the typed executor without filtering, so
        /// its order and contents are whatever the procedure returns.
        /// </summary>
        public List<PropertiesModel> GetNodeProperties(string orgId, string nodeId, string language)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_module_properties_get_by_node_id",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("node_id", nodeId),
                    new SqlParameter("language", language)
                }
            };

            var result = ExecuteStoredProcedure<PropertiesModel>(sp);
            return result;
        }

        /// <summary>
        /// Device counterpart of GetNodeProperties: it has the same parameter shape and mapping,
        /// but sends device_id in place of node_id to a different procedure.
        /// </summary>
        public List<PropertiesModel> GetDeviceProperties(string orgId, string deviceId, string language)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_module_properties_get_by_device_id",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("device_id", deviceId),
                    new SqlParameter("language", language)
                }
            };

            var result = ExecuteStoredProcedure<PropertiesModel>(sp);
            return result;
        }

        /// <summary>
        /// Builds a flat key/value bag of connection details for a device. Only OrgId and DeviceId
        /// are read from the argument, so device must be non-null.
        /// </summary>
        public DeviceProperties GetDeviceConnectionProperties(Device device)
        {


            var sp = new StoredProcedure
            {
                Name = "usp_device_connection_info",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("org_id", device.OrgId),
                    new SqlParameter("device_id", device.DeviceId)
                }
            };
            var result = new DeviceProperties { Properties = new Dictionary<string, object>() };
            var deviceIpAddressList = ExecuteStoredProcedure<DevicePinProperty>(sp);
            // The ipAddresses key is seeded with an empty array before any rows are examined, so
            // callers always find the key even when the procedure returns nothing.
            string[] deviceIpAddressArray = new string[] { };
            result.Properties.Add("ipAddresses", deviceIpAddressArray);

            // On zero rows the block is skipped and the seeded empty array stays in place. The
            // list itself must be non-null for Count to be read.
            if (deviceIpAddressList.Count > 0)
            {
                deviceIpAddressArray = deviceIpAddressList.Where(pp => pp.Key == "ip").Select(pp => pp.Value).ToArray();
                // The indexer replaces the seeded entry; calling Add here would throw, because the
                // key already exists.
                result.Properties["ipAddresses"] = deviceIpAddressArray;
                // Each remaining row becomes its own entry, so in the example above port maps to
                // 5000. Dictionary.Add throws ArgumentException if two non-ip rows share a key or
                // if one of them uses the key ipAddresses.
                deviceIpAddressList.Where(pp => pp.Key != "ip").ToList().ForEach(pp => { result.Properties.Add(pp.Key, pp.Value); });
            }
            return result;
        }

        /// <summary>
        /// Updates one property value on a node or a device, chosen by isDevice, and records
        /// lastUserUpdate with it. The rows the procedure returns are handed back as the result.
        /// </summary>
        public List<PropertiesModel> PutChildProperty(string orgId, string childId, int isDevice, PropertiesModel property, string lastUserUpdate)
        {

            var sp = new StoredProcedure
            {
                Name = "usp_module_property_update",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("owner_id", childId),
                    new SqlParameter("is_device", isDevice),
                    new SqlParameter("property_id", property.PropertyId),
                    new SqlParameter("property_value", property.PropertyValue),
                    new SqlParameter("last_user_update", lastUserUpdate)
                }
            };
            // A list of property names passed to the executor together with the procedure; only
            // PropertyId is named for this call.
            var modified = new List<string>()
            {
                "PropertyId"
            };
            var result = ExecuteStoredProcedure<PropertiesModel>(sp, modified);
            return result;
        }

        /// <summary>
        /// Bulk form of PutChildProperty. All properties travel in one procedure call as XML
        /// instead of one call each, and this call also sends orgId.
        /// </summary>
        public List<PropertiesModel> PutChildProperties(string orgId, string childId, int isDevice, List<PropertiesModel> properties, string lastUserUpdate)
        {
            // For two properties the document reads <Properties><Property property_id="a"
            // property_value="1" /><Property property_id="b" property_value="2" /></Properties>.
            // SetAttribute escapes quotes, ampersands and angle brackets, so the values need no
            // manual encoding.
            XmlDocument regDoc = new XmlDocument();
            XmlElement root = (XmlElement)regDoc.AppendChild(regDoc.CreateElement("Properties"));

            // An empty list still produces the root element on its own, so the procedure receives
            // a document with no Property children rather than an empty string.
            foreach (var property in properties)
            {
                XmlElement element = (XmlElement)root.AppendChild(regDoc.CreateElement("Property"));
                element.SetAttribute("property_id", property.PropertyId);
                element.SetAttribute("property_value", property.PropertyValue);
            }

            var sp = new StoredProcedure
            {
                Name = "usp_module_property_update_bulk",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("owner_id", childId),
                    new SqlParameter("is_device", isDevice),
                    new SqlParameter("last_user_update", lastUserUpdate),
                    new SqlParameter("properties_xml", regDoc.InnerXml)
                }
            };
            var result = ExecuteStoredProcedure<PropertiesModel>(sp);
            return result;
        }
        /// <summary>
        /// Returns one property of a node or device to its default, chosen by property id. Only
        /// PropertyId is read from the argument, and the same single-name list as PutChildProperty
        /// goes to the executor.
        /// </summary>
        public List<PropertiesModel> DeleteChildProperty(string orgId, string childId, int isDevice, PropertiesModel property)
        {

            var sp = new StoredProcedure
            {
                Name = "usp_module_property_return_to_default",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("owner_id", childId),
                    new SqlParameter("is_device", isDevice),
                    new SqlParameter("property_id", property.PropertyId)
                }
            };
            var modified = new List<string>()
            {
                "PropertyId"
            };
            var result = ExecuteStoredProcedure<PropertiesModel>(sp, modified);
            return result;
        }
        #endregion

        #region OrgUnit


        #region POST
        /// <summary>
        /// Inserts an organization unit built from the model's NodeId and name. The procedure's
        /// scalar result is returned to the caller as a string.
        /// </summary>
        public string PostOrgUnitInsert(string orgId, OrgUnitModel orgUnit)
        {

            var sp = new StoredProcedure
            {
                Name = "usp_orgunit_insert",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("node_id", orgUnit.NodeId),
                    new SqlParameter("orgunit_name", orgUnit.OrgUnitName)
                }
            };

            // The scalar is cast to string and returned unchanged.
            var result = (string)ExecuteScalarStoredProcedure(sp);
            return result;
        }


        #endregion
        #region GET
        /// <summary>
        /// Finds a unit by name within an organization, sending node.IsHub as is_hub, so node must
        /// be non-null as well as orgUnit.
        /// </summary>
        public OrgUnitModel GetOrgUnitByName(string orgId, OrgUnitModel orgUnit, NodesModel node)
        {

            var sp = new StoredProcedure
            {
                Name = "usp_orgunit_get_by_name",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("orgunit_name", orgUnit.OrgUnitName),
                    new SqlParameter("is_hub", node.IsHub)
                }
            };
            var result = ExecuteStoredProcedure<OrgUnitModel>(sp);

            // A null list yields null. An empty list also yields null through FirstOrDefault, and
            // when several rows match, only the first is kept.
            if (result == null)
            {
                return null;
            }
            var orgUnitFinal = result?.FirstOrDefault();

            return orgUnitFinal;
        }

        /// <summary>
        /// Looks up a unit by the model's NodeId alone and returns the first row, or null, by the
        /// same rules as GetOrgUnitByName.
        /// </summary>
        public OrgUnitModel GetOrgUnitById(string orgId, OrgUnitModel orgUnit)
        {

            var sp = new StoredProcedure
            {
                Name = "usp_orgunit_get_by_id",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("node_id", orgUnit.NodeId)
                }
            };
            var result = ExecuteStoredProcedure<OrgUnitModel>(sp);

            if (result == null)
            {
                return null;
            }
            var orgUnitFinal = result?.FirstOrDefault();

            return orgUnitFinal;
        }

        /// <summary>
        /// Returns every unit row the procedure lists for the organization, with no further
        /// filtering or ordering here.
        /// </summary>
        public List<OrgUnitModel> GetAllOrgUnit(string orgId)
        {

            var sp = new StoredProcedure
            {
                Name = "usp_orgunit_get_all",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                }
            };
            var result = ExecuteStoredProcedure<OrgUnitModel>(sp);
            return result;
        }
        #endregion

        #region PUT
        /// <summary>
        /// Renames the unit identified by NodeId to OrgUnitName.
        /// </summary>
        public bool UpdateOrgUnit(string orgId, OrgUnitModel orgUnit)
        {

            var sp = new StoredProcedure
            {
                Name = "usp_orgunit_update",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("node_id", orgUnit.NodeId),
                    new SqlParameter("orgunit_name", orgUnit.OrgUnitName)
                }
            };

            // Any positive scalar counts as success; zero or a negative value gives false.
            var result = (int)ExecuteScalarStoredProcedure(sp);
            return result > 0;
        }
        #endregion
        #region Delete
        /// <summary>
        /// Deletes the unit identified by the model's NodeId; only that field is read.
        /// </summary>
        public bool DeleteOrgUnit(OrgUnitModel orgUnit)
        {

            var sp = new StoredProcedure
            {
                Name = "usp_orgunit_delete",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("node_id", orgUnit.NodeId),
                }
            };

            // Uses the same positive-means-success rule as UpdateOrgUnit.
            var result = (int)ExecuteScalarStoredProcedure(sp);
            return result > 0;
        }


        #endregion
        #endregion

        #region Configuration
        /// <summary>
        /// Assigns a device to a unit by the unit's name rather than its id. It returns true only
        /// when the procedure's scalar is positive.
        /// </summary>
        public bool AssignDeviceOrgUnit(string orgId, string deviceId, string currentOu)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_device_assign_orgunit_name",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("device_id", deviceId),
                    new SqlParameter("orgunit_name", currentOu)
                }
            };
            var result = (int)ExecuteScalarStoredProcedure(sp);
            return result > 0;
        }

        /// <summary>
        /// Runs the configuration cache update procedure for one organization and reports success
        /// when the scalar is positive.
        /// </summary>
        public bool UpdateConfigurationCache(string orgId)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_configuration_cache_update",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                }
            };
            var result = (int)ExecuteScalarStoredProcedure(sp);
            return result > 0;
        }

        /// <summary>
        /// Returns the full version list through the configuration-specific executor rather than
        /// the generic typed one. The sort column, direction and query text are forwarded as given.
        /// </summary>
        public List<FullConfigurationsModel> GetFullVersions(string orgId, string language, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_version_get_full_list",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("language", language),
                    new SqlParameter("order_by_column", orderByColumn),
                    new SqlParameter("ascend", ascend),
                    new SqlParameter("query", query),
                    new SqlParameter("current_page", DBNull.Value),
                    new SqlParameter("page_size", DBNull.Value)
                }
            };

            var result = ExecuteConfigurationStoredProcedure(sp);
            return result;

        }

        /// <summary>
        /// Fetches one version by id and keeps the first row. With no rows it returns a freshly
        /// constructed FullConfigurationsModel rather than null, so a caller must inspect the
        /// fields to tell a missing version apart from a real one.
        /// </summary>
        public FullConfigurationsModel GetFullVersion(string orgId, string language, string configId)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_version_get_full_list_by_id",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("language", language),
                    new SqlParameter("version_id", configId)
                }
            };

            var result = ExecuteConfigurationStoredProcedure(sp);
            // Any() needs a non-null list; an empty one falls through to the default model below.
            if (result.Any())
            {
                return result[0];
            }
            
            return new FullConfigurationsModel();
        }


        #endregion

        #region Modules

        /// <summary>
        /// Returns a page of modules filtered by a numeric module type, with sort, query and paging
        /// values forwarded as the caller gives them.
        /// </summary>
        public PaginatedData<ModulesModel> GetModules(string orgId, int moduleType, string language, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            // For page_size, pageSize is boxed first and DBNull.Value is substituted when it has
            // no value, so a missing page size is sent explicitly as SQL NULL.
            var sp = new StoredProcedure
            {
                Name = "usp_module_get_list",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("module_type", moduleType),
                    new SqlParameter("order_by_column", orderByColumn),
                    new SqlParameter("ascend", ascend),
                    new SqlParameter("query", query),
                    new SqlParameter("current_page", currentPage),
                    new SqlParameter("page_size", (object)pageSize ?? DBNull.Value),
                    new SqlParameter("language", language)
                }
            };

            // The shared paginated executor wraps the rows in PaginatedData.
            var result = ExecutePaginatedStoredProcedure<ModulesModel>(sp);
            return result;
        }

        /// <summary>
        /// Sends the whole default-module set in one call. Two modules become
        /// &lt;Modules&gt;&lt;Module module_id="m1" is_client_module="1" /&gt;&lt;Module
        /// module_id="m2" is_client_module="0" /&gt;&lt;/Modules&gt;, with the boolean written as
        /// "1" or "0".
        /// </summary>
        public List<ModuleLinkModel> UpdateDefaultModulesList(List<ModulesModel> defaultModules)
        {
            XmlDocument regDoc = new XmlDocument();
            XmlElement root = (XmlElement)regDoc.AppendChild(regDoc.CreateElement("Modules"));

            foreach (var module in defaultModules)
            {
                XmlElement element = (XmlElement)root.AppendChild(regDoc.CreateElement("Module"));
                element.SetAttribute("module_id", module.ModuleId);
                element.SetAttribute("is_client_module", module.IsClientModule ? "1" : "0");
            }

            var sp = new StoredProcedure
            {
                Name = "usp_default_module_config_bulk",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("modules_xml", regDoc.InnerXml)
                }
            };
            var result = ExecuteStoredProcedure<ModuleLinkModel>(sp);
            return result;
        }

        /// <summary>
        /// The procedure takes no parameters, so an empty parameter list is supplied rather than
        /// leaving Parameters unset.
        /// </summary>
        public List<ModulesModel> GetDefaultModulesList()
        {
            var sp = new StoredProcedure
            {
                Name = "usp_default_module_config_get",
                Parameters = new List<System.Data.IDbDataParameter>()
            };

            var result = ExecuteStoredProcedure<ModulesModel>(sp);
            return result;
        }

        /// <summary>
        /// An overload that calls the same procedure name as the paginated GetModules but sends the
        /// module's four minimum-version parts in place of the paging and sorting values. It
        /// returns a plain list instead of PaginatedData.
        /// </summary>
        public List<ModulesModel> GetModules(string orgId, ModulesModel module)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_module_get_list",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("min_version_major", module.MinVersionMajor),
                    new SqlParameter("min_version_minor", module.MinVersionMinor),
                    new SqlParameter("min_version_build", module.MinVersionBuild),
                    new SqlParameter("min_version_revision", module.MinVersionRevision)
                }
            };
            // These seventeen ModulesModel property names are given to the executor together with
            // the procedure for this call.
            var modified = new List<string>()
            {
                "BsonId", "ModuleId", "Version", "ModuleName", "IsCore", "MinVersionMajor", "MinVersionMinor", "MinVersionBuild", "MinVersionRevision", "MinVersionMajRevision", "MinVersionMinRevision", "ModuleVersionMajor", "ModuleVersionMinor", "ModuleVersionBuild", "ModuleVersionRevision", "ModuleVersionMajRevision", "ModuleVersionMinRevision"
            };
            var result = ExecuteStoredProcedure<ModulesModel>(sp, modified);
            return result;
        }

        /// <summary>
        /// Stricter than the other scalar checks: only a result of exactly 1 counts as success, so
        /// both 0 and 2 give false.
        /// </summary>
        public bool DeleteModule(string orgId, string moduleId)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_module_delete",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("module_id", moduleId)
                }
            };

            var result = (int)ExecuteScalarStoredProcedure(sp);
            return result == 1;
        }
        #endregion

        #region Hub
        /// <summary>
        /// Returns the modules linked to a unit, looked up by unit name, with isHub sent as an int
        /// flag.
        /// </summary>
        public List<Model.Module> GetModuleListByOrgUnit(string orgId, string orgunitName, int isHub)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_module_get_by_orgunit",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("orgunit_name", orgunitName),
                    new SqlParameter("is_hub", isHub)
                }
            };
            var result = ExecuteStoredProcedure<Model.Module>(sp);
            return result;
        }


        /// <summary>
        /// When the caller omits language, "en" is sent.
        /// </summary>
        public List<PropertiesModel> GetModulePropertiesByModuleId(string orgId, string moduleId, string language = "en")
        {
            var sp = new StoredProcedure
            {
                Name = "usp_module_properties_get_by_module_id",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("module_id", moduleId),
                    new SqlParameter("language", language)
                }
            };

            var result = ExecuteStoredProcedure<PropertiesModel>(sp);
            return result;
        }


        /// <summary>
        /// Returns module property rows for a unit by name, using the same three parameters as
        /// GetModuleListByOrgUnit but a different procedure and row type.
        /// </summary>
        public List<ModuleProperty> GetModulePropertiesByOrgUnit(string orgId, string orgunitName, int isHub)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_module_properties_get_by_orgunit",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("orgunit_name", orgunitName),
                    new SqlParameter("is_hub", isHub)
                }
            };
            var result = ExecuteStoredProcedure<ModuleProperty>(sp);
            return result;
        }
        #endregion

        #region Users and Roles

        /// <summary>
        /// Looks up a user by email and returns the first row, or null when none matches. The
        /// returned list must be non-null for Count to be read.
        /// </summary>
        public User GetUser(string email)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_user_get_by_email",
                Parameters = new List<System.Data.IDbDataParameter>
                {
                    new SqlParameter("email", email)
                }
            };
            var users = ExecuteStoredProcedure<User>(sp);
            return users.Count > 0 ? users[0] : null;
        }

        /// <summary>
        /// Returns a page of users for an organization; paging, sorting, query and language values
        /// are forwarded unchanged.
        /// </summary>
        public PaginatedData<User> GetUsersList(string orgId, string language, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_user_get_list",
                Parameters = new List<System.Data.IDbDataParameter>()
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

            var result = ExecutePaginatedStoredProcedure<User>(sp);
            return result;
        }

        /// <summary>
        /// Returns the roles attached to one user id as the procedure lists them.
        /// </summary>
        public List<Role> GetUserRoles(Guid userId)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_users_get_role_list",
                Parameters = new List<System.Data.IDbDataParameter>
                {
                    new SqlParameter("user_id", userId),
                }
            };
            var roles = ExecuteStoredProcedure<Role>(sp);

            return roles;
        }

        /// <summary>
        /// Asynchronous twin of GetUserRoles. It uses the same procedure and parameter but awaits
        /// the asynchronous executor instead of blocking the caller.
        /// </summary>
        public async System.Threading.Tasks.Task<List<Role>> GetUserRolesAsync(Guid userId)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_users_get_role_list",
                Parameters = new List<System.Data.IDbDataParameter>
                {
                    new SqlParameter("user_id", userId),
                }
            };
            var roles = await ExecuteStoredProcedureAsync<Role>(sp);
            
            return roles;
        }

        /// <summary>
        /// Writes every listed user field in one call, including Password exactly as the model
        /// holds it. Any field left at its default on the model is sent as that default.
        /// </summary>
        public bool UpdateUser(User user)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_user_update",
                Parameters = new List<System.Data.IDbDataParameter>
                {
                    new SqlParameter("user_id", user.Id),
                    new SqlParameter("user_name", user.UserName),
                    new SqlParameter("email", user.Email),
                    new SqlParameter("email_confirmed", user.EmailConfirmed),
                    new SqlParameter("phone_number", user.PhoneNumber),
                    new SqlParameter("phone_number_confirmed", user.PhoneNumberConfirmed),
                    new SqlParameter("lock_status", user.LockStatus),
                    new SqlParameter("need_reset", user.NeedReset),
                    new SqlParameter("password", user.Password)
                }
            };
            // The scalar is cast to int, and any positive value means success.
            return (int)ExecuteScalarStoredProcedure(sp) > 0;
        }

        /// <summary>
        /// Deletes a single user by id; a positive scalar means success.
        /// </summary>
        public bool RemoveUser(Guid id)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_user_delete",
                Parameters = new List<System.Data.IDbDataParameter>
                {
                    new SqlParameter("user_id", id)
                }
            };
            return (int)ExecuteScalarStoredProcedure(sp) > 0;
        }

        /// <summary>
        /// Bulk delete: builds &lt;Users&gt;&lt;User user_id="..." /&gt;&lt;/Users&gt; from each
        /// user's Id and returns the rows the procedure yields, mapped to User. An empty list sends
        /// only the root element.
        /// </summary>
        public List<User> RemoveUserBulk(string orgId, List<User> users)
        {
            XmlDocument regDoc = new XmlDocument();
            XmlElement root = (XmlElement)regDoc.AppendChild(regDoc.CreateElement("Users"));

            foreach (var user in users)
            {
                XmlElement element = (XmlElement)root.AppendChild(regDoc.CreateElement("User"));
                element.SetAttribute("user_id", user.Id);
            }

            var sp = new StoredProcedure
            {
                Name = "usp_user_bulk_delete",
                Parameters = new List<System.Data.IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("users_xml", regDoc.InnerXml)
                }
            };
            var result = ExecuteStoredProcedure<User>(sp);
            return result;
        }

        /// <summary>
        /// Sets a user's role to the given role id; a positive scalar means success.
        /// </summary>
        public bool UpdateUserRole(Guid userId, Guid roleId)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_user_role_update",
                Parameters = new List<System.Data.IDbDataParameter>
                {
                    new SqlParameter("user_id", userId),
                    new SqlParameter("role_id", roleId)
                }
            };
            return (int)ExecuteScalarStoredProcedure(sp) > 0;
        }

        /// <summary>
        /// Sets or clears a user's need_reset flag; a positive scalar means success.
        /// </summary>
        public bool ModifyResetFlag(Guid userId, bool resetflag)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_user_modify_reset_flag",
                Parameters = new List<System.Data.IDbDataParameter>
                {
                    new SqlParameter("user_id", userId),
                    new SqlParameter("need_reset", resetflag)
                }
            };
            return (int)ExecuteScalarStoredProcedure(sp) > 0;
        }

        /// <summary>
        /// Returns the procedure's integer scalar for this email unchanged, with no conversion or
        /// bounds applied.
        /// </summary>
        public int GetMinutesLockedFromUser(string email)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_user_get_minutes_locked",
                Parameters = new List<System.Data.IDbDataParameter>
                {
                    new SqlParameter("email", email)
                }
            };
            return (int)ExecuteScalarStoredProcedure(sp);
        }

        /// <summary>
        /// Returns true when the scalar for this email and permission key is positive.
        /// </summary>
        public bool ValidatePermission(string email, string permission)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_user_validate_permission",
                Parameters = new List<System.Data.IDbDataParameter>
                {
                    new SqlParameter("email", email),
                    new SqlParameter("permission_key", permission)
                }
            };
            return (int)ExecuteScalarStoredProcedure(sp) > 0;
        }

        /// <summary>
        /// Unlike ValidatePermission, this hands back the raw integer, and callers decide what each
        /// value means.
        /// </summary>
        public int ValidatePermissionExists(string name)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_permission_is_valid",
                Parameters = new List<System.Data.IDbDataParameter>
                {
                    new SqlParameter("permission_key", name),
                }
            };

            var result = (int)ExecuteScalarStoredProcedure(sp);
            return result;
        }

        /// <summary>
        /// Lists permission rows for a role in an organization, forwarding the language code.
        /// </summary>
        public List<Permission> GetPermissionsList(string orgId, string roleId, string language)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_role_get_permissions",
                Parameters = new List<System.Data.IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("role_id", roleId),
                    new SqlParameter("language", language)
                }
            };
            var roles = ExecuteStoredProcedure<Permission>(sp);

            return roles;
        }

        /// <summary>
        /// Inserts a user-role link. Success requires a scalar of exactly 1, the same rule as
        /// DeleteModule.
        /// </summary>
        public bool AddUserToRole(string orgId, string userId, string roleName)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_user_role_insert",
                Parameters = new List<System.Data.IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("user_id", userId),
                    new SqlParameter("role_id", roleName),
                }
            };

            var result = (int)ExecuteScalarStoredProcedure(sp);
            return result == 1;
        }

        /// <summary>
        /// Asynchronous twin of AddUserToRole. It awaits the scalar before casting it, then applies
        /// the same exactly-one rule.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> AddUserToRoleAsync(string orgId, string userId, string roleName)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_user_role_insert",
                Parameters = new List<System.Data.IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("user_id", userId),
                    new SqlParameter("role_id", roleName),
                }
            };

            var result = (int)await ExecuteScalarStoredProcedureAsync(sp);
            return result == 1;
        }

        #endregion
    }
}
