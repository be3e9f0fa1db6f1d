using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Intel.Alrovel.Server.Manifest;
using Intel.Alrovel.Server.Model;
using MySql.Data.MySqlClient;

namespace Intel.Alrovel.Server.DA
{
    /// <summary>
    /// The IDataAccess and IData members that the other parts of MySqlDataAccess lacked, in their
    /// form: each calls the procedure of the same name as SqlDataAccess, with "_"-prefixed parameters.
    /// </summary>
    public partial class MySqlDataAccess
    {
        /// <summary>
        /// Runs a procedure on the caller's open connection, inside its transaction, and maps the rows.
        /// </summary>
        private List<T> ExecuteStoredProcedure<T>(StoredProcedure storedProcedure, MySqlConnection mySqlConnection, MySqlTransaction mySqlTransaction)
        {
            using (var command = new MySqlCommand(storedProcedure.Name))
            {
                command.Transaction = mySqlTransaction;
                command.CommandType = CommandType.StoredProcedure;
                command.Connection = mySqlConnection;
                if (storedProcedure.Parameters != null)
                {
                    foreach (MySqlParameter parameter in storedProcedure.Parameters)
                    {
                        command.Parameters.Add(parameter);
                    }
                }
                using (var reader = command.ExecuteReader())
                {
                    return DataReaderMapper.Map<T>(reader);
                }
            }
        }

