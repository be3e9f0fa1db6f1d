/*
 * Wraps calls to SQL Server stored procedures for subscriptions, global properties, database
 * health checks, notifications, device maintenance and custom-property status and migration. Every
 * method follows one pattern: build a fresh StoredProcedure holding the procedure name and
 * SqlParameter list, then pass it to a shared executor that returns a mapped list, a paginated
 * result or a single scalar. The methods keep no state between calls, so they can be called in any
 * order. The differences lie in how each method reads the result: taking the first row, returning
 * null or an empty model when no row comes back, or turning a scalar count into a bool or long.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.DA
{
    public partial class SqlDataAccess : IDataAccess
    {
        /// <summary>
        /// Removes one metadata value, keyed by the metadata id and device id pair. The scalar
        /// becomes a success flag: a returned 1 gives true, while 0 or a negative number gives
        /// false.
        /// </summary>
        public bool MetadataRemoveValue(MetadataValue metadataInfo)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_metadata_remove_value",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("metadata_id",metadataInfo.MetadataId),
                    new SqlParameter("device_id",metadataInfo.DeviceId)
                }
            };

            // The unboxing cast needs the scalar to be a boxed int. A long, a decimal, a null or a
            // DBNull result throws here instead of producing false.
            int value = (int)ExecuteScalarStoredProcedure(sp);
    
            return value > 0;
        }

        /// <summary>
        /// Returns this same instance rather than a new one, so callers share whatever the executor
        /// methods use.
        /// </summary>
        public IDataAccess GetDbDataAccess()
        {
            return this;
        }

        #region Database Health Monitor

        /// <summary>
        /// Reports read health for the given instance from the first row the procedure returns.
        /// </summary>
        public HealthDB CheckDbRead(string instance)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_health_check_db_read",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("instance", instance)
                }
            };

            // First() throws InvalidOperationException when the procedure returns no rows, so an
            // empty result shows up as an exception rather than a null HealthDB.
            return ExecuteStoredProcedure<HealthDB>(sp).First();
        }

        /// <summary>
        /// Write-side counterpart of CheckDbRead, built and read the same way, including the
        /// exception when no row comes back.
        /// </summary>
        public HealthDB CheckDbWrite(string instance)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_health_check_db_write",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("instance", instance)
                }
            };
            return ExecuteStoredProcedure<HealthDB>(sp).First();
        }

        #endregion Database Health Monitor
        #region Notifications

        /// <summary>
        /// Returns notifications filtered by language and active state. The list is passed through
        /// as the executor returns it, without being checked for empty.
        /// </summary>
        public List<NotificationModel> GetNotificationList(string lang, bool active)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_notifications_get_list_by_active",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("lang",lang),
                    new SqlParameter("active",active)
                }
            };

            return ExecuteStoredProcedure<NotificationModel>(sp);
        }

        #endregion Notifications
        #region AlrovelCloud DataAccess

        /// <summary>
        /// Looks up one subscription by its id and returns null when nothing matches, unlike the
        /// health checks, which throw on an empty result.
        /// </summary>
        public AlrovelCloudSubscription GetSubscriptionId(Guid subscriptionId)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_subscription_get_by_subscription_id",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("subscription_id",subscriptionId)
                }
            };

            // Uses the executor overload that also takes a string list, passing an empty one.
            var cloudSubscriptions = ExecuteStoredProcedure<AlrovelCloudSubscription>(sp, new List<string>());

            if (cloudSubscriptions.Count <= 0)
            {
                return null;
            }

            // If the procedure returns more than one row, only the first is kept and the rest are
            // ignored.
            return cloudSubscriptions[0];
        }

        /// <summary>
        /// Inserts a subscription from all of its fields. Each property is mapped to a snake_case
        /// procedure parameter, so a renamed procedure parameter must be changed here too.
        /// </summary>
        public bool SaveSubscription(AlrovelCloudSubscription subscription)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_subscription_insert",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("activation_id",subscription.ActivationId),
                    new SqlParameter("is_active",subscription.IsActive),
                    new SqlParameter("subscription_id",subscription.SubscriptionId),
                    new SqlParameter("is_managed",subscription.IsManaged),
                    new SqlParameter("management_url",subscription.ManagementUrl),
                    new SqlParameter("management_blob",subscription.ManagementBlob),
                    new SqlParameter("sku_id",subscription.SkuId),
                    new SqlParameter("name",subscription.Name),
                    new SqlParameter("description",subscription.Description),
                    new SqlParameter("subscription_type",subscription.SubscriptionType),
                    new SqlParameter("quantity",subscription.Quantity),
                    new SqlParameter("expiration_date",subscription.ExpirationDate),
                    new SqlParameter("termination_date",subscription.TerminationDate),
                    new SqlParameter("is_renewal_enabled",subscription.IsRenewalEnabled)
                }
            };

            // As in MetadataRemoveValue, the scalar must be a boxed int. Any positive value counts
            // as a successful insert.
            int value = (int)ExecuteScalarStoredProcedure(sp);

            return value > 0;
        }

        /// <summary>
        /// Fetches subscriptions that have expired but not been terminated. The procedure is given
        /// an empty parameter list, and paging of the result is left to
        /// ExecutePaginatedStoredProcedure.
        /// </summary>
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

        /// <summary>
        /// Activates a subscription for an organisation using its OrgId and ActivationId, and
        /// returns the Guid produced by the procedure as text.
        /// </summary>
        public string ActivateCloudSubscription(AlrovelCloudSubscription currentSubscription)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_subscription_activate",
                Parameters = new List<IDbDataParameter>{
                    new SqlParameter("org_id", currentSubscription.OrgId),
                    new SqlParameter("activation_id", currentSubscription.ActivationId),
                }
            };
            // The scalar is unboxed straight to Guid, so a null or non-Guid result throws.
            // ToString gives the standard hyphenated 36-character form.
            return ((Guid)ExecuteScalarStoredProcedure(sp)).ToString();
        }

        /// <summary>
        /// Passes ordering, search and paging values straight to the procedure, which does the
        /// filtering and paging. Unset nullable arguments such as ascend or pageSize go in as plain
        /// null, which SqlClient treats as a parameter with no value rather than as DBNull.
        /// </summary>
        public PaginatedData<AlrovelCloudSubscription> GetSubscriptionByOrgId(Guid orgId, string orderByColumn, bool? ascend, string query, int? currentPage, int? pageSize)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_subscription_get_by_org_id",
                Parameters = new List<IDbDataParameter>{
                    new SqlParameter("org_id",orgId),
                    new SqlParameter("order_by_column", orderByColumn),
                    new SqlParameter("ascend",ascend),
                    new SqlParameter("query",query),
                    new SqlParameter("current_page",currentPage),
                    new SqlParameter("page_size",pageSize)
                }
            };

            return ExecutePaginatedStoredProcedure<AlrovelCloudSubscription>(sp);
        }

        /// <summary>
        /// Gets quantity figures for the subscription model's organisation. Only OrgId is read from
        /// the model, and the peer-to-peer pin flag is forwarded as is_p2p_pin_request.
        /// </summary>
        public AlrovelCloudSubscriptionQuantity GetSubscriptionQuantityByOrg(AlrovelCloudSubscription subscriptionModel, bool isPeerToPeerPinRequest)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_subscription_quantity",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id",subscriptionModel.OrgId),
                    new SqlParameter("is_p2p_pin_request",isPeerToPeerPinRequest)
                }
            };
            
            // Same empty-list overload and first-row-or-null handling as GetSubscriptionId.
            var cloudSubscriptions = ExecuteStoredProcedure<AlrovelCloudSubscriptionQuantity>(sp, new List<string>());

            if (cloudSubscriptions.Count <= 0)
            {
                return null;
            }

            return cloudSubscriptions[0];
        }

        /// <summary>
        /// Finds a subscription by the model's ActivationId alone. Returns null when no row
        /// matches, and the first row when several do.
        /// </summary>
        public AlrovelCloudSubscription GetSubscriptionByActivationId(AlrovelCloudSubscription subscriptionModel)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_subscription_get_by_activation_id",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("activation_id",subscriptionModel.ActivationId)
                }
            };

            var cloudSubscriptions = ExecuteStoredProcedure<AlrovelCloudSubscription>(sp, new List<string>());

            if (cloudSubscriptions.Count <= 0)
            {
                return null;
            }

            return cloudSubscriptions[0];
        }

        /// <summary>
        /// Archives terminated devices and returns the procedure's scalar as a long, presumably a
        /// row count.
        /// </summary>
        public long ArchiveTerminatedDevices()
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_maintenance_archive_terminated_device",
                Parameters = new List<IDbDataParameter>()
            };

            // Convert.ToInt64 accepts any numeric boxed type, unlike the (int) unboxing casts
            // elsewhere. For example, a boxed long 5 or a boxed int 5 both become 5L here, whereas
            // (int) on the boxed long would throw.
            return Convert.ToInt64(ExecuteScalarStoredProcedure(sp));
        }

        /// <summary>
        /// Purges devices that were archived before and returns the scalar as a long. Calling
        /// ArchiveTerminatedDevices first is what supplies this step with archived rows.
        /// </summary>
        public long PurgeArchivedDevices()
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_maintenance_purge_archived_devices",
                Parameters = new List<IDbDataParameter>()
            };

            return Convert.ToInt64(ExecuteScalarStoredProcedure(sp));
        }

        /// <summary>
        /// Lists terminated subscriptions, optionally filtered by notification state. With the
        /// default null, has_been_notified is sent as a parameter with no value, so the procedure's
        /// own handling of that case decides the result.
        /// </summary>
        public PaginatedData<AlrovelCloudSubscription> GetCloudSubscriptionsTerminated(bool? hasBeenNotified = null)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_subscription_get_terminated",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("has_been_notified",hasBeenNotified)
                }
            };

            return ExecutePaginatedStoredProcedure<AlrovelCloudSubscription>(sp);
        }

        /// <summary>
        /// Sets a named flag on one subscription to an int value. The flag name is sent as an
        /// ordinary parameter value, not built into the SQL text, so the procedure decides which
        /// flag it matches.
        /// </summary>
        public long SetSubscriptionFlagById(Guid subscriptionId, string flag, int value)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_subscription_set_flag_by_id",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("subscription_id",subscriptionId),
                    new SqlParameter("flag", flag),
                    new SqlParameter("value",value)
                }
            };

            // The scalar is widened to long through Convert.ToInt64, so an int or bigint result
            // both work.
            return Convert.ToInt64(ExecuteScalarStoredProcedure(sp));
        }

        #endregion AlrovelCloud DataAccess

        /// <summary>
        /// Records a device check-in for the org and long token pair. The scalar result is
        /// discarded, so the caller gets no sign of whether any row was updated.
        /// </summary>
        public void UpdateLastCheckInDevice(string orgId, string longToken)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_update_last_check_in_device",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id",orgId),
                    new SqlParameter("long_token",longToken)
                }
            };

            ExecuteScalarStoredProcedure(sp);
        }

        #region Global Properties

        /// <summary>
        /// Returns every global property. The procedure takes no parameters, so the list is simply
        /// empty when none exist.
        /// </summary>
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

        /// <summary>
        /// Looks up one global property by key. When no row matches, it returns a new, blank
        /// GlobalPropertyModel rather than null, so callers must check the model's fields instead
        /// of testing for null.
        /// </summary>
        public GlobalPropertyModel GetGlobalPropertyByKey(string key)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_global_property_get_by_key",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("property_key",key)
                }
            };

            var properties = ExecuteStoredProcedure<GlobalPropertyModel>(sp);

            if (properties.Count <= 0)
            {
                // An object initializer with no assignments, which is the same as calling the
                // parameterless constructor.
                return new GlobalPropertyModel
                {

                };
            }

            return properties[0];
        }

        /// <summary>
        /// Updates a property value by key and returns the raw int scalar. Unlike the
        /// bool-returning methods, the number itself is handed to the caller to interpret.
        /// </summary>
        public int UpdateGlobalProperty(string key, string value)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_global_property_update_value",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("property_key",key),
                    new SqlParameter("property_value",value)
                }
            };

            // Throws if the scalar is not a boxed int, for example when the procedure returns
            // nothing and the executor yields null.
            return (int)ExecuteScalarStoredProcedure(sp);
        }

        #endregion Global Properties

        #region Custom Properties Property Status

        /// <summary>
        /// Lists the custom properties that moving a node to a new version would affect, with texts
        /// in the requested language. It only reads data, and pairs with
        /// MigrateAffectedCustomPropertiesByNewVersion, which uses the same org, node and version
        /// ids to apply the change.
        /// </summary>
        public List<AffectedCustomProperty> GetAffectedCustomPropertiesByNewVersion(string orgId, string nodeId, string newVersionId, string language)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_custom_properties_status_by_new_version",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id",orgId),
                    new SqlParameter("node_id",nodeId),
                    new SqlParameter("new_version_id",newVersionId),
                    new SqlParameter("language",language)
                }
            };

            return ExecuteStoredProcedure<AffectedCustomProperty>(sp);
        }

        /// <summary>
        /// Read-only preview of the custom properties affected when a node gets a new parent.
        /// MigrateAffectedCustomPropertiesByNewParent applies the change with the same ids.
        /// </summary>
        public List<AffectedCustomProperty> GetAffectedCustomPropertiesByNewParent(string orgId, string nodeId, string newParentId, string language)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_custom_properties_status_by_new_parent",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id",orgId),
                    new SqlParameter("node_id",nodeId),
                    new SqlParameter("new_parent_id",newParentId),
                    new SqlParameter("language",language)
                }
            };
            return ExecuteStoredProcedure<AffectedCustomProperty>(sp);
        }

        /// <summary>
        /// Previews the custom properties affected when a node's version is removed. The version is
        /// identified by the node alone, with no version id passed.
        /// </summary>
        public List<AffectedCustomProperty> GetAffectedCustomPropertiesByVersionRemoved(string orgId, string nodeId, string language)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_custom_properties_status_by_version_removed",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id",orgId),
                    new SqlParameter("node_id",nodeId),
                    new SqlParameter("language",language)
                }
            };

            return ExecuteStoredProcedure<AffectedCustomProperty>(sp);
        }

        /// <summary>
        /// Previews the custom properties affected when a node is removed, using the org and node
        /// ids plus the language for the returned texts.
        /// </summary>
        public List<AffectedCustomProperty> GetAffectedCustomPropertiesByNodeRemoved(string orgId, string nodeId, string language)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_custom_properties_status_by_node_removed",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id",orgId),
                    new SqlParameter("node_id",nodeId),
                    new SqlParameter("language",language)
                }
            };

            return ExecuteStoredProcedure<AffectedCustomProperty>(sp);
        }

        /// <summary>
        /// Previews the effect of moving devices to a node. The devices argument is sent as
        /// devices_xml, so it must already be XML text, and nodeId is the destination, sent as
        /// new_node_id.
        /// </summary>
        public List<AffectedCustomProperty> GetAffectedCustomPropertiesByDevicesMoved(string orgId, string devices, string nodeId, string language)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_custom_properties_status_by_devices_moved",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id",orgId),
                    new SqlParameter("new_node_id",nodeId),
                    new SqlParameter("devices_xml",devices),
                    new SqlParameter("language",language)
                }
            };

            return ExecuteStoredProcedure<AffectedCustomProperty>(sp);
        }

        /// <summary>
        /// Previews the effect of updating a version. The modules string goes in as modules_xml and
        /// must already be XML text the procedure can read.
        /// </summary>
        public List<AffectedCustomProperty> GetAffectedCustomPropertiesByVersionUpdated(string orgId, string modules, string versionId, string language)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_custom_properties_status_by_version_updated",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id",orgId),
                    new SqlParameter("modules_xml",modules),
                    new SqlParameter("version_id",versionId),
                    new SqlParameter("language",language)
                }
            };

            return ExecuteStoredProcedure<AffectedCustomProperty>(sp);
        }

        /// <summary>
        /// Applies the custom-property changes for a node moving to a new version, with the same
        /// ids as the matching preview. Returns true only when the int scalar is positive.
        /// </summary>
        public bool MigrateAffectedCustomPropertiesByNewVersion(string orgId, string nodeId, string newVersionId)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_custom_properties_migrate_by_new_version",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id",orgId),
                    new SqlParameter("node_id",nodeId),
                    new SqlParameter("new_version_id",newVersionId)
                }
            };

            // The same boxed-int requirement applies to this and every later migrate method: a
            // non-int scalar throws instead of returning false.
            int value = (int)ExecuteScalarStoredProcedure(sp);

            return value > 0;
        }

        /// <summary>
        /// Applies the new-parent migration. A scalar of 0 gives false, which callers cannot tell
        /// apart from a migration that made no changes.
        /// </summary>
        public bool MigrateAffectedCustomPropertiesByNewParent(string orgId, string nodeId, string newParentId)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_custom_properties_migrate_by_new_parent",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id",orgId),
                    new SqlParameter("node_id",nodeId),
                    new SqlParameter("new_parent_id",newParentId)
                }
            };

            int value = (int)ExecuteScalarStoredProcedure(sp);

            return value > 0;
        }

        /// <summary>
        /// Applies the migration for a removed node. Unlike the matching preview, it takes no
        /// language because nothing descriptive is returned.
        /// </summary>
        public bool MigrateAffectedCustomPropertiesByNodeRemoved(string orgId, string nodeId)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_custom_properties_migrate_by_node_removed",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id",orgId),
                    new SqlParameter("node_id",nodeId)
                }
            };

            int value = (int)ExecuteScalarStoredProcedure(sp);

            return value > 0;
        }

        /// <summary>
        /// Applies the migration for a removed version, identified by org and node only.
        /// </summary>
        public bool MigrateAffectedCustomPropertiesByVersionRemoved(string orgId, string nodeId)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_custom_properties_migrate_by_version_removed",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id",orgId),
                    new SqlParameter("node_id",nodeId)
                }
            };

            int value = (int)ExecuteScalarStoredProcedure(sp);

            return value > 0;
        }

        /// <summary>
        /// Migrates custom properties for a single moved device, sent as device_id, not the
        /// devices_xml list the preview takes. The nodeId argument is the destination, sent as
        /// new_node_id.
        /// </summary>
        public bool MigrateAffectedCustomPropertiesByDeviceMoved(string orgId, string nodeId, string deviceId)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_custom_properties_migrate_by_device_moved",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id",orgId),
                    new SqlParameter("new_node_id",nodeId),
                    new SqlParameter("device_id",deviceId)
                }
            };

            int value = (int)ExecuteScalarStoredProcedure(sp);

            return value > 0;
        }

        /// <summary>
        /// Applies the version-update migration for the modules in the XML string, using the same
        /// modules text and version id as the matching preview.
        /// </summary>
        public bool MigrateAffectedCustomPropertiesByVersionUpdated(string orgId, string modules, string versionId)
        {
            StoredProcedure sp = new StoredProcedure
            {
                Name = "usp_custom_properties_migrate_by_version_updated",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id",orgId),
                    new SqlParameter("modules_xml",modules),
                    new SqlParameter("version_id",versionId)
                }
            };

            int value = (int)ExecuteScalarStoredProcedure(sp);

            return value > 0;
        }

        #endregion Custom Properties Property Status

        /// <summary>
        /// The body is empty, so disposing performs no work and releases nothing from this type.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Plain carrier pairing a procedure name with its parameters. Each method above builds a new
    /// one per call, so parameter objects are never shared between executions.
    /// </summary>
    public class StoredProcedure
    {
        public string Name { get; set; }
        /// <summary>
        /// Every method here assigns a list, sometimes empty, so none of them passes the executors
        /// a null Parameters value.
        /// </summary>
        public List<IDbDataParameter> Parameters { get; set; }
    }
}
