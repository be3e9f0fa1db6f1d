/*
 * Maps device pairing, device PIN, organization and node operations onto named MySQL stored
 * procedures. Each method builds a StoredProcedure with MySqlParameter values and hands it to one
 * of the class's shared executors: ExecuteScalarStoredProcedure, ExecuteStoredProcedure,
 * ExecutePaginatedStoredProcedure, or the async ExecuteStoredProcedureAsync. Scalar results become
 * a Guid or a bool (count greater than zero). Row results usually yield their first row, or an
 * empty model when no row comes back. Lists of devices or properties are serialized into one XML
 * string parameter, and several overloads only forward to a sibling or throw
 * NotSupportedException.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.DA
{
    public partial class MySqlDataAccess : IDataAccess, IData, IDisposable
    {
        /// <summary>
        /// Pairs a device through a one-time token and returns the single scalar the procedure
        /// yields as a Guid.
        /// </summary>
        public Guid PairOtpDevice(string orgId, string otpToken, string longToken, string fqdn,
            string friendlyName, string email, int isHub)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_otp_device_pair",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_otp_token", otpToken),
                    new MySqlParameter("_long_token", longToken),
                    new MySqlParameter("_fqdn", fqdn),
                    new MySqlParameter("_friendly_name", friendlyName),
                    new MySqlParameter("_email", email == null ? DBNull.Value : (object)email),
                    new MySqlParameter("_is_hub", isHub)
                }
            };

            // The scalar is turned into text and parsed by the Guid constructor, which throws
            // FormatException when that text is not in a GUID format.
            return new Guid(this.ExecuteScalarStoredProcedure(storedProcedure).ToString());
        }

        /// <summary>
        /// Deletes one device by org and device id and returns whatever rows the procedure selects
        /// afterwards, mapped to Device.
        /// </summary>
        public List<Device> DeleteDevice(Device device)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_device_delete",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", device.OrgId),
                    new MySqlParameter("_device_id", device.DeviceId)
                }
            };

            return ExecuteStoredProcedure<Device>(storedProcedure);
        }

        /// <summary>
        /// Deletes many devices in one call by packing their ids into XML rather than issuing one
        /// procedure call per device.
        /// </summary>
        public List<Device> DeleteDeviceBulk(string orgId, List<Device> devices)
        {
            XmlDocument xml = new XmlDocument();
            // AppendChild returns the node it added, so the cast gives the root element that the
            // loop appends children to.
            XmlElement xmlRoot = (XmlElement)xml.AppendChild(xml.CreateElement("Devices"));
            foreach (Device device in devices)
            {
                // Ids {"a","b"} produce <Devices><Device device_id="a" /><Device device_id="b"
                // /></Devices>; XmlDocument escapes quotes and ampersands in ids, so the string
                // stays well formed. An empty list yields just <Devices />.
                XmlElement entryNode = (XmlElement)xmlRoot.AppendChild(xml.CreateElement("Device"));
                entryNode.SetAttribute("device_id", device.DeviceId);
            }

            // The org id travels as its own parameter; the XML carries only device ids.
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_device_bulk_delete",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_devices_xml", xml.InnerXml)
                }
            };

            return ExecuteStoredProcedure<Device>(storedProcedure);
        }

        /// <summary>
        /// Asks the procedure for a new short code for the device identified by org, FQDN and long
        /// token, passing the new expiry time.
        /// </summary>
        public Device RefreshDeviceShortCode(Device device)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_device_refresh_short_code",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", device.OrgId),
                    new MySqlParameter("_fqdn", device.Fqdn),
                    new MySqlParameter("_long_token", device.LongToken),
                    new MySqlParameter("_expire_datetime_utc", device.ExpireDatetimeUtc)
                }
            };

            // The six Device property names passed with the procedure are the fields this call
            // expects back from the result.
            List<Device> devices = ExecuteStoredProcedure<Device>(
                storedProcedure,
                new List<string> { "OrgId", "Fqdn", "FriendlyName", "ShortCode", "LongToken", "ExpireDatetimeUtc" });

            // Only the first row is used. With no rows, a default Device is returned instead of
            // null, so callers must inspect its fields to detect a miss.
            if (devices.Count > 0)
                return devices[0];
            return new Device();
        }

        /// <summary>
        /// Completes pairing by org and short code and returns the first matching row, or an empty
        /// Device.
        /// </summary>
        public Device PairDevice(Device device)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_device_pair",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", device.OrgId),
                    new MySqlParameter("_short_code", device.ShortCode)
                }
            };

            List<Device> devices = ExecuteStoredProcedure<Device>(storedProcedure);

            if (devices.Count > 0)
                return devices[0];
            return new Device();
        }

        /// <summary>
        /// Creates a device user for the email in the org.
        /// </summary>
        public bool DeviceUserCreate(string email, string orgId)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_device_user_create",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_email", email)
                }
            };

            // Convert.ToInt32 turns the scalar into a number, so 1 gives true and 0 gives false; a
            // DBNull scalar would make Convert.ToInt32 throw InvalidCastException.
            return Convert.ToInt32(this.ExecuteScalarStoredProcedure(storedProcedure)) > 0;
        }

        /// <summary>
        /// Overload kept for callers that also hold a Device; the device argument is not used, and
        /// the lookup goes by org and PIN only.
        /// </summary>
        public DeviceProperties LookUpDevicePin(string orgId, DeviceProperties properties, Device device)
        {
            return LookUpDevicePin(orgId, properties);
        }

        /// <summary>
        /// Looks a device up by org and long token. Only DeviceId, IsPaired and ExpireDatetimeUtc
        /// are named for the result, and an empty Device is returned when nothing matches.
        /// </summary>
        public Device GetDeviceStatus(Device device)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_device_get_status",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", device.OrgId),
                    new MySqlParameter("_long_token", device.LongToken)
                }
            };

            List<Device> devices = ExecuteStoredProcedure<Device>(storedProcedure, new List<string> { "DeviceId", "IsPaired", "ExpireDatetimeUtc" });

            if (devices.Count > 0)
                return devices[0];

            return new Device();
        }

        /// <summary>
        /// Flattens the key/value rows found for a PIN into one dictionary for the caller.
        /// </summary>
        public DeviceProperties LookUpDevicePin(string orgId, DeviceProperties properties)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_device_look_up_pin",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_pin", properties.Pin)
                }
            };
            // Each row is one property of the device that holds the PIN; a key of "ip" may appear
            // in several rows.
            List<DevicePinProperty> devicePinProperties = ExecuteStoredProcedure<DevicePinProperty>(storedProcedure);
            Dictionary<string, object> IPProperties = new Dictionary<string, object>();
            // All "ip" values are gathered in row order, so rows (ip,a), (ip,b), (name,n) later
            // become {"ipAddresses": [a, b], "name": n}.
            var IPList = devicePinProperties.Where(pp => pp.Key == "ip").Select(pp => pp.Value).ToArray();
            // With no rows the dictionary stays empty and has no "ipAddresses" key. If rows exist
            // but none is "ip", "ipAddresses" maps to an empty array.
            if (devicePinProperties.Count > 0)
            {
                IPProperties.Add("ipAddresses", IPList);
                // Dictionary.Add throws ArgumentException when two non-ip rows share a key, or
                // when a row's key is itself "ipAddresses".
                devicePinProperties.Where(pp => pp.Key != "ip").ToList()
                    .ForEach(pp => IPProperties.Add(pp.Key, pp.Value));
            }
            return new DeviceProperties { Properties = IPProperties };
        }

        /// <summary>
        /// Reports whether the PIN exists in the org: true when the scalar count is above zero.
        /// </summary>
        public bool LookupPinExistence(string orgId, string pin)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_device_look_up_pin_existence",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_pin", pin)
                }
            };

            return Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure)) > 0;
        }

        /// <summary>
        /// Overload that takes an org id; the org id is dropped and the call goes to the
        /// language-based overload with the remaining arguments unchanged.
        /// </summary>
        public PaginatedData<Permission> GetExistingPermissionList(string orgId, string language, string orderByColumn = null, bool? ascend = null, string query = null,
          int? currentPage = null, int? pageSize = null)
        {
            return GetExistingPermissionList(language, orderByColumn, ascend, query, currentPage, pageSize);
        }

        /// <summary>
        /// Reserves the requested PIN for the device in the org and returns the procedure's first
        /// row, or an empty DeviceProperties when there is none.
        /// </summary>
        public DeviceProperties ReserveDevicePin(string orgId, DeviceReservePin device)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_device_reserve_pin",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_device_id", device.DeviceId),
                    new MySqlParameter("_new_pin", device.Pin)
                }
            };

            List<DeviceProperties> deviceProperties = ExecuteStoredProcedure<DeviceProperties>(storedProcedure);

            if (deviceProperties.Count > 0)
                return deviceProperties[0];

            return new DeviceProperties();
        }

        /// <summary>
        /// Asks the procedure for an unused PIN in the org and returns the first row, or an empty
        /// DeviceProperties.
        /// </summary>
        public DeviceProperties GetFreePin(string orgId)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_device_get_free_pin",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId)
                }
            };

            List<DeviceProperties> deviceProperties = ExecuteStoredProcedure<DeviceProperties>(storedProcedure);

            if (deviceProperties.Count > 0)
                return deviceProperties[0];

            return new DeviceProperties();
        }

        /// <summary>
        /// Replaces or updates a device's properties by sending them as XML; the device is
        /// identified only by its long token, with no org id.
        /// </summary>
        public Device UpdateDeviceProperties(Device device, List<DevicePinProperty> xml)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement propertiesNode = (XmlElement)doc.AppendChild(doc.CreateElement("Properties"));

            foreach (DevicePinProperty item in xml)
            {
                // Each item becomes <Property Key=".." Value=".." IsPublic=".." /> in list order;
                // IsPublic is written as an attribute string, just like Key and Value.
                XmlElement itemNode = (XmlElement)propertiesNode.AppendChild(doc.CreateElement("Property"));
                itemNode.SetAttribute("Key", item.Key);
                itemNode.SetAttribute("Value", item.Value);
                itemNode.SetAttribute("IsPublic", item.IsPublic);
            }

            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_device_update_properties",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_long_token", device.LongToken),
                    new MySqlParameter("_properties_xml", doc.InnerXml)
                }
            };

            // Returns the first Device row the procedure selects after the update, or an empty
            // Device.
            List<Device> devices = ExecuteStoredProcedure<Device>(storedProcedure);

            if (devices.Count > 0)
                return devices[0];
            return new Device();
        }

        /// <summary>
        /// Lists devices with their PIN data for one page. The nullable filters, sort and paging
        /// arguments go through unchanged, so what a null means is decided by the procedure.
        /// </summary>
        public PaginatedData<DevicePin> GetAllDevicesByPins(string orgId, bool? hasPin, bool? isReserved, string orderByColumn = null, bool? ascend = null, string query = null,
            int? currentPage = null, int? pageSize = null, string includeColumns = null)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_device_get_all_pin",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_has_pin", hasPin),
                    new MySqlParameter("_is_reserved", isReserved),
                    new MySqlParameter("_order_by_column", orderByColumn),
                    new MySqlParameter("_ascend", ascend),
                    new MySqlParameter("_query", query),
                    new MySqlParameter("_current_page", currentPage),
                    new MySqlParameter("_page_size", pageSize)
                }
            };

            // ExecutePaginatedStoredProcedure wraps the rows in PaginatedData<DevicePin>.
            return ExecutePaginatedStoredProcedure<DevicePin>(storedProcedure);
        }

        /// <summary>
        /// Fetches the PIN data of the device found by org and long token, or an empty
        /// DeviceProperties.
        /// </summary>
        public DeviceProperties GetDevicePin(Device device)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_device_get_pin",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", device.OrgId),
                    new MySqlParameter("_long_token", device.LongToken)
                }
            };

            List<DeviceProperties> devicesProperties = ExecuteStoredProcedure<DeviceProperties>(storedProcedure);

            if (devicesProperties.Count > 0)
                return devicesProperties[0];
            return new DeviceProperties();
        }

        /// <summary>
        /// True when the procedure's scalar for the device's reserved state is above zero.
        /// </summary>
        public bool GetDevicePinReservedState(Device device)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_device_reserved_state",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", device.OrgId),
                    new MySqlParameter("_device_id", device.DeviceId)
                }
            };

            return Convert.ToInt32(this.ExecuteScalarStoredProcedure(storedProcedure)) > 0;
        }

        /// <summary>
        /// Assigns a PIN to the device found by org and long token. Of deviceProperties, only
        /// PinExpirationTime is read, and it is sent as the expiry in minutes.
        /// </summary>
        public DeviceProperties SetDevicePin(Device device, DeviceProperties deviceProperties)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_device_set_pin",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", device.OrgId),
                    new MySqlParameter("_long_token", device.LongToken),
                    new MySqlParameter("_expire_time_in_minutes", deviceProperties.PinExpirationTime)
                }
            };

            List<DeviceProperties> newDeviceProperties = ExecuteStoredProcedure<DeviceProperties>(storedProcedure);

            if (newDeviceProperties.Count > 0)
                return newDeviceProperties[0];
            return new DeviceProperties();
        }

        /// <summary>
        /// Resets the device's PIN by org and device id and returns the resulting row, or an empty
        /// DeviceProperties.
        /// </summary>
        public DeviceProperties ResetDevicePin(Device device)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_device_reset_pin",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", device.OrgId),
                    new MySqlParameter("_device_id", device.DeviceId)
                }
            };

            List<DeviceProperties> newDeviceProperties = ExecuteStoredProcedure<DeviceProperties>(storedProcedure);

            if (newDeviceProperties.Count > 0)
                return newDeviceProperties[0];
            return new DeviceProperties();
        }

        /// <summary>
        /// Returns every property row of the device, selected by device id alone. When onlyPublic
        /// is true, the procedure is asked for public properties only.
        /// </summary>
        public List<DeviceProperty> GetDevicePropertiesById(Device device, bool onlyPublic)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_device_get_properties",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_device_id", device.DeviceId),
                    new MySqlParameter("_only_public", onlyPublic)
                }
            };

            return ExecuteStoredProcedure<DeviceProperty>(storedProcedure);
        }

        /// <summary>
        /// Sets the device's org unit by name and reports success as a scalar count above zero.
        /// </summary>
        public bool AssignDeviceOrgUnit(string orgId, string deviceId, string currentOu)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_device_assign_orgunit_name",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_device_id", deviceId),
                    new MySqlParameter("_orgunit_name", currentOu)
                }
            };

            return Convert.ToInt32(this.ExecuteScalarStoredProcedure(storedProcedure)) > 0;
        }


        /// <summary>
        /// The parameter names here have no leading underscore. Names must match the procedure's
        /// declared parameters exactly, so keep them as they are unless the procedure changes.
        /// </summary>
        public List<Device> GetDevicesByEmail(string orgId, string email)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_get_devices_by_email",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("org_id", orgId),
                    new MySqlParameter("email", email)
                }
            };

            return ExecuteStoredProcedure<Device>(storedProcedure);
        }

        #region IDataAccess implementation
        /// <summary>
        /// Updates an org's name and description by id; true when the returned scalar count is
        /// above zero.
        /// </summary>
        public bool UpdateOrg(string id, string name, string description)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_org_update",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_id", id),
                    new MySqlParameter("_name", name),
                    new MySqlParameter("_description", description)
                }
            };

            return Convert.ToInt32(this.ExecuteScalarStoredProcedure(storedProcedure)) > 0;
        }

        /// <summary>
        /// Parameters is left unset because the procedure takes no arguments.
        /// </summary>
        public List<Org> GetAllOrgs()
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_org_get_all"
            };

            return ExecuteStoredProcedure<Org>(storedProcedure);
        }

        /// <summary>
        /// Returns null when no org has the name, unlike the other org lookups here, which return
        /// an empty Org, so callers must null-check this one.
        /// </summary>
        public Org GetOrgDetailsByName(string name)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_org_get_details_by_name",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_name", name)
                }
            };

            List<Org> orgs = ExecuteStoredProcedure<Org>(storedProcedure);

            if (orgs.Count > 0)
                return orgs[0];
            return null;
        }
        #endregion

        /// <summary>
        /// Synchronous form of the default-org lookup; returns the first row or an empty Org.
        /// </summary>
        public Org GetDefaultOrg()
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_org_get_default_org",
                Parameters = new List<IDbDataParameter>() { }
            };

            List<Org> orgs = ExecuteStoredProcedure<Org>(storedProcedure);

            if (orgs.Count > 0)
                return orgs[0];
            return new Org();
        }

        /// <summary>
        /// Same procedure and fallback as GetDefaultOrg, awaited through the async executor.
        /// </summary>
        public async Task<Org> GetDefaultOrgAsync()
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_org_get_default_org",
                Parameters = new List<IDbDataParameter>() { }
            };

            List<Org> orgs = await ExecuteStoredProcedureAsync<Org>(storedProcedure);

            return orgs.Count > 0 ? orgs[0] : new Org();
        }


        /// <summary>
        /// Looks an org up by id, naming OrgId, OrgName and OrgDescription for the result, and
        /// returns an empty Org when none matches.
        /// </summary>
        public Org GetOrgDetailsById(string id)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_org_get_details_by_id",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", id)
                }
            };

            List<Org> orgs = ExecuteStoredProcedure<Org>(storedProcedure, new List<string>() { "OrgId", "OrgName", "OrgDescription" });

            if (orgs.Count > 0)
                return orgs[0];
            return new Org();
        }

        /// <summary>
        /// Async twin of GetOrgDetailsById(string); same procedure, fields and empty-Org fallback.
        /// </summary>
        public async Task<Org> GetOrgDetailsByIdAsync(string id)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_org_get_details_by_id",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", id)
                }
            };

            List<Org> orgs = await ExecuteStoredProcedureAsync<Org>(storedProcedure, new List<string>() { "OrgId", "OrgName", "OrgDescription" });

            return orgs.Count > 0 ? orgs[0] : new Org();
        }
        /// <summary>
        /// The user-scoped lookup is not supported by this data access; any call throws
        /// NotSupportedException.
        /// </summary>
        public Org GetOrgDetailsById(string id, string userId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws NotSupportedException synchronously instead of returning a faulted task.
        /// </summary>
        public Task<Org> GetOrgDetailsByIdAsync(string id, string userId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Convenience overload that reads only org.OrgId, so org must not be null.
        /// </summary>
        public Org GetOrgDetailsById(Org org)
        {
            return GetOrgDetailsById(org.OrgId);
        }

        /// <summary>
        /// Free-trial status updates are not supported here; the call throws before any task is
        /// created.
        /// </summary>
        public Task<bool> UpdateOrgFreeTrialStatusAsync(string orgId, bool freeTrialAvailableOrgFlag)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Async convenience overload that forwards org.OrgId to the string-based async lookup.
        /// </summary>
        public async Task<Org> GetOrgDetailsByIdAsync(Org org)
        {
            return await GetOrgDetailsByIdAsync(org.OrgId);
        }


        /// <summary>
        /// Fetches a node by org and node id, naming NodeId, NodeName, ParentId and IsHub for the
        /// result, or returns an empty NodesModel.
        /// </summary>
        public NodesModel GetNodeDetailsById(string orgId, NodesModel node)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_node_get_details",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_node_id", node.NodeId)
                }
            };

            List<NodesModel> nodes = ExecuteStoredProcedure<NodesModel>(storedProcedure, new List<string>() { "NodeId", "NodeName", "ParentId", "IsHub" });

            if (nodes.Count > 0)
                return nodes[0];
            return new NodesModel();
        }

        /// <summary>
        /// Resolves a node's configuration in two steps: a procedure first yields the node's
        /// version id and inherit flag, then GetVersionDetails loads the full version.
        /// </summary>
        public ConfigurationsModel GetNodeVersion(string orgId, NodesModel node, string language)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_node_get_version",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_node_id", node.NodeId)
                }
            };

            List<ConfigurationsModel> versions = ExecuteStoredProcedure<ConfigurationsModel>(storedProcedure);

            // Full details are loaded only when a row exists and its VersionId is not null;
            // otherwise an empty ConfigurationsModel is returned.
            var v = versions.Count > 0 && versions[0].VersionId != null
                ? GetVersionDetails(orgId, versions[0].VersionId, language)
                : new ConfigurationsModel();
            // IsInherit overwrites whatever GetVersionDetails set. Row (VersionId "v1", IsInherit
            // true) gives true; no row, or a null VersionId, gives false.
            v.IsInherit = versions.Count > 0 && versions[0].VersionId != null && versions[0].IsInherit;
            return v;
        }

        /// <summary>
        /// Finds a node by name and hub flag within the org, naming NodeId, NodeName and ParentId
        /// for the result; an empty NodesModel is returned when none matches.
        /// </summary>
        public NodesModel GetNodeByName(string orgId, NodesModel node)
        {
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_node_get_by_name",
                Parameters = new List<IDbDataParameter>
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_node_name", node.NodeName),
                    new MySqlParameter("_is_hub", node.IsHub)
                }
            };
            List<NodesModel> nodes = ExecuteStoredProcedure<NodesModel>(storedProcedure, new List<string>() { "NodeId", "NodeName", "ParentId" });

            if (nodes.Count > 0)
                return nodes[0];
            return new NodesModel();
        }
    }
}