        public string ActivateCloudSubscription(AlrovelCloudSubscription currentSubscription)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_subscription_activate",
                Parameters = new List<IDbDataParameter>{
                    new MySqlParameter("_org_id", currentSubscription.OrgId),
                    new MySqlParameter("_activation_id", currentSubscription.ActivationId),
                }
            };
            return Convert.ToString(ExecuteScalarStoredProcedure(sp));
        }

        public bool AddUserToRole(string orgId, string userId, string roleName)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_user_role_insert",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_user_id", userId),
                    new MySqlParameter("_role_id", roleName),
                }
            };
            var result = Convert.ToInt32(ExecuteScalarStoredProcedure(sp));
            return result == 1;
        }

        public async Task<bool> AddUserToRoleAsync(string orgId, string userId, string roleName)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_user_role_insert",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_user_id", userId),
                    new MySqlParameter("_role_id", roleName),
                }
            };
            var result = Convert.ToInt32(await ExecuteScalarStoredProcedureAsync(sp));
            return result == 1;
        }

        public int ApproveUnapprovedManifestByManifestId(string orgId,
                                                         string manifestId)
        {
            var sp = new StoredProcedure()
            {
                Name = "usp_unapproved_manifest_approve_by_manifest_id",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_manifest_id", manifestId)
                }
            };
            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp));
        }

        public long ArchiveTerminatedDevices()
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_maintenance_archive_terminated_device",
                Parameters = new List<IDbDataParameter>()
            };
            return Convert.ToInt64(ExecuteScalarStoredProcedure(sp));
        }

        public HealthDB CheckDbRead(string instance)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_health_check_db_read",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_instance", instance)
                }
            };
            return ExecuteStoredProcedure<HealthDB>(sp).First();
        }

        public HealthDB CheckDbWrite(string instance)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_health_check_db_write",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_instance", instance)
                }
            };
            return ExecuteStoredProcedure<HealthDB>(sp).First();
        }

        public bool CreateOrg(Guid id, string name, string description, string hubConfigName, string clientConfigName, bool isFreeTrialAvailable)
        {
            var sp = new StoredProcedure { Name = "usp_org_create" };
            var spLoadAllModulesForHub = new StoredProcedure { Name = "usp_default_module_initial_set" };
            var spVersionCreateForHub = new StoredProcedure { Name = "usp_version_insert" };
            var spVersionCreateForClient = new StoredProcedure { Name = "usp_version_insert" };
            var spVersionAssignmentHub = new StoredProcedure { Name = "usp_module_bulk_assign_version" };
            var spVersionAssignmentClient = new StoredProcedure { Name = "usp_module_bulk_assign_version" };
            var spNodeGetAll = new StoredProcedure { Name = "usp_tree_get_all" };
            var spDefaultVersionHubAssign = new StoredProcedure { Name = "usp_version_assign" };
            var spDefaultVersionClientAssign = new StoredProcedure { Name = "usp_version_assign" };
            using (var conn = new MySqlConnection(ConnectionString))
            {
                conn.Open();
                var trx = conn.BeginTransaction();
                try
                {
                    sp.Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_id", id),
                    new MySqlParameter("_name", name),
                    new MySqlParameter("_description", description),
                    new MySqlParameter("_is_free_trial_available", isFreeTrialAvailable)
                };
                    var orgId = Convert.ToString(ExecuteScalarStoredProcedure(sp, conn, trx));
                    if (string.IsNullOrEmpty(orgId))
                    {
                        trx.Rollback(); return false;
                    }
                    spLoadAllModulesForHub.Parameters = new List<IDbDataParameter> { new MySqlParameter("_org_id", orgId) };
                    var hubModules = ExecuteStoredProcedure<FullModuleModel>(spLoadAllModulesForHub, conn, trx);
                    var versionIdHubConfig = "";
                    var versionIdClientConfig = "";
                    if (hubModules.Count > 0)
                    {
                        var listHubModuleIds = new XmlDocument();
                        var rootHubModuleList = (XmlElement)listHubModuleIds.AppendChild(listHubModuleIds.CreateElement("Modules"));
                        var listClientModuleIds = new XmlDocument();
                        var rootClientModuleList = (XmlElement)listClientModuleIds.AppendChild(listClientModuleIds.CreateElement("Modules"));
                        foreach (var m in hubModules)
                        {
                            if (m.IsClientModule == false)
                            {
                                var moduleIdHubNode = (XmlElement)rootHubModuleList.AppendChild(listHubModuleIds.CreateElement("Module"));
                                moduleIdHubNode.SetAttribute("module_id", m.ModuleId);
                            }
                            else
                            {
                                var moduleIdClientNode = (XmlElement)rootClientModuleList.AppendChild(listClientModuleIds.CreateElement("Module"));
                                moduleIdClientNode.SetAttribute("module_id", m.ModuleId);
                            }
                        }
                        if (rootHubModuleList.ChildNodes.Count > 0)
                        {
                            spVersionCreateForHub.Parameters = new List<IDbDataParameter>
                            {
                                new MySqlParameter("_org_id", orgId),
                                new MySqlParameter("_version_name", hubConfigName),
                                new MySqlParameter("_is_hub", "1")
                            };
                            versionIdHubConfig = Convert.ToString(ExecuteScalarStoredProcedure(spVersionCreateForHub, conn, trx));
                            spVersionAssignmentHub.Parameters = new List<IDbDataParameter>
                            {
                                new MySqlParameter("_org_id", orgId),
                                new MySqlParameter("_version_id", versionIdHubConfig),
                                new MySqlParameter("_modules_xml", listHubModuleIds.InnerXml)
                            };
                            ExecuteScalarStoredProcedure(spVersionAssignmentHub, conn, trx);
                        }
                        if (rootClientModuleList.ChildNodes.Count > 0)
                        {
                            spVersionCreateForClient.Parameters = new List<IDbDataParameter>
                            {
                                new MySqlParameter("_org_id", orgId),
                                new MySqlParameter("_version_name", clientConfigName),
                                new MySqlParameter("_is_hub", "0")
                            };
                            versionIdClientConfig = Convert.ToString(ExecuteScalarStoredProcedure(spVersionCreateForClient, conn, trx));
                            spVersionAssignmentClient.Parameters = new List<IDbDataParameter>
                            {
                                new MySqlParameter("_org_id", orgId),
                                new MySqlParameter("_version_id", versionIdClientConfig),
                                new MySqlParameter("_modules_xml", listClientModuleIds.InnerXml)
                            };
                            ExecuteScalarStoredProcedure(spVersionAssignmentClient, conn, trx);
                        }
                        spNodeGetAll.Parameters = new List<IDbDataParameter>
                        {
                            new MySqlParameter("_org_id", orgId)
                        };
                        var result = ExecuteStoredProcedure<TreeChildrenModel>(spNodeGetAll, conn, trx);
                        var hubRoot = result.Where(a => a.ParentId == null && a.Type == "node" && a.IsHub == 1).ElementAt(0).Id;
                        if (!string.IsNullOrEmpty(versionIdHubConfig) && !string.IsNullOrEmpty(hubRoot))
                        {
                            spDefaultVersionHubAssign.Parameters = new List<IDbDataParameter>
                            {
                                new MySqlParameter("_org_id", orgId),
                                new MySqlParameter("_node_id", hubRoot),
                                new MySqlParameter("_version_id", versionIdHubConfig)
                            };
                            ExecuteStoredProcedure<ConfigurationsModel>(spDefaultVersionHubAssign, conn, trx);
                        }
                        var clientRoot = result.Where(a => a.ParentId == null && a.Type == "node" && a.IsHub == 0).ElementAt(0).Id;
                        if (!string.IsNullOrEmpty(versionIdClientConfig) && !string.IsNullOrEmpty(clientRoot))
                        {
                            spDefaultVersionClientAssign.Parameters = new List<IDbDataParameter>
                            {
                                new MySqlParameter("_org_id", orgId),
                                new MySqlParameter("_node_id", clientRoot),
                                new MySqlParameter("_version_id", versionIdClientConfig)
                            };
                            ExecuteStoredProcedure<ConfigurationsModel>(spDefaultVersionClientAssign, conn, trx);
                        }
                    }
                    trx.Commit();
                    conn.Close();
                }
                catch (Exception)
                {
                    trx.Rollback();
                    return false;
                }
            }
            return true;
        }

        public bool DeleteConfiguration(string orgId, string versionId)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_version_delete",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId), 
                    new MySqlParameter("_version_id", versionId)
                }
            };
            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp)) > 0;
        }

        public bool DeleteModule(string orgId, string moduleId)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_module_delete",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_module_id", moduleId)
                }
            };
            var result = Convert.ToInt32(ExecuteScalarStoredProcedure(sp));
            return result == 1;
        }

        public bool DeleteOrg(string id)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_org_delete",
                Parameters = new List<IDbDataParameter>
                    {
                        new MySqlParameter("_id", id)
                    }
            };
            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp)) > 0;
        }

        public List<UnapprovedModule> GetAllUnapprovedModules(string orgId,
                                                              string language)
        {
            var sp = new StoredProcedure()
            {
                Name = "usp_unapproved_manifest_get_all",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_language", language)
                }
            };
            return ExecuteStoredProcedure<UnapprovedModule>(sp);
        }

        public PaginatedData<AlrovelCloudSubscription> GetCloudSubscriptionsExpired(string orderByColumn = null, bool? ascend = null,
            string query = null, int? currentPage = null, int? pageSize = null)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_subscription_get_expired_but_not_terminated",
                Parameters = new List<IDbDataParameter>()
            };
            return ExecutePaginatedStoredProcedure<AlrovelCloudSubscription>(sp);
        }

        public PaginatedData<AlrovelCloudSubscription> GetCloudSubscriptionsTerminated(bool? hasBeenNotified = null)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_subscription_get_terminated",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_has_been_notified",hasBeenNotified)
                }
            };
            return ExecutePaginatedStoredProcedure<AlrovelCloudSubscription>(sp);
        }

        public IDataAccess GetDbDataAccess()
        {
            return this;
        }

        public ModulesModel GetDefaultModuleById(
            string moduleId,
            string language)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_default_module_get_by_id",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_module_id", moduleId),
                    new MySqlParameter("_language", language)
                }
            };
            var modulesDetails = ExecuteStoredProcedure<ModulesModel>(sp);
            if (modulesDetails.Count > 0)
                return modulesDetails[0];
            return new ModulesModel();
        }

        public List<ModulesModel> GetDefaultModuleDetails(Guid moduleId, string versionName)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_default_module_get_details",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_alrovel_module_id", moduleId.ToString()),
                    new MySqlParameter("_version", versionName)
                }
            };
            return ExecuteStoredProcedure<ModulesModel>(sp);
        }

        public List<ModulesModel> GetDefaultModulesList()
        {
            var sp = new StoredProcedure
            {
                Name = "usp_default_module_config_get",
                Parameters = new List<IDbDataParameter>()
            };
            var result = ExecuteStoredProcedure<ModulesModel>(sp);
            return result;
        }

        public DeviceProperties GetDeviceConnectionProperties(Device device)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_device_connection_info",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", device.OrgId),
                    new MySqlParameter("_device_id", device.DeviceId)
                }
            };
            var result = new DeviceProperties { Properties = new Dictionary<string, object>() };
            var deviceIpAddressList = ExecuteStoredProcedure<DevicePinProperty>(sp);
            string[] deviceIpAddressArray = new string[] { };
            result.Properties.Add("ipAddresses", deviceIpAddressArray);
            if (deviceIpAddressList.Count > 0)
            {
                deviceIpAddressArray = deviceIpAddressList.Where(pp => pp.Key == "ip").Select(pp => pp.Value).ToArray();
                result.Properties["ipAddresses"] = deviceIpAddressArray;
                deviceIpAddressList.Where(pp => pp.Key != "ip").ToList().ForEach(pp => { result.Properties.Add(pp.Key, pp.Value); });
            }
            return result;
        }

        public List<GlobalPropertyModel> GetGlobalProperties()
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_global_property_get_list",
                Parameters = new List<IDbDataParameter>
                {
                }
            };
            return ExecuteStoredProcedure<GlobalPropertyModel>(sp);
        }

        public GlobalPropertyModel GetGlobalPropertyByKey(string key)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_global_property_get_by_key",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_property_key",key)
                }
            };
            var properties = ExecuteStoredProcedure<GlobalPropertyModel>(sp);
            if (properties.Count <= 0)
            {
                return new GlobalPropertyModel
                {
                };
            }
            return properties[0];
        }

        public string GetLastUpdateDateTime(string orgId,
                                            string longToken,
                                            string orgunitName,
                                            int isHub)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_config_get_last_update_datetime",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_long_token", longToken),
                    new MySqlParameter("_orgunit_name", orgunitName),
                    new MySqlParameter("_is_hub", isHub)
                }
            };
            var longUpdateTime = this.ExecuteScalarStoredProcedure(sp);
            if (longUpdateTime != null && longUpdateTime != DBNull.Value)
                return Convert.ToInt64(longUpdateTime).ToString();
            return null;
        }

        public ModulesModel GetModuleById(string orgId, 
                                          string moduleId,
                                          string language)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_module_get_by_id",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id",orgId),
                    new MySqlParameter("_module_id", moduleId),
                    new MySqlParameter("_language", language)
                }
            };
            var modulesDetails = ExecuteStoredProcedure<ModulesModel>(sp);
            if (modulesDetails.Count > 0)
                return modulesDetails[0];
            return new ModulesModel();
        }

        public List<ModulesModel> GetModuleDetails(string orgId, Guid moduleId, string versionName)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_module_get_details",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId), 
                    new MySqlParameter("_alrovel_module_id", moduleId.ToString()),
                    new MySqlParameter("_version", versionName)
                }
            };
            return ExecuteStoredProcedure<ModulesModel>(sp);
        }

        public List<Module> GetModuleListByConfigurationId(string orgId,
                                                     string configurationId)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_module_get_list_by_configuration_id",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_configuration_id", configurationId)
                }
            };
            return ExecuteStoredProcedure<Module>(sp);
        }

        public List<Module> GetModuleListByLongToken(string orgId,
                                                     string longToken)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_module_get_list_by_long_token",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_long_token", longToken)
                }
            };
            return ExecuteStoredProcedure<Module>(sp);
        }

        public List<Model.Module> GetModuleListByOrgUnit(string orgId, string orgunitName, int isHub)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_module_get_by_orgunit",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_orgunit_name", orgunitName),
                    new MySqlParameter("_is_hub", isHub)
                }
            };
            var result = ExecuteStoredProcedure<Model.Module>(sp);
            return result;
        }

        public List<ModuleProperty> GetModulePropertiesByLongToken(string orgId,
                                                                   string longToken)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_module_properties_get_by_long_token",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_long_token", longToken)
                }
            };
            return ExecuteStoredProcedure<ModuleProperty>(sp);
        }

        public List<PropertiesModel> GetModulePropertiesByModuleId(string orgId, string moduleId, string language = "en")
        {
            var sp = new StoredProcedure
            {
                Name = "usp_module_properties_get_by_module_id",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_module_id", moduleId),
                    new MySqlParameter("_language", language)
                }
            };
            var result = ExecuteStoredProcedure<PropertiesModel>(sp);
            return result;
        }

        public List<ModuleProperty> GetModulePropertiesByOrgUnit(string orgId, string orgunitName, int isHub)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_module_properties_get_by_orgunit",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_orgunit_name", orgunitName),
                    new MySqlParameter("_is_hub", isHub)
                }
            };
            var result = ExecuteStoredProcedure<ModuleProperty>(sp);
            return result;
        }

        public List<ModulesModel> GetModules(string orgId, ModulesModel module)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_module_get_list",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_min_version_major", module.MinVersionMajor),
                    new MySqlParameter("_min_version_minor", module.MinVersionMinor),
                    new MySqlParameter("_min_version_build", module.MinVersionBuild),
                    new MySqlParameter("_min_version_revision", module.MinVersionRevision)
                }
            };
            var modified = new List<string>()
            {
                "BsonId", "ModuleId", "Version", "ModuleName", "IsCore", "MinVersionMajor", "MinVersionMinor", "MinVersionBuild", "MinVersionRevision", "MinVersionMajRevision", "MinVersionMinRevision", "ModuleVersionMajor", "ModuleVersionMinor", "ModuleVersionBuild", "ModuleVersionRevision", "ModuleVersionMajRevision", "ModuleVersionMinRevision"
            };
            var result = ExecuteStoredProcedure<ModulesModel>(sp, modified);
            return result;
        }

        public PaginatedData<ModulesModel> GetModules(string orgId, int moduleType, string language, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_module_get_list",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_module_type", moduleType),
                    new MySqlParameter("_order_by_column", orderByColumn),
                    new MySqlParameter("_ascend", ascend),
                    new MySqlParameter("_query", query),
                    new MySqlParameter("_current_page", currentPage),
                    new MySqlParameter("_page_size", (object)pageSize ?? DBNull.Value),
                    new MySqlParameter("_language", language)
                }
            };
            var result = ExecutePaginatedStoredProcedure<ModulesModel>(sp);
            return result;
        }

        public List<NotificationModel> GetNotificationList(string lang, bool active)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_notifications_get_list_by_active",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_lang",lang),
                    new MySqlParameter("_active",active)
                }
            };
            return ExecuteStoredProcedure<NotificationModel>(sp);
        }

        public PaginatedData<Org> GetOrgs(string userId, string orderByColumn = null, Boolean? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_org_get_list",
                Parameters = new List<IDbDataParameter>
                    {
                        new MySqlParameter("_user_id", userId),
                        new MySqlParameter("_order_by_column", orderByColumn),
                        new MySqlParameter("_ascend", ascend),
                        new MySqlParameter("_query", query),
                        new MySqlParameter("_current_page", currentPage),
                        new MySqlParameter("_page_size", pageSize)
                    }
            };
            return ExecutePaginatedStoredProcedure<Org>(storedProcedure);
        }

        public async Task<PaginatedData<Org>> GetOrgsAsync(string userId, string orderByColumn = null, Boolean? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_org_get_list",
                Parameters = new List<IDbDataParameter>
                    {
                        new MySqlParameter("_user_id", userId),
                        new MySqlParameter("_order_by_column", orderByColumn),
                        new MySqlParameter("_ascend", ascend),
                        new MySqlParameter("_query", query),
                        new MySqlParameter("_current_page", currentPage),
                        new MySqlParameter("_page_size", pageSize)
                    }
            };
            return await ExecutePaginatedStoredProcedureAsync<Org>(storedProcedure);
        }

        public List<Permission> GetPermissionsList(string orgId, string roleId, string language)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_role_get_permissions",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_role_id", roleId),
                    new MySqlParameter("_language", language)
                }
            };
            var roles = ExecuteStoredProcedure<Permission>(sp);
            return roles;
        }

        public AlrovelCloudSubscription GetSubscriptionByActivationId(AlrovelCloudSubscription subscriptionModel)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_subscription_get_by_activation_id",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_activation_id",subscriptionModel.ActivationId)
                }
            };
            var cloudSubscriptions = ExecuteStoredProcedure<AlrovelCloudSubscription>(sp, new List<string>());
            if (cloudSubscriptions.Count <= 0)
            {
                return null;
            }
            return cloudSubscriptions[0];
        }

        public PaginatedData<AlrovelCloudSubscription> GetSubscriptionByOrgId(Guid orgId, string orderByColumn, bool? ascend, string query, int? currentPage, int? pageSize)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_subscription_get_by_org_id",
                Parameters = new List<IDbDataParameter>{
                    new MySqlParameter("_org_id",orgId),
                    new MySqlParameter("_order_by_column", orderByColumn),
                    new MySqlParameter("_ascend",ascend),
                    new MySqlParameter("_query",query),
                    new MySqlParameter("_current_page",currentPage),
                    new MySqlParameter("_page_size",pageSize)
                }
            };
            return ExecutePaginatedStoredProcedure<AlrovelCloudSubscription>(sp);
        }

        public AlrovelCloudSubscription GetSubscriptionId(Guid subscriptionId)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_subscription_get_by_subscription_id",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_subscription_id",subscriptionId)
                }
            };
            var cloudSubscriptions = ExecuteStoredProcedure<AlrovelCloudSubscription>(sp, new List<string>());
            if (cloudSubscriptions.Count <= 0)
            {
                return null;
            }
            return cloudSubscriptions[0];
        }

        public AlrovelCloudSubscriptionQuantity GetSubscriptionQuantityByOrg(AlrovelCloudSubscription subscriptionModel, bool isPeerToPeerPinRequest)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_subscription_quantity",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id",subscriptionModel.OrgId),
                    new MySqlParameter("_is_p2p_pin_request",isPeerToPeerPinRequest)
                }
            };
            var cloudSubscriptions = ExecuteStoredProcedure<AlrovelCloudSubscriptionQuantity>(sp, new List<string>());
            if (cloudSubscriptions.Count <= 0)
            {
                return null;
            }
            return cloudSubscriptions[0];
        }

        public UnapprovedManifest GetUnapprovedManifestInfoById(string orgId,
                                                                string manifestId)
        {
            var sp = new StoredProcedure()
            {
                Name = "usp_unapproved_manifest_get_by_id",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_manifest_id", manifestId)
                }
            };
            return ExecuteStoredProcedure<UnapprovedManifest>(sp).First();
        }

        public List<ModulesModel> GetUnapprovedModulesByManifestId(string orgId,
                                                                   string manifestId)
        {
            var sp = new StoredProcedure()
            {
                Name = "usp_unapproved_manifest_get_by_manifest_id",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_manifest_id", manifestId)
                }
            };
            return ExecuteStoredProcedure<ModulesModel>(sp);
        }

        public List<Model.User> GetUserListByRole(string orgId, string roleId, string language)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_role_get_users_list",
                Parameters = new List<IDbDataParameter>()                
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_role_id", roleId),
                    new MySqlParameter("_language", language)
                }
            };
            return ExecuteStoredProcedure<Model.User>(sp);
        }

        public async Task<List<Model.User>> GetUserListByRoleAsync(string orgId, string roleId, string language)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_role_get_users_list",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_role_id", roleId),
                    new MySqlParameter("_language", language)
                }
            };
            return await ExecuteStoredProcedureAsync<Model.User>(sp);
        }

        public List<Role> GetUserRoles(Guid userId)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_users_get_role_list",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_user_id", userId),
                }
            };
            var roles = ExecuteStoredProcedure<Role>(sp);
            return roles;
        }

        public async Task<List<Role>> GetUserRolesAsync(Guid userId)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_users_get_role_list",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_user_id", userId),
                }
            };
            var roles = await ExecuteStoredProcedureAsync<Role>(sp);
            return roles;
        }

        public PaginatedData<User> GetUsersList(string orgId, string language, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_user_get_list",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),                    
                    new MySqlParameter("_order_by_column", orderByColumn),
                    new MySqlParameter("_ascend", ascend),
                    new MySqlParameter("_query", query),
                    new MySqlParameter("_current_page", currentPage),
                    new MySqlParameter("_page_size", pageSize),
                    new MySqlParameter("_language", language)
                }
            };
            var result = ExecutePaginatedStoredProcedure<User>(sp);
            return result;
        }

        public ConfigurationsModel GetVersionDetails(string orgId,
                                                     string versionId,
                                                     string language)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_version_get_details",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId), 
                    new MySqlParameter("_version_id", versionId), 
                    new MySqlParameter("_language", language)
                }
            };
            var configurationsModel = ExecuteStoredProcedure<ConfigurationsModel>(sp);
            if (configurationsModel.Count > 0)
                return configurationsModel[0];
            return new ConfigurationsModel();
        }

        public Guid InsertDeviceEvents(Guid orgId, string token, string session,
            string source, string id,
            long startTimestamp, long endTimestamp,
            DeviceType deviceType)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_device_event_insert",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_token", token),
                    new MySqlParameter("_session", session),
                    new MySqlParameter("_source", source),
                    new MySqlParameter("_id", id),
                    new MySqlParameter("_start", startTimestamp),
                    new MySqlParameter("_end", endTimestamp),
                    new MySqlParameter("_device_type", deviceType)
                }
            };
            var eventId = new Guid(Convert.ToString(ExecuteScalarStoredProcedure(sp)));
            return eventId;
        }

        public List<ModuleLinkModel> PostModuleBulkAssignVersion(
            string orgId, 
            string versionId,
            List<FullModuleModel> modules)
        {
            var document = new XmlDocument();
            var root = (XmlElement)document.AppendChild(document.CreateElement("Modules"));
            foreach (FullModuleModel item in modules)
            {
                var module = root.AppendChild(document.CreateElement("Module"));
                ((XmlElement)module).SetAttribute("module_id", item.ModuleId);
            }
            var sp = new StoredProcedure()
            {
                Name = "usp_module_bulk_assign_version",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId), 
                    new MySqlParameter("_version_id", versionId),
                    new MySqlParameter("_modules_xml",document.InnerXml),
                }
            };
            return ExecuteStoredProcedure<ModuleLinkModel>(sp);
        }

        public List<ModulesModel> PostModuleInsert(string orgId,
                                                   ModulesModel module,
                                                   string versionId,
                                                   string manifestUrl,
                                                   string manifestId,
                                                   bool isDefaultModule)
        {
            StoredProcedure sp;
            sp = new StoredProcedure()
            {
                Name = isDefaultModule ? "usp_default_module_insert" : "usp_module_insert",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_module_id", module.ModuleId),
                    new MySqlParameter("_alrovel_module_id", module.AlrovelModuleId),
                    new MySqlParameter("_version", module.Version),
                    new MySqlParameter("_is_core", module.IsCore),
                    new MySqlParameter("_min_version_major",  module.MinVersionMajor),
                    new MySqlParameter("_min_version_minor", module.MinVersionMinor),
                    new MySqlParameter("_min_version_build", module.MinVersionBuild),
                    new MySqlParameter("_min_version_revision", module.MinVersionRevision),
                    new MySqlParameter("_min_version_maj_revision", module.MinVersionMajRevision),
                    new MySqlParameter("_min_version_min_revision", module.MinVersionMinRevision),
                    new MySqlParameter("_module_version_major",module.ModuleVersionMajor),
                    new MySqlParameter("_module_version_minor",module.ModuleVersionMinor),
                    new MySqlParameter("_module_version_build",module.ModuleVersionBuild),
                    new MySqlParameter("_module_version_revision",module.ModuleVersionRevision),
                    new MySqlParameter("_module_version_maj_revision",module.ModuleVersionMajRevision),
                    new MySqlParameter("_module_version_min_revision",module.ModuleVersionMinRevision),
                    new MySqlParameter("_manifest_url", manifestUrl),
                    new MySqlParameter("_entry_point", module.EntryPoint ?? (object)DBNull.Value),
                    new MySqlParameter("_type", module.Type ?? (object)DBNull.Value),
                    new MySqlParameter("_hash", module.Hash),
                    new MySqlParameter("_approved", module.Approved),
                    new MySqlParameter("_manifest_id", manifestId),
                    new MySqlParameter("_is_client_module", module.IsClientModule)
                }
            };
            return ExecuteStoredProcedure<ModulesModel>(sp);
        }

        public List<PropertiesModel> PostModulePropertyInsert(string orgId,
                                                              PropertiesModel property,
                                                              string manifestId,
                                                              bool isDefaultModule)
        {
            var sp = new StoredProcedure
            {
                Name = (isDefaultModule ?  "usp_default_module_property_insert" : "usp_module_property_insert"),
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),                    
                    new MySqlParameter("_module_id", property.ModuleId),
                    new MySqlParameter("_version", property.Version),
                    new MySqlParameter("_property_key_name", property.PropertyKeyName),
                    new MySqlParameter("_property_default_value", property.PropertyDefaultValue),
                    new MySqlParameter("_data_type_id", property.DataTypeId ),
                    new MySqlParameter("_property_select_options", property.PropertySelectOptions),
                    new MySqlParameter("_property_alrovel_type",property.PropertyAlrovelType ?? (object)DBNull.Value),
                    new MySqlParameter("_property_regex", property.PropertyRegex),
                    new MySqlParameter("_property_allow_empty", property.PropertyAllowEmpty),
                    new MySqlParameter("_credentials_module_id",property.CredentialsModuleId ?? (object)DBNull.Value),
                }
            };
            return ExecuteStoredProcedure<PropertiesModel>(sp);
        }

        public bool PostModulePropertyString(PropertiesModel property,
                                             LocalizedString name,
                                             string type,
                                             int? index = null,
                                             bool isDefaultModule = false)
        {
            if (name.Language == "zh-Hant") name.Language = "zh-tw";
            if (name.Language == "zh-Hans") name.Language = "zh-cn";
            var sp = new StoredProcedure()
            {
                Name = (isDefaultModule ? "usp_default_module_property_string_insert" : "usp_module_property_string_insert"),
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_property_id", property.PropertyId),
                    new MySqlParameter("_language", name.Language),
                    new MySqlParameter("_type", type),
                    new MySqlParameter("_text", name.Value),
                    new MySqlParameter("_index", index)
                }
            };
            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp)) == 1;
        }

        public bool PostModuleString(string orgid, string moduleId, LocalizedString name, string type, bool isDefaultModule)
        {
            if (name.Language == "zh-Hant") name.Language = "zh-tw";
            if (name.Language == "zh-Hans") name.Language = "zh-cn";
            var sp = new StoredProcedure()
            {
                Name = (isDefaultModule ? "usp_default_module_string_insert" : "usp_module_string_insert"),
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgid),
                    new MySqlParameter("_module_id", moduleId),
                    new MySqlParameter("_language", name.Language),
                    new MySqlParameter("_type", type),
                    new MySqlParameter("_text", name.Value),
                }
            };
            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp)) == 1;
        }

        public List<ConfigurationsModel> PostVersionInsert(string orgId, ConfigurationsModel version)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_version_insert",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId), 
                    new MySqlParameter("_version_name", version.VersionName),
                    new MySqlParameter("_is_hub", version.IsHub)
                }
            };
            return ExecuteStoredProcedure<ConfigurationsModel>(sp);
        }

        public long PurgeArchivedDevices()
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_maintenance_purge_archived_devices",
                Parameters = new List<IDbDataParameter>()
            };
            return Convert.ToInt64(ExecuteScalarStoredProcedure(sp));
        }

        public bool PutVersionUpdate(string orgId, ConfigurationsModel version)
        {
            var sp = new StoredProcedure()
            {
                Name = "usp_version_update",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId), 
                    new MySqlParameter("_version_id", version.VersionId), 
                    new MySqlParameter("_version_name", version.VersionName)
                }
            };
            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp)) >= 1;
        }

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
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_users_xml", regDoc.InnerXml)
                }
            };
            var result = ExecuteStoredProcedure<User>(sp);
            return result;
        }

        public bool SaveSubscription(AlrovelCloudSubscription subscription)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_subscription_insert",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_activation_id",subscription.ActivationId),
                    new MySqlParameter("_is_active",subscription.IsActive),
                    new MySqlParameter("_subscription_id",subscription.SubscriptionId),
                    new MySqlParameter("_is_managed",subscription.IsManaged),
                    new MySqlParameter("_management_url",subscription.ManagementUrl),
                    new MySqlParameter("_management_blob",subscription.ManagementBlob),
                    new MySqlParameter("_sku_id",subscription.SkuId),
                    new MySqlParameter("_name",subscription.Name),
                    new MySqlParameter("_description",subscription.Description),
                    new MySqlParameter("_subscription_type",subscription.SubscriptionType),
                    new MySqlParameter("_quantity",subscription.Quantity),
                    new MySqlParameter("_expiration_date",subscription.ExpirationDate),
                    new MySqlParameter("_termination_date",subscription.TerminationDate),
                    new MySqlParameter("_is_renewal_enabled",subscription.IsRenewalEnabled)
                }
            };
            int value = Convert.ToInt32(ExecuteScalarStoredProcedure(sp));
            return value > 0;
        }

        public long SetSubscriptionFlagById(Guid subscriptionId, string flag, int value)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_subscription_set_flag_by_id",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_subscription_id",subscriptionId),
                    new MySqlParameter("_flag", flag),
                    new MySqlParameter("_value",value)
                }
            };
            return Convert.ToInt64(ExecuteScalarStoredProcedure(sp));
        }

        public bool UnAssignUserToRole(string orgId, string userId)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_user_role_delete",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_user_id", userId),
                }
            };
            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp,null,null)) >= 1;
        }

        public int UnapproveUnapprovedManifestByManifestId(string orgId,
                                                         string manifestId)
        {
            var sp = new StoredProcedure()
            {
                Name = "usp_unapproved_manifest_unapprove_by_manifest_id",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_manifest_id", manifestId)
                }
            };
            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp));
        }

        public string UnapprovedManifestInsert(string orgId,
                                               string certificateInfo,
                                               string fileName)
        {
            var sp = new StoredProcedure()
            {
                Name = "usp_unapproved_manifest_insert",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_certificate_info", certificateInfo),
                    new MySqlParameter("_file_name", fileName)
                }
            };
            return Convert.ToString(ExecuteScalarStoredProcedure(sp));
        }

        public int UnapprovedManifestModuleInsert(string orgId,
                                                  string unapprovedManifestId,
                                                  string moduleId,
                                                  bool alreadyInstalled)
        {
            var sp = new StoredProcedure()
            {
                Name = "usp_unapproved_manifest_module_insert",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_unapproved_manifest_id", unapprovedManifestId),
                    new MySqlParameter("_module_id", moduleId),
                    new MySqlParameter("_already_installed", alreadyInstalled)
                }
            };
            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp));
        }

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
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_modules_xml", regDoc.InnerXml)
                }
            };
            var result = ExecuteStoredProcedure<ModuleLinkModel>(sp);
            return result;
        }

        public bool UpdateDeviceLastcheckIn(Device device)
        {
            var storedProcedure = new StoredProcedure()
            {
                Name = "usp_device_update_lastcheckin",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_device_id", device.DeviceId),
                    new MySqlParameter("_org_id", device.OrgId)
                }
            };
            return Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure)) == 0 ? false : true;
        }

        public int UpdateGlobalProperty(string key, string value)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_global_property_update_value",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_property_key",key),
                    new MySqlParameter("_property_value",value)
                }
            };
            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp));
        }

        public int ValidatePermissionExists(string name)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_permission_is_valid",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_permission_key", name),
                }
            };
            var result = Convert.ToInt32(ExecuteScalarStoredProcedure(sp));
            return result;
        }

        #region Users
        public User GetUser(string email)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_user_get_by_email",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_email", email)
                }
            };
            var users = ExecuteStoredProcedure<User>(sp);
            return users.Count > 0 ? users[0] : null;
        }

        public bool UpdateUser(User user)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_user_update",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_user_id", user.Id),
                    new MySqlParameter("_user_name", user.UserName),
                    new MySqlParameter("_email", user.Email),
                    new MySqlParameter("_email_confirmed", user.EmailConfirmed),
                    new MySqlParameter("_phone_number", user.PhoneNumber),
                    new MySqlParameter("_phone_number_confirmed", user.PhoneNumberConfirmed),
                    new MySqlParameter("_lock_status", user.LockStatus),
                    new MySqlParameter("_need_reset", user.NeedReset),
                    new MySqlParameter("_password", user.Password)
                }
            };
            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp)) > 0;
        }

        public bool RemoveUser(Guid id)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_user_delete",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_user_id", id)
                }
            };
            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp)) > 0;
        }

        public bool UpdateUserRole(Guid userId, Guid roleId)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_user_role_update",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_user_id", userId),
                    new MySqlParameter("_role_id", roleId)
                }
            };
            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp)) > 0;
        }

        public bool ModifyResetFlag(Guid userId, bool resetflag)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_user_modify_reset_flag",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_user_id", userId),
                    new MySqlParameter("_need_reset", resetflag)
                }
            };
            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp)) > 0;
        }

        public int GetMinutesLockedFromUser(string email)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_user_get_minutes_locked",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_email", email)
                }
            };
            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp));
        }

        public bool ValidatePermission(string email, string permission)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_user_validate_permission",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_email", email),
                    new MySqlParameter("_permission_key", permission)
                }
            };
            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp)) > 0;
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
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_role_id", roleId),
                    new MySqlParameter("_language", language)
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
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_order_by_column", orderByColumn),
                    new MySqlParameter("_ascend", ascend),
                    new MySqlParameter("_query", query),
                    new MySqlParameter("_current_page", currentPage),
                    new MySqlParameter("_page_size", pageSize),
                    new MySqlParameter("_language", language)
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
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_fqdn", logEntry.Fqdn),
                    new MySqlParameter("_severity", logEntry.Severity),
                    new MySqlParameter("_source", logEntry.Source),
                    new MySqlParameter("_time_stamp", logEntry.TimeStamp),
                    new MySqlParameter("_message", logEntry.Message)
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
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_start", start),
                    new MySqlParameter("_end", end),
                    new MySqlParameter("_order_by_column", orderByColumn),
                    new MySqlParameter("_ascend", ascend),
                    new MySqlParameter("_query", query),
                    new MySqlParameter("_current_page", currentPage),
                    new MySqlParameter("_page_size", pageSize)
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
                    new MySqlParameter("_device_event_id", eventId),
                    new MySqlParameter("_key", key),
                    new MySqlParameter("_value", value)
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
                    new MySqlParameter("_org_id", orgId)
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
                    new MySqlParameter("_device_event_id", eventId)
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
                    new MySqlParameter("_device_metadata_id", deviceMetadataId)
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
                    new MySqlParameter("_upload_index", uploadIndex),
                    new MySqlParameter("_prompt_index", promptIndex)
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
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_start", start),
                    new MySqlParameter("_end", end)
                }
            };
        }
        #endregion
    }
}
