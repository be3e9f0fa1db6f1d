/*
 * Wraps SQL Server stored procedures for user-role links, modules and their properties and
 * localized strings, configuration versions, unapproved manifests and device events. Every method
 * fills a StoredProcedure with a procedure name and SqlParameters named after the procedure's
 * arguments, then passes it to the class's ExecuteStoredProcedure<T>, its async form, or
 * ExecuteScalarStoredProcedure. Row results come back as lists of model types. Scalar results are
 * cast to int, string or Int64, or parsed into a Guid, and several methods turn a returned count
 * into a bool. On several insert methods a flag picks a default-module procedure name instead of
 * the org-scoped one. The methods here keep no state of their own between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

using System.Security.Cryptography;
using Intel.Alrovel.Server.Model;
using System.Net.NetworkInformation;
using Microsoft.AspNet.Identity.EntityFramework;
using System.Xml;
using System.Timers;
using Intel.Alrovel.Server.Manifest;
using System.Threading.Tasks;
using System.Data.SqlTypes;

namespace Intel.Alrovel.Server.DA
{
    public partial class SqlDataAccess : IDataAccess, IData, IDisposable
    {
        /// <summary>
        /// Removes the role assignment of a user
        /// </summary>
        /// <param name="orgId">The identifier of the organization</param>
        /// <param name="userId">The identifier of the user, for which to remove the role assignment</param>
        public bool UnAssignUserToRole(string orgId, string userId)
        {
            // The procedure is identified only by org and user, so no role id is sent.
            var sp = new StoredProcedure
            {
                Name = "usp_user_role_delete",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("user_id", userId),
                }
            };

            // This is the only call here that uses the three-argument overload, with both extra
            // arguments null. The scalar is unboxed straight to int, so a NULL or non-int result
            // throws instead of returning false. For example, 1 or 3 returns true and 0 returns
            // false.
            return ((int)ExecuteScalarStoredProcedure(sp,null,null)) >= 1;
        }

        /// <summary>
        /// Rows from the role user-list procedure are mapped to Model.User. The language argument
        /// is passed through unchanged.
        /// </summary>
        public List<Model.User> GetUserListByRole(string orgId, string roleId, string language)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_role_get_users_list",
                Parameters = new List<IDbDataParameter>()                
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("role_id", roleId),
                    new SqlParameter("language", language)
                }
            };
            return ExecuteStoredProcedure<Model.User>(sp);
        }

        /// <summary>
        /// Async twin of GetUserListByRole, using the same procedure and the same three parameters.
        /// A change to either parameter list has to be made in both methods, or the sync and async
        /// paths will query differently.
        /// </summary>
        public async Task<List<Model.User>> GetUserListByRoleAsync(string orgId, string roleId, string language)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_role_get_users_list",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("role_id", roleId),
                    new SqlParameter("language", language)
                }
            };
            return await ExecuteStoredProcedureAsync<Model.User>(sp);
        }


        /// <summary>
        /// Returns the module rows for a long token within one organization, as the shared helper
        /// maps them.
        /// </summary>
        public List<Module> GetModuleListByLongToken(string orgId,
                                                     string longToken)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_module_get_list_by_long_token",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("long_token", longToken)
                }
            };

            return ExecuteStoredProcedure<Module>(sp);
        }

        /// <summary>
        /// Same shape as GetModuleListByLongToken, but the rows are selected by configuration id
        /// instead of long token.
        /// </summary>
        public List<Module> GetModuleListByConfigurationId(string orgId,
                                                     string configurationId)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_module_get_list_by_configuration_id",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("configuration_id", configurationId)
                }
            };

            return ExecuteStoredProcedure<Module>(sp);
        }

        /// <summary>
        /// isHub is an int here rather than a bool, and it reaches the procedure unchanged.
        /// </summary>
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
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("long_token", longToken),
                    new SqlParameter("orgunit_name", orgunitName),
                    new SqlParameter("is_hub", isHub)
                }
            };

            // The scalar is read as an object first, so that both a missing result and a database
            // NULL can be told apart from a value.
            var longUpdateTime = this.ExecuteScalarStoredProcedure(sp);

            // Both checks are needed: null covers the case where no value comes back at all, and
            // DBNull.Value covers a SQL NULL. A non-null value must be a boxed Int64, or the
            // unboxing cast throws. For example, 42L becomes "42", and null is returned otherwise.
            if (longUpdateTime != null && longUpdateTime != DBNull.Value)
                return ((Int64) longUpdateTime).ToString();

            return null;
        }

        /// <summary>
        /// Named for configurations but calls the version-delete procedure keyed by versionId.
        /// </summary>
        public bool DeleteConfiguration(string orgId, string versionId)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_version_delete",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId), 
                    new SqlParameter("version_id", versionId)
                }
            };

            // A positive int scalar means true. As with the other count checks, a NULL result
            // makes the unboxing cast throw.
            return ((int)ExecuteScalarStoredProcedure(sp)) > 0;
        }

        public List<ModuleProperty> GetModulePropertiesByLongToken(string orgId,
                                                                   string longToken)
        {
            // Properties are looked up by long token, mirroring GetModuleListByLongToken.
            var sp = new StoredProcedure
            {
                Name = "usp_module_properties_get_by_long_token",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("long_token", longToken)
                }
            };

            return ExecuteStoredProcedure<ModuleProperty>(sp);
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
                    new SqlParameter("org_id", orgId), 
                    new SqlParameter("version_id", versionId), 
                    new SqlParameter("language", language)
                }
            };

            // The procedure may return any number of rows, but only the first one is kept.
            var configurationsModel = ExecuteStoredProcedure<ConfigurationsModel>(sp);

            // With no rows, a fresh ConfigurationsModel is returned rather than null. Callers
            // therefore cannot tell a missing version apart from an empty one by a null check.
            if (configurationsModel.Count > 0)
                return configurationsModel[0];

            return new ConfigurationsModel();
        }

        public List<ModulesModel> GetModuleDetails(string orgId, Guid moduleId, string versionName)
        {
            // The Guid goes in as text through Guid.ToString(), which uses the hyphenated
            // 36-character form. The parameter is named alrovel_module_id, unlike module_id in
            // GetModuleById.
            var sp = new StoredProcedure
            {
                Name = "usp_module_get_details",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId), 
                    new SqlParameter("alrovel_module_id", moduleId.ToString()),
                    new SqlParameter("version", versionName)
                }
            };

            return ExecuteStoredProcedure<ModulesModel>(sp);
        }

        public List<ModulesModel> GetDefaultModuleDetails(Guid moduleId, string versionName)
        {
            // Default-module variant of GetModuleDetails. It has no org_id, so the lookup is not
            // scoped to an organization.
            var sp = new StoredProcedure
            {
                Name = "usp_default_module_get_details",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("alrovel_module_id", moduleId.ToString()),
                    new SqlParameter("version", versionName)
                }
            };

            return ExecuteStoredProcedure<ModulesModel>(sp);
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
                    new SqlParameter("org_id",orgId),
                    new SqlParameter("module_id", moduleId),
                    new SqlParameter("language", language)
                }
            };

            // Same first-row-or-empty rule as GetVersionDetails. Any rows after the first are
            // dropped.
            var modulesDetails = ExecuteStoredProcedure<ModulesModel>(sp);

            if (modulesDetails.Count > 0)
                return modulesDetails[0];

            return new ModulesModel();
        }

        public ModulesModel GetDefaultModuleById(
            string moduleId,
            string language)
        {
            // Default-module lookup by id with no org_id parameter. It otherwise matches
            // GetModuleById, including the empty-model fallback.
            var sp = new StoredProcedure
            {
                Name = "usp_default_module_get_by_id",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("module_id", moduleId),
                    new SqlParameter("language", language)
                }
            };

            var modulesDetails = ExecuteStoredProcedure<ModulesModel>(sp);

            if (modulesDetails.Count > 0)
                return modulesDetails[0];

            return new ModulesModel();
        }

        public List<ConfigurationsModel> PostVersionInsert(string orgId, ConfigurationsModel version)
        {

            // Only the name and the hub flag are taken from the model. The returned rows are
            // whatever the insert procedure selects back.
            var sp = new StoredProcedure
            {
                Name = "usp_version_insert",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId), 
                    new SqlParameter("version_name", version.VersionName),
                    new SqlParameter("is_hub", version.IsHub)
                }
            };

            return ExecuteStoredProcedure<ConfigurationsModel>(sp);
        }

        public bool PutVersionUpdate(string orgId, ConfigurationsModel version)
        {
            // Only the version name is sent for update; IsHub in the model is ignored here.
            var sp = new StoredProcedure()
            {
                Name = "usp_version_update",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId), 
                    new SqlParameter("version_id", version.VersionId), 
                    new SqlParameter("version_name", version.VersionName)
                }
            };

            // True when the returned count is at least 1.
            return ((int) ExecuteScalarStoredProcedure(sp)) >= 1;
        }

        public List<ModulesModel> PostModuleInsert(string orgId,
                                                   ModulesModel module,
                                                   string versionId,
                                                   string manifestUrl,
                                                   string manifestId,
                                                   bool isDefaultModule)
        {
            StoredProcedure sp;
            // The flag only switches the procedure name; both procedures receive the same
            // parameter list, including org_id. EntryPoint and Type are mapped to DBNull.Value
            // when null, because a SqlParameter whose Value is null is not sent at all. The
            // remaining fields, such as Hash, are passed as they are. The minimum version and the
            // module version are each split into six numeric parts.
            sp = new StoredProcedure()
            {
                Name = isDefaultModule ? "usp_default_module_insert" : "usp_module_insert",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("module_id", module.ModuleId),
                    new SqlParameter("alrovel_module_id", module.AlrovelModuleId),
                    new SqlParameter("version", module.Version),
                    new SqlParameter("is_core", module.IsCore),

                    new SqlParameter("min_version_major",  module.MinVersionMajor),
                    new SqlParameter("min_version_minor", module.MinVersionMinor),
                    new SqlParameter("min_version_build", module.MinVersionBuild),
                    new SqlParameter("min_version_revision", module.MinVersionRevision),
                    new SqlParameter("min_version_maj_revision", module.MinVersionMajRevision),
                    new SqlParameter("min_version_min_revision", module.MinVersionMinRevision),

                    new SqlParameter("module_version_major",module.ModuleVersionMajor),
                    new SqlParameter("module_version_minor",module.ModuleVersionMinor),
                    new SqlParameter("module_version_build",module.ModuleVersionBuild),
                    new SqlParameter("module_version_revision",module.ModuleVersionRevision),
                    new SqlParameter("module_version_maj_revision",module.ModuleVersionMajRevision),
                    new SqlParameter("module_version_min_revision",module.ModuleVersionMinRevision),

                    new SqlParameter("manifest_url", manifestUrl),
                    new SqlParameter("entry_point", module.EntryPoint ?? (object)DBNull.Value),
                    new SqlParameter("type", module.Type ?? (object)DBNull.Value),
                    new SqlParameter("hash", module.Hash),

                    new SqlParameter("approved", module.Approved),
                    new SqlParameter("manifest_id", manifestId),
                    new SqlParameter("is_client_module", module.IsClientModule)
                }
            };

            // The rows the insert procedure returns are mapped to ModulesModel.
            return ExecuteStoredProcedure<ModulesModel>(sp);
        }

        public string UnapprovedManifestInsert(string orgId,
                                               string certificateInfo,
                                               string fileName)
        {
            // The manifest is recorded with its certificate text and file name.
            var sp = new StoredProcedure()
            {
                Name = "usp_unapproved_manifest_insert",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("certificate_info", certificateInfo),
                    new SqlParameter("file_name", fileName)
                }
            };

            // The scalar is cast directly to string, so a non-string result throws. That string is
            // returned as is.
            return (string)ExecuteScalarStoredProcedure(sp);
        }


        public int UnapprovedManifestModuleInsert(string orgId,
                                                  string unapprovedManifestId,
                                                  string moduleId,
                                                  bool alreadyInstalled)
        {
            // Links one module id to an unapproved manifest id. alreadyInstalled is sent as a bit.
            var sp = new StoredProcedure()
            {
                Name = "usp_unapproved_manifest_module_insert",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("unapproved_manifest_id", unapprovedManifestId),
                    new SqlParameter("module_id", moduleId),
                    new SqlParameter("already_installed", alreadyInstalled)
                }
            };

            // The int scalar is returned unchanged rather than turned into a bool.
            return (int)ExecuteScalarStoredProcedure(sp);
        }

        public List<UnapprovedModule> GetAllUnapprovedModules(string orgId,
                                                              string language)
        {
            // Lists unapproved module rows for an organization, with text in the requested
            // language.
            var sp = new StoredProcedure()
            {
                Name = "usp_unapproved_manifest_get_all",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("language", language)
                }
            };

            return ExecuteStoredProcedure<UnapprovedModule>(sp);
        }

        public int ApproveUnapprovedManifestByManifestId(string orgId,
                                                         string manifestId)
        {
            // Keyed by manifest id within the organization. The int result is passed back to the
            // caller without being interpreted.
            var sp = new StoredProcedure()
            {
                Name = "usp_unapproved_manifest_approve_by_manifest_id",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("manifest_id", manifestId)
                }
            };

            return (int)ExecuteScalarStoredProcedure(sp);
        }

        public int UnapproveUnapprovedManifestByManifestId(string orgId,
                                                         string manifestId)
        {
            // Counterpart of the approve call, with the same parameters and the same raw int
            // return.
            var sp = new StoredProcedure()
            {
                Name = "usp_unapproved_manifest_unapprove_by_manifest_id",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("manifest_id", manifestId)
                }
            };

            return (int)ExecuteScalarStoredProcedure(sp);
        }

        public List<ModulesModel> GetUnapprovedModulesByManifestId(string orgId,
                                                                   string manifestId)
        {
            // Reuses ModulesModel for rows of an unapproved manifest, so the mapping rules of the
            // shared helper apply.
            var sp = new StoredProcedure()
            {
                Name = "usp_unapproved_manifest_get_by_manifest_id",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("manifest_id", manifestId)
                }
            };

            return ExecuteStoredProcedure<ModulesModel>(sp);
        }

        public UnapprovedManifest GetUnapprovedManifestInfoById(string orgId,
                                                                string manifestId)
        {
            var sp = new StoredProcedure()
            {
                Name = "usp_unapproved_manifest_get_by_id",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("manifest_id", manifestId)
                }
            };

            // First() throws InvalidOperationException when the procedure returns no rows. Unlike
            // GetVersionDetails, this method has no empty-model fallback.
            return ExecuteStoredProcedure<UnapprovedManifest>(sp).First();
        }

        public List<ModulesModel> PostModuleAssignVersion(string orgId,
                                                          string moduleId,
                                                          string versionId)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_module_assign_version",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId), 
                    new SqlParameter("module_id", moduleId),  
                    new SqlParameter("version_id", versionId)
                }
            };

            return ExecuteStoredProcedure<ModulesModel>(sp);
        }

        /// <summary>
        /// Kept for callers that still pass ModuleLinkModel lists. It builds the same XML and calls
        /// the same procedure as PostModuleBulkAssignVersion.
        /// </summary>
        [Obsolete("This method has been deprecated and will be removed in the next version of UMS back-end. Use the PostModuleBulkAssignVersion() method instead.")]
        public List<ModuleLinkModel> ObsoletePostModuleBulkAssignVersion(string orgId, string versionId, List<ModuleLinkModel> modules)
        {

            // The module ids travel to the procedure as one XML string instead of one call per
            // module.
            var document = new XmlDocument();

            // Produces a single root element, for example <Modules><Module module_id="a" /><Module
            // module_id="b" /></Modules> for ids a and b. XmlDocument escapes attribute values
            // such as & or quotes. An empty list gives just the empty Modules element.
            var root = (XmlElement) document.AppendChild(document.CreateElement("Modules"));
                      
            foreach (var item in modules)
            {
                // AppendChild returns XmlNode, so the cast is needed to reach SetAttribute. Only
                // ModuleId is written, and any other fields of the item are ignored.
                var module = root.AppendChild(document.CreateElement("Module"));
                ((XmlElement)module).SetAttribute("module_id", item.ModuleId);                
            }

            var sp = new StoredProcedure
            {
                Name = "usp_module_bulk_assign_version",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId), 
                    new SqlParameter("version_id", versionId),
                    new SqlParameter("modules_xml",document.InnerXml),
                }
            };
            return ExecuteStoredProcedure<ModuleLinkModel>(sp);
        }

        /// <summary>
        /// Assign modules, defined through the modules collection, to the version, 
        /// passed as input parameter
        /// </summary>
        /// <param name="orgId">id of an organization, to which the operation will be limited by</param>
        /// <param name="versionId">version id, with which the modules will be linked to</param>
        /// <param name="modules">List of full modules</param>
        public List<ModuleLinkModel> PostModuleBulkAssignVersion(
            string orgId, 
            string versionId,
            List<FullModuleModel> modules)
        {
            // Builds the same XML shape as the obsolete overload. The only difference is that the
            // items are FullModuleModel.
            var document = new XmlDocument();

            var root = (XmlElement)document.AppendChild(document.CreateElement("Modules"));

            // A null list throws at the foreach, before any database call is made.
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
                    new SqlParameter("org_id", orgId), 
                    new SqlParameter("version_id", versionId),
                    new SqlParameter("modules_xml",document.InnerXml),
                }
            };

            return ExecuteStoredProcedure<ModuleLinkModel>(sp);
        }

        public List<PropertiesModel> PostModulePropertyInsert(string orgId,
                                                              PropertiesModel property,
                                                              string manifestId,
                                                              bool isDefaultModule)
        {
            // The flag chooses between the default and the org-scoped property procedure. The
            // alrovel type and the credentials module id are sent as explicit NULL when they are
            // absent.
            var sp = new StoredProcedure
            {
                Name = (isDefaultModule ?  "usp_default_module_property_insert" : "usp_module_property_insert"),
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),                    
                    new SqlParameter("module_id", property.ModuleId),
                    new SqlParameter("version", property.Version),
                    new SqlParameter("property_key_name", property.PropertyKeyName),
                    new SqlParameter("property_default_value", property.PropertyDefaultValue),
                    new SqlParameter("data_type_id", property.DataTypeId ),
                    new SqlParameter("property_select_options", property.PropertySelectOptions),
                    new SqlParameter("property_alrovel_type",property.PropertyAlrovelType ?? (object)DBNull.Value),
                    new SqlParameter("property_regex", property.PropertyRegex),
                    new SqlParameter("property_allow_empty", property.PropertyAllowEmpty),
                    new SqlParameter("credentials_module_id",property.CredentialsModuleId ?? (object)DBNull.Value),
                }
            };

            // Returns the inserted property rows. The PropertyId that PostModulePropertyString
            // sends is a member of this same model type.
            return ExecuteStoredProcedure<PropertiesModel>(sp);
        }

        public bool PostModulePropertyString(PropertiesModel property,
                                             LocalizedString name,
                                             string type,
                                             int? index = null,
                                             bool isDefaultModule = false)
        {
            // Only these two exact, case-sensitive tags are rewritten, so zh-Hant becomes zh-tw
            // and zh-Hans becomes zh-cn. Any other tag, including zh-hant in lower case, is passed
            // through unchanged. The change is made on name itself before the parameters are
            // built.
            if (name.Language == "zh-Hant") name.Language = "zh-tw";
            if (name.Language == "zh-Hans") name.Language = "zh-cn";

            // Property strings are keyed by PropertyId alone, with no org_id, for both the default
            // and the org-scoped procedure.
            var sp = new StoredProcedure()
            {
                Name = (isDefaultModule ? "usp_default_module_property_string_insert" : "usp_module_property_string_insert"),
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("property_id", property.PropertyId),
                    new SqlParameter("language", name.Language),
                    new SqlParameter("type", type),
                    new SqlParameter("text", name.Value),
                    new SqlParameter("index", index)
                }
            };

            // True only when the scalar is exactly 1. A count of 2 returns false, which differs
            // from the >= 1 checks used elsewhere.
            return (int)ExecuteScalarStoredProcedure(sp) == 1;
        }

        public bool PostModuleString(string orgid, string moduleId, LocalizedString name, string type, bool isDefaultModule)
        {
            // Applies the same two Chinese tag rewrites as PostModulePropertyString, so both
            // string tables receive the same language codes.
            if (name.Language == "zh-Hant") name.Language = "zh-tw";
            if (name.Language == "zh-Hans") name.Language = "zh-cn";

            // Unlike the property-string insert, this one takes org_id and module_id, and the flag
            // again picks the default or org-scoped procedure.
            var sp = new StoredProcedure()
            {
                Name = (isDefaultModule ? "usp_default_module_string_insert" : "usp_module_string_insert"),
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgid),
                    new SqlParameter("module_id", moduleId),
                    new SqlParameter("language", name.Language),
                    new SqlParameter("type", type),
                    new SqlParameter("text", name.Value),
                }
            };

            // As with property strings, only a result of exactly 1 counts as success.
            return (int)ExecuteScalarStoredProcedure(sp) == 1;
        }


        /// <summary>
        /// Inserts a event related to the device.
        /// </summary>
        /// <param name="orgId">id of the organization</param>
        /// <param name="token">room token</param>
        /// <param name="session">Session number</param>
        /// <param name="source">Type of the source that sends the event</param>
        /// <param name="startTimestamp">start timestamp of the event</param>
        /// <param name="endTimestamp">end timestamp of the event</param>
        /// <param name="deviceType">Type of the device. Platform 0 or UAP 1.</param>
        /// <returns>id of the event</returns>
        public Guid InsertDeviceEvents(Guid orgId, string token, string session,
            string source, string id,
            long startTimestamp, long endTimestamp,
            DeviceType deviceType)
        {

            // orgId is a Guid here, while the other methods take it as a string. The start and end
            // timestamps are sent as 64-bit integers.
            var sp = new StoredProcedure
            {
                Name = "usp_device_event_insert",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("token", token),
                    new SqlParameter("session", session),
                    new SqlParameter("source", source),
                    new SqlParameter("id", id),
                    new SqlParameter("start", startTimestamp),
                    new SqlParameter("end", endTimestamp),
                    new SqlParameter("device_type", deviceType)
                }
            };

            // The scalar is turned into text and parsed back into a Guid. This works whether the
            // procedure returns a uniqueidentifier or its string form, but any text that is not a
            // GUID makes the constructor throw FormatException.
            var eventId = new Guid(Convert.ToString(ExecuteScalarStoredProcedure(sp)));

            return eventId;
        }
    }
}
