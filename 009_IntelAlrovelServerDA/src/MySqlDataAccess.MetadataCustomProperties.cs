/*
 * Wraps a set of MySQL stored procedures behind typed C# methods for maintenance jobs, metadata
 * and per-device values, device check-ins, and custom-property checks and migrations. Every method
 * follows one pattern. It builds a StoredProcedure with a procedure name and a list of
 * MySqlParameter objects, then hands it to one of three helpers of the class:
 * ExecuteStoredProcedure for row lists, ExecutePaginatedStoredProcedure for paged results, or
 * ExecuteScalarStoredProcedure for a single value. Scalar results are then narrowed to a bool, a
 * long or a string. None of these methods reads or writes instance fields, so the file itself
 * imposes no call order.
 */
using System;
using System.Collections.Generic;
using System.Data;

using MySql.Data.MySqlClient;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.DA {
    public partial class MySqlDataAccess : IDataAccess, IData, IDisposable  {

        #region Maintenance
        /// <summary>
        /// Sends the organisation id and the retention value in days to usp_logging_clean. The
        /// second parameter name has no leading underscore, unlike every other parameter in this
        /// file, so it must be kept exactly as it is when the procedure is edited.
        /// </summary>
        public bool CleanLogsData(string orgId, int logsRetentionPolicyDays) {
            StoredProcedure sp = new StoredProcedure() {
                Name = "usp_logging_clean",
                Parameters = new List<IDbDataParameter>() {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("logsRetentionPolicyDays", logsRetentionPolicyDays)
                }
            };
            // The scalar is unboxed straight to int, so it must arrive as a boxed Int32. A result
            // of zero still counts as success, and only a negative value gives false.
            int res = (int)this.ExecuteScalarStoredProcedure(sp);
            return (res >= 0);
        }

        /// <summary>
        /// Returns one Device per row that usp_device_get_inactives yields for the organisation and
        /// threshold. The unit of the threshold is set by the procedure, not here.
        /// </summary>
        public List<Device> GetInactiveDevices(string orgId, int warningThreshold) {
            StoredProcedure sp = new StoredProcedure() {
                Name = "usp_device_get_inactives",
                Parameters = new List<IDbDataParameter>() {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_warningThreshold", warningThreshold)
                }
            };
            return this.ExecuteStoredProcedure<Device>(sp);
        }

        /// <summary>
        /// Returns the users that usp_role_get_admin_users yields for the organisation, mapped row
        /// by row through ExecuteStoredProcedure.
        /// </summary>
        public List<User> GetAdminUserList(string orgId) {
            StoredProcedure sp = new StoredProcedure() {
                Name = "usp_role_get_admin_users",
                Parameters = new List<IDbDataParameter>() {
                    new MySqlParameter("_org_id", orgId)
                }
            };
            return this.ExecuteStoredProcedure<User>(sp);
        }

        /// <summary>
        /// Passes the caller's value as _purge_inactive_clients and returns the procedure's scalar
        /// as a long.
        /// </summary>
        public long PurgeInactiveDevices(string orgId, int valueServerProperty) {
            StoredProcedure sp = new StoredProcedure() {
                Name = "usp_maintenance_purge_inactive_devices",
                Parameters = new List<IDbDataParameter>() {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_purge_inactive_clients", valueServerProperty),
                }
            };
            // Convert.ToInt64 turns a null scalar into 0 and accepts any numeric type, so an Int32
            // or an Int64 from the driver both give the same result.
            return Convert.ToInt64(this.ExecuteScalarStoredProcedure(sp));
        }
        #endregion

        #region Metadata
        /// <summary>
        /// Every optional sort, search and paging argument goes into the parameter list whether or
        /// not it is null. The procedure therefore always receives all six parameters.
        /// </summary>
        public PaginatedData<MetadataValue> MetadataGetList(string orgId, string language, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null) {
            StoredProcedure sp = new StoredProcedure() {
                Name = "usp_metadata_get_list",
                Parameters = new List<IDbDataParameter>() {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_order_by_column", orderByColumn),
                    new MySqlParameter("_ascend", ascend),
                    new MySqlParameter("_query", query),
                    new MySqlParameter("_current_page", currentPage),
                    new MySqlParameter("_page_size", pageSize),
                }
            };
            // The paged shape comes from the shared helper; this method only chooses the procedure
            // and its inputs.
            return this.ExecutePaginatedStoredProcedure<MetadataValue>(sp);
        }

        /// <summary>
        /// Adds _device_id to the same sort, search and paging parameters as MetadataGetList, but
        /// calls usp_metadata_get_list_value instead.
        /// </summary>
        public PaginatedData<MetadataValue> MetadataGetValueList(string orgId, string deviceId, string language, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null) {
            StoredProcedure sp = new StoredProcedure() {
                Name = "usp_metadata_get_list_value",
                Parameters = new List<IDbDataParameter>() {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_device_id", deviceId),
                    new MySqlParameter("_order_by_column", orderByColumn),
                    new MySqlParameter("_ascend", ascend),
                    new MySqlParameter("_query", query),
                    new MySqlParameter("_current_page", currentPage),
                    new MySqlParameter("_page_size", pageSize),
                }
            };
            return this.ExecutePaginatedStoredProcedure<MetadataValue>(sp);
        }

        public MetadataValue MetadataGetDetails(string orgId, string metadataId) {
            StoredProcedure sp = new StoredProcedure() {
                Name = "usp_metadata_get_details",
                Parameters = new List<IDbDataParameter>() {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_metadata_id", metadataId)
                }
            };
            // The lookup runs through the list helper, even though the caller wants one item.
            List<MetadataValue> results = this.ExecuteStoredProcedure<MetadataValue>(sp);
            // Takes the first row when several come back and null when none do, so callers must
            // check for null. For example, an id that matches no rows gives null rather than an
            // exception.
            return results.Count > 0 ? results[0] : null;
        }

        /// <summary>
        /// Looks up by name and uses the same first-row-or-null rule as MetadataGetDetails.
        /// </summary>
        public MetadataValue MetadataGetByName(string orgId, string metadataName) {
            StoredProcedure sp = new StoredProcedure() {
                Name = "usp_metadata_get_by_name",
                Parameters = new List<IDbDataParameter>() {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_metadata", metadataName)
                }
            };
            List<MetadataValue> results = this.ExecuteStoredProcedure<MetadataValue>(sp);
            return results.Count > 0 ? results[0] : null;
        }

        /// <summary>
        /// Only metadataInfo.Metadata is sent, and every other field of the object is ignored. A
        /// null metadataInfo throws before the procedure runs.
        /// </summary>
        public string MetadataInsert(string orgId, MetadataValue metadataInfo) {
            StoredProcedure sp = new StoredProcedure() {
                Name = "usp_metadata_insert",
                Parameters = new List<IDbDataParameter>() {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_metadata", metadataInfo.Metadata)
                }
            };
            // The scalar is cast to string, so whatever single value the procedure returns becomes
            // the result, and a null scalar comes back as null.
            return (string)this.ExecuteScalarStoredProcedure(sp);
        }

        /// <summary>
        /// Sends the id and the new Metadata text taken from metadataInfo.
        /// </summary>
        public bool MetadataUpdate(string orgId, MetadataValue metadataInfo) {
            StoredProcedure sp = new StoredProcedure() {
                Name = "usp_metadata_update",
                Parameters = new List<IDbDataParameter>() {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_metadata_id", metadataInfo.MetadataId),
                    new MySqlParameter("_metadata", metadataInfo.Metadata)
                }
            };
            // Gives true only when the scalar converts to an int above zero. A result of 0 gives
            // false, and so does a null scalar, because Convert.ToInt32(null) is 0.
            return Convert.ToInt32(this.ExecuteScalarStoredProcedure(sp)) > 0;
        }

        /// <summary>
        /// Uses the same above-zero rule as MetadataUpdate to turn the procedure's scalar into a
        /// bool.
        /// </summary>
        public bool MetadataDelete(string orgId, string metadataId) {
            StoredProcedure sp = new StoredProcedure() {
                Name = "usp_metadata_delete",
                Parameters = new List<IDbDataParameter>() {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_metadata_id", metadataId)
                }
            };
            return Convert.ToInt32(this.ExecuteScalarStoredProcedure(sp)) > 0;
        }

        /// <summary>
        /// The device id comes from the deviceId argument, while the metadata id and value come
        /// from metadataInfo. No organisation id is sent, and metadataInfo.DeviceId is not read
        /// here, unlike in MetadataRemoveValue.
        /// </summary>
        public bool MetadataChangeValue(string deviceId, MetadataValue metadataInfo) {
            StoredProcedure sp = new StoredProcedure() {
                Name = "usp_metadata_change_value",
                Parameters = new List<IDbDataParameter>() {
                    new MySqlParameter("_metadata_id", metadataInfo.MetadataId),
                    new MySqlParameter("_device_id", deviceId),
                    new MySqlParameter("_value", metadataInfo.Value)
                }
            };
            return Convert.ToInt32(this.ExecuteScalarStoredProcedure(sp)) > 0;
        }

        /// <summary>
        /// Both keys come from metadataInfo, so its MetadataId and DeviceId must be set before the
        /// call. No organisation id is sent.
        /// </summary>
        public bool MetadataRemoveValue(MetadataValue metadataInfo) {
            StoredProcedure sp = new StoredProcedure() {
                Name = "usp_metadata_remove_value",
                Parameters = new List<IDbDataParameter>() {
                    new MySqlParameter("_metadata_id", metadataInfo.MetadataId),
                    new MySqlParameter("_device_id", metadataInfo.DeviceId)
                }
            };
            return Convert.ToInt32(this.ExecuteScalarStoredProcedure(sp)) > 0;
        }
        #endregion Metadata

        /// <summary>
        /// Identifies the device by organisation and long token rather than by a device id.
        /// </summary>
        public void UpdateLastCheckInDevice(string orgId, string longToken)
        {
            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_update_last_check_in_device",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_long_token", longToken)
                }
            };
            // The scalar is discarded, so this method returns nothing to the caller whatever the
            // procedure yields.
            this.ExecuteScalarStoredProcedure(sp);
        }

        #region "Custom properties"
        /// <summary>
        /// Sends the organisation, node, target version and language, and maps each returned row to
        /// an AffectedCustomProperty. MigrateAffectedCustomPropertiesByNewVersion sends the same
        /// three identifiers but no language.
        /// </summary>
        public List<AffectedCustomProperty> GetAffectedCustomPropertiesByNewVersion(string orgId, string nodeId, string newVersionId, string language)
        {
            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_custom_properties_status_by_new_version",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_node_id", nodeId),
                    new MySqlParameter("_new_version_id", newVersionId),
                    new MySqlParameter("_language", language)
                }
            };

            return this.ExecuteStoredProcedure<AffectedCustomProperty>(sp);
        }

        /// <summary>
        /// Same shape as the new-version check, but the target is a new parent id sent as
        /// _new_parent_id.
        /// </summary>
        public List<AffectedCustomProperty> GetAffectedCustomPropertiesByNewParent(string orgId, string nodeId, string newParentId, string language)
        {
            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_custom_properties_status_by_new_parent",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_node_id", nodeId),
                    new MySqlParameter("_new_parent_id", newParentId),
                    new MySqlParameter("_language", language)
                }
            };

            return this.ExecuteStoredProcedure<AffectedCustomProperty>(sp);
        }

        /// <summary>
        /// Carries no target id: only the organisation, the node and the language are sent.
        /// </summary>
        public List<AffectedCustomProperty> GetAffectedCustomPropertiesByVersionRemoved(string orgId, string nodeId, string language)
        {
            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_custom_properties_status_by_version_removed",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_node_id", nodeId),
                    new MySqlParameter("_language", language)
                }
            };

            return this.ExecuteStoredProcedure<AffectedCustomProperty>(sp);
        }

        /// <summary>
        /// Like the version-removed check, this sends only the organisation, the node and the
        /// language, but to a different procedure.
        /// </summary>
        public List<AffectedCustomProperty> GetAffectedCustomPropertiesByNodeRemoved(string orgId, string nodeId, string language)
        {
            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_custom_properties_status_by_node_removed",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_node_id", nodeId),
                    new MySqlParameter("_language", language)
                }
            };

            return this.ExecuteStoredProcedure<AffectedCustomProperty>(sp);
        }

        /// <summary>
        /// The devices string is passed unchanged as _devices_xml, and nodeId goes as _new_node_id.
        /// The method neither builds nor checks the string, so its format is whatever the procedure
        /// parses.
        /// </summary>
        public List<AffectedCustomProperty> GetAffectedCustomPropertiesByDevicesMoved(string orgId, string devices, string nodeId, string language)
        {
            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_custom_properties_status_by_devices_moved",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_new_node_id", nodeId),
                    new MySqlParameter("_devices_xml", devices),
                    new MySqlParameter("_language", language)
                }
            };

            return this.ExecuteStoredProcedure<AffectedCustomProperty>(sp);
        }

        /// <summary>
        /// The modules string is passed unchanged as _modules_xml, next to the version id. Its
        /// format is left entirely to the procedure.
        /// </summary>
        public List<AffectedCustomProperty> GetAffectedCustomPropertiesByVersionUpdated(string orgId, string modules, string versionId, string language)
        {
            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_custom_properties_status_by_version_updated",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_modules_xml", modules),
                    new MySqlParameter("_version_id", versionId),
                    new MySqlParameter("_language", language)
                }
            };

            return this.ExecuteStoredProcedure<AffectedCustomProperty>(sp);
        }

        /// <summary>
        /// Runs the migration for a node and target version.
        /// </summary>
        public bool MigrateAffectedCustomPropertiesByNewVersion(string orgId, string nodeId, string newVersionId)
        {
            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_custom_properties_migrate_by_new_version",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_node_id", nodeId),
                    new MySqlParameter("_new_version_id", newVersionId)
                }
            };

            // Gives true only when the scalar converts to an int above zero. Zero or a null scalar
            // gives false.
            return Convert.ToInt32(this.ExecuteScalarStoredProcedure(sp)) > 0;
        }

        /// <summary>
        /// Same as the new-version migration, with the new parent id in place of the version.
        /// </summary>
        public bool MigrateAffectedCustomPropertiesByNewParent(string orgId, string nodeId, string newParentId)
        {
            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_custom_properties_migrate_by_new_parent",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_node_id", nodeId),
                    new MySqlParameter("_new_parent_id", newParentId)
                }
            };

            return Convert.ToInt32(this.ExecuteScalarStoredProcedure(sp)) > 0;
        }

        /// <summary>
        /// Sends only the organisation and the node, mirroring the version-removed check without
        /// its language.
        /// </summary>
        public bool MigrateAffectedCustomPropertiesByVersionRemoved(string orgId, string nodeId)
        {
            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_custom_properties_migrate_by_version_removed",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_node_id", nodeId)
                }
            };

            return Convert.ToInt32(this.ExecuteScalarStoredProcedure(sp)) > 0;
        }

        /// <summary>
        /// Sends only the organisation and the node, and reduces the scalar to a bool with the same
        /// above-zero rule.
        /// </summary>
        public bool MigrateAffectedCustomPropertiesByNodeRemoved(string orgId, string nodeId)
        {
            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_custom_properties_migrate_by_node_removed",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_node_id", nodeId)
                }
            };

            return Convert.ToInt32(this.ExecuteScalarStoredProcedure(sp)) > 0;
        }

        /// <summary>
        /// Takes a single deviceId, while GetAffectedCustomPropertiesByDevicesMoved takes a devices
        /// string, so this method handles one device per call. The node is again sent as
        /// _new_node_id.
        /// </summary>
        public bool MigrateAffectedCustomPropertiesByDeviceMoved(string orgId, string nodeId, string deviceId)
        {
            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_custom_properties_migrate_by_device_moved",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_new_node_id", nodeId),
                    new MySqlParameter("_device_id", deviceId)
                }
            };

            return Convert.ToInt32(this.ExecuteScalarStoredProcedure(sp)) > 0;
        }

        /// <summary>
        /// Forwards the modules string as _modules_xml unchanged, just as the matching check does.
        /// </summary>
        public bool MigrateAffectedCustomPropertiesByVersionUpdated(string orgId, string modules, string versionId)
        {
            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_custom_properties_migrate_by_version_updated",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_modules_xml", modules),
                    new MySqlParameter("_version_id", versionId)
                }
            };

            return Convert.ToInt32(this.ExecuteScalarStoredProcedure(sp)) > 0;
        }
        #endregion

        /// <summary>
        /// The body is empty, so disposing an instance runs no code in this file.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
