/*
 * Reads and writes devices, device pins, device properties and organizations through SQL Server
 * stored procedures. Each method builds a StoredProcedure with a procedure name and SqlParameters,
 * then hands it to one of the class's execute helpers: scalar, row list, paginated, or their async
 * forms. It then shapes what comes back. Most single-record reads take the first row and fall back
 * to a fresh empty object, and scalar writes compare an integer count against zero or one. Two
 * methods pack a list into one XML string parameter, and one method regroups key/value rows into a
 * dictionary. Besides those helpers, the methods share no state and need no call order.
 */
using Intel.Alrovel.Server.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Data;

using System.Data.SqlClient;
using System.Xml;
using System.Threading.Tasks;

namespace Intel.Alrovel.Server.DA
{
    /// <summary>
    /// Implements the interface to the Microsoft SQL Server Repository. 
    /// </summary>
    public partial class SqlDataAccess : IDataAccess, IData, IDisposable
    {
        /// <summary>
        /// Pairs the otp device.
        /// </summary>
        /// <param name="longToken">The long token.</param>
        /// <param name="fqdn">The FQDN.</param>
        /// <param name="friendlyName">Name of the friendly.</param>
        /// <returns>Id</returns>
        public Guid PairOtpDevice(string orgId, string otpToken, string longToken, string fqdn, string friendlyName, string email, int isHub)
        {
            // Every argument goes to usp_otp_device_pair. Email is the only one mapped to
            // DBNull.Value when null, because a SqlParameter whose Value is a plain null supplies
            // no value at all rather than SQL NULL. isHub is sent as whatever integer the caller
            // passes.
            StoredProcedure storedProcedure = new StoredProcedure()
            {
                Name = "usp_otp_device_pair",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("otp_token", otpToken),
                    new SqlParameter("long_token", longToken),
                    new SqlParameter("fqdn", fqdn),
                    new SqlParameter("friendly_name", friendlyName),
                    new SqlParameter("email", email ?? (object)DBNull.Value),
                    new SqlParameter("is_hub", isHub),
                }
            };

            // The scalar arrives as an untyped object, and its runtime type is not checked before
            // the conversion below.
            var deviceId = ExecuteScalarStoredProcedure(storedProcedure);

            // The value goes through ToString and then the Guid string constructor, so the scalar
            // may be a boxed Guid or GUID-formatted text; a Guid's default text parses back to an
            // equal Guid. A null scalar throws NullReferenceException at ToString. Text in no GUID
            // format throws FormatException, so failure surfaces as an exception and never as an
            // empty Guid.
            Guid guid = new Guid(deviceId.ToString());

            return guid;
        }

        /// <summary>
        /// Deletes the device.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>List of devices.</returns>
        public List<Device> DeleteDevice(Device device)
        {
            // The delete is keyed by both the device's OrgId and DeviceId. The method hands back
            // whatever rows the procedure yields, mapped to Device, without filtering or checking
            // them.
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_device_delete",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", device.OrgId),
                    new SqlParameter("device_id", device.DeviceId)
                }
            };

            return ExecuteStoredProcedure<Device>(storedProcedure);
        }

        /// <summary>
        /// Sends the ids of many devices in one XML parameter, so a single procedure call covers
        /// the whole list instead of one DeleteDevice call per device. Only DeviceId is read from
        /// each device. The org comes from the orgId argument, not from each device's OrgId.
        /// </summary>
        public List<Device> DeleteDeviceBulk(string orgId, List<Device> devices)
        {
            // Building the XML through the DOM rather than by string concatenation means
            // XmlDocument escapes special characters in the ids.
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement rootNode = (XmlElement)xmlDoc.AppendChild(xmlDoc.CreateElement("Devices"));
            // Example: devices with ids "a" and "b" produce <Devices><Device device_id="a"
            // /><Device device_id="b" /></Devices>. An empty list leaves the Devices root with no
            // children, and a null list throws at the foreach. Duplicate devices are not removed,
            // so the same id can appear twice.
            foreach (var device in devices)
            {
                XmlElement attrNode = (XmlElement)rootNode.AppendChild(xmlDoc.CreateElement("Device"));
                // SetAttribute escapes ampersands, angle brackets and quotes in the value, so the
                // serialized string stays well-formed whatever the id contains.
                attrNode.SetAttribute("device_id", device.DeviceId);
            }

            var storedProcedure = new StoredProcedure
            {
                Name = "usp_device_bulk_delete",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("devices_xml", xmlDoc.InnerXml)
                }
            };

            return ExecuteStoredProcedure<Device>(storedProcedure);
        }

        /// <summary>
        /// Refreshes the device short code.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>Device with new shortcode.</returns>
        public Device RefreshDeviceShortCode(Device device)
        {
            // The device is located by org, FQDN and long token. The caller supplies the new
            // expiry instant through device.ExpireDatetimeUtc.
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_device_refresh_short_code",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", device.OrgId),
                    new SqlParameter("fqdn", device.Fqdn),
                    new SqlParameter("long_token", device.LongToken),
                    new SqlParameter("expire_datetime_utc", device.ExpireDatetimeUtc)
                }
            };

            // Unlike PairDevice, this call hands the helper a second argument that names six
            // Device members along with the procedure. GetDeviceStatus passes its own three-name
            // list in the same way.
            List<Device> devices = ExecuteStoredProcedure<Device>(storedProcedure, new List<string> { "OrgId", "Fqdn", "FriendlyName", "ShortCode", "LongToken", "ExpireDatetimeUtc" });

            // Only the first row is used and any further rows are ignored. With no rows the result
            // is a new Device rather than null, so a caller detects "not found" by inspecting its
            // fields.
            return devices.Count > 0 ? devices[0] : new Device();
        }

        /// <summary>
        /// Pairs the device.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>Paired device.</returns>
        public Device PairDevice(Device device)
        {
            // Pairing is looked up by the short code within the given org. Only OrgId and
            // ShortCode are read from the argument.
            StoredProcedure storedProcedure = new StoredProcedure
            {
                Name = "usp_device_pair",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", device.OrgId),
                    new SqlParameter("short_code", device.ShortCode)
                }
            };

            var devices = ExecuteStoredProcedure<Device>(storedProcedure);
            // As in the other single-device reads, a missing row yields an empty Device rather
            // than null.
            return devices.Count > 0 ? devices[0] : new Device();
        }

        /// <summary>
        /// Creates the device user.
        /// </summary>
        /// <param name="email">The email.</param>
        /// <param name="orgId">The organization unique identifier.</param>
        /// <returns>True if successful.</returns>
        public bool DeviceUserCreate(string email, string orgId)
        {
            // Registers an email for device use within an org and reports success from the scalar
            // the procedure returns.
            StoredProcedure storedProcedure = new StoredProcedure()
            {
                Name = "usp_device_user_create",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("email", email)
                }
            };
            // The (int) cast unboxes, so the scalar must be a boxed Int32. A null, DBNull, long or
            // decimal throws InvalidCastException instead of giving false. A positive value gives
            // true, and zero or a negative value gives false.
            return (int)ExecuteScalarStoredProcedure(storedProcedure) > 0 ? true : false;
        }

        /// <summary>
        /// Gets the device status.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>Device if found, else new Device.</returns>
        public Device GetDeviceStatus(Device device)
        {
            // Status is looked up by the long token within the org, not by device id.
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_device_get_status",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", device.OrgId),
                    new SqlParameter("long_token", device.LongToken)
                }
            };

            // Passes three Device member names with the procedure, in the same form
            // RefreshDeviceShortCode uses.
            var devices = ExecuteStoredProcedure<Device>(storedProcedure, new List<string> { "DeviceId", "IsPaired", "ExpireDatetimeUtc" });

            return devices.Count > 0 ? devices[0] : new Device();
        }

        /// <summary>
        /// Looks up device pin.
        /// </summary>
        /// <param name="orgId">The organization unique identifier.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="device">The device.</param>
        /// <returns>Properties of device pin.</returns>
        public DeviceProperties LookUpDevicePin(string orgId, DeviceProperties properties, Device device = null)
        {
            // Turns the key/value rows stored for a pin into one dictionary. Only properties.Pin
            // is read from the properties argument.
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_device_look_up_pin",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("pin", properties.Pin)
                }
            };

            // Each row is a DevicePinProperty with a string Key and Value. A key may repeat, which
            // is how several "ip" rows can arrive.
            var propertyXml = ExecuteStoredProcedure<DevicePinProperty>(storedProcedure);

            Dictionary<string, Object> lookUpProperties = new Dictionary<string, object>();

            // Gathers the value of every row keyed exactly "ip", in row order. The comparison is
            // ordinal and case-sensitive, so "IP" is not collected here.
            string[] ipAddresses = propertyXml.Where(pp => pp.Key == "ip").Select(pp => pp.Value).ToArray();

            // With no rows the dictionary stays empty and has no "ipAddresses" entry. With rows
            // but none keyed "ip", "ipAddresses" is still added and holds an empty array.
            if (propertyXml.Count > 0)
            {
                lookUpProperties.Add("ipAddresses", ipAddresses);
                // Example: rows (ip, a), (ip, b), (name, x) give { "ipAddresses": ["a", "b"],
                // "name": "x" }. Dictionary.Add throws ArgumentException if a non-ip key repeats
                // or equals "ipAddresses", so such rows fail the whole lookup instead of
                // overwriting.
                propertyXml.Where(pp => pp.Key != "ip").ToList().ForEach((pp) =>
                {
                    lookUpProperties.Add(pp.Key, pp.Value);
                });
            }

            // Always returns a new object holding only the dictionary. The Pin passed in is not
            // copied into it.
            return new DeviceProperties { Properties = lookUpProperties };
        }

        /// <summary>
        /// Reports whether a pin exists in an org by comparing a scalar count to zero.
        /// </summary>
        public bool LookupPinExistence(string orgId, string pin)
        {
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_device_look_up_pin_existence",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("pin", pin)
                }
            };

            // The same unboxing rule as DeviceUserCreate applies: anything other than a boxed
            // Int32 throws InvalidCastException.
            var propertyXml = (int)ExecuteScalarStoredProcedure(storedProcedure);

            return propertyXml > 0;
        }

        /// <summary>
        /// Reserves the device pin.
        /// </summary>
        /// <param name="orgId">The organization unique identifier.</param>
        /// <param name="device">The device.</param>
        /// <returns>Device Properties with pin.</returns>
        public DeviceProperties ReserveDevicePin(string orgId, DeviceReservePin device)
        {
            // Sends the device id and the requested pin as new_pin. The first row returned becomes
            // the result, or an empty DeviceProperties if there is none.
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_device_reserve_pin",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("device_id", device.DeviceId),
                    new SqlParameter("new_pin", device.Pin)
                }
            };

            var deviceProperty = ExecuteStoredProcedure<DeviceProperties>(storedProcedure);
            return deviceProperty.Count > 0 ? deviceProperty[0] : new DeviceProperties();
        }

        /// <summary>
        /// Gets the free pin.
        /// </summary>
        /// <param name="orgId">The organization unique identifier.</param>
        /// <returns>Device Properties with pin.</returns>
        public DeviceProperties GetFreePin(string orgId)
        {
            // Only the org is sent. Which pin counts as free is decided inside
            // usp_device_get_free_pin.
            var storedProcedure = new StoredProcedure()
            {
                Name = "usp_device_get_free_pin",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                }
            };

            // A missing row yields an empty DeviceProperties, so a caller must check its pin
            // rather than test for null.
            var devicePin = ExecuteStoredProcedure<DeviceProperties>(storedProcedure);
            return devicePin.Count > 0 ? devicePin[0] : new DeviceProperties();
        }

        /// <summary>
        /// Sets the device propeties.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="xml">The properties.</param>
        /// <returns>Updated Device.</returns>
        public Device UpdateDeviceProperties(Device device, List<DevicePinProperty> xml)
        {
            // Despite its name, the xml argument is a list of properties. They are serialized here
            // into one XML string so the whole set reaches the procedure in a single call.
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement rootNode = (XmlElement)xmlDoc.AppendChild(xmlDoc.CreateElement("Properties"));
            // Example: one property with Key "k", Value "v" and IsPublic "p" gives
            // <Properties><Property Key="k" Value="v" IsPublic="p" /></Properties>. An empty list
            // sends just the root element, and a null list throws at the foreach.
            foreach (var property in xml)
            {
                XmlElement attrNode = (XmlElement)rootNode.AppendChild(xmlDoc.CreateElement("Property"));
                attrNode.SetAttribute("Key", property.Key);
                attrNode.SetAttribute("Value", property.Value);
                // IsPublic is written as the string the model holds, unchanged. Attribute values
                // are escaped by the DOM in the same way as in DeleteDeviceBulk.
                attrNode.SetAttribute("IsPublic", property.IsPublic);
            }

            // The device is identified only by its long token. Its OrgId and DeviceId are not sent
            // to the procedure.
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_device_update_properties",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("long_token", device.LongToken),
                    new SqlParameter("properties_xml", xmlDoc.InnerXml),
                }
            };

            var devices = ExecuteStoredProcedure<Device>(storedProcedure);

            // The updated device is the first returned row, or an empty Device when the procedure
            // returns none.
            return devices.Count > 0 ? devices[0] : new Device();
        }

        /// <summary>
        /// Gets All Devices by Pin and Reserved.
        /// </summary>
        /// <param name="orgId">The organization unique identifier.</param>
        /// <param name="hasPin">The has pin.</param>
        /// <param name="isReserved">The is reserved.</param>
        /// <returns>Paginated list of Devices.</returns>
        public PaginatedData<DevicePin> GetAllDevicesByPins(string orgId, bool? hasPin, bool? isReserved, string orderByColumn = null, Boolean? ascend = null, string query = null, int? currentPage = null, int? pageSize = null, string includeColumns = null)
        {
            // hasPin and isReserved are the optional filters. Ordering column, direction, search
            // text, page number and page size pass straight through to the procedure, which owns
            // the filtering and paging.
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_device_get_all_pin",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("has_pin", hasPin),
                    new SqlParameter("is_reserved", isReserved),
                    new SqlParameter("order_by_column", orderByColumn),
                    new SqlParameter("ascend", ascend),
                    new SqlParameter("query", query),
                    new SqlParameter("current_page", currentPage),
                    new SqlParameter("page_size", pageSize)
                }
            };

            // The paginated helper builds the PaginatedData result from the procedure's output.
            return ExecutePaginatedStoredProcedure<DevicePin>(storedProcedure);
        }

        /// <summary>
        /// Gets the device pin.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>Device Properties with Pin</returns>
        public DeviceProperties GetDevicePin(Device device)
        {
            // The pin is looked up by the device's org and long token, not by device id.
            var storedProcedure = new StoredProcedure()
            {
                Name = "usp_device_get_pin",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", device.OrgId),
                    new SqlParameter("long_token", device.LongToken)
                }
            };
            var propertyXml = ExecuteStoredProcedure<DeviceProperties>(storedProcedure);
            return propertyXml.Count > 0 ? propertyXml[0] : new DeviceProperties();
        }

        /// <summary>
        /// Gets the state of the device pin reserved.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>Reserved state.</returns>
        public bool GetDevicePinReservedState(Device device)
        {
            // Whether a device's pin is reserved is derived from a scalar compared to zero.
            var storedProcedure = new StoredProcedure()
            {
                Name = "usp_device_reserved_state",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", device.OrgId),
                    new SqlParameter("device_id", device.DeviceId)
                }
            };

            // The same unboxing rule as DeviceUserCreate applies; a positive integer means
            // reserved.
            return (int)ExecuteScalarStoredProcedure(storedProcedure) > 0 ? true : false;
        }

        /// <summary>
        /// Sets the device pin.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="deviceProperties">The device properties.</param>
        /// <returns>Device Properties.</returns>
        public DeviceProperties SetDevicePin(Device device, DeviceProperties deviceProperties)
        {
            // Only PinExpirationTime is read from deviceProperties, and it is sent as
            // expire_time_in_minutes. The device is identified by its org and long token.
            var storedProcedure = new StoredProcedure()
            {
                Name = "usp_device_set_pin",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", device.OrgId),
                    new SqlParameter("long_token", device.LongToken),
                    new SqlParameter("expire_time_in_minutes", deviceProperties.PinExpirationTime)
                }
            };

            var devicePin = ExecuteStoredProcedure<DeviceProperties>(storedProcedure);
            return devicePin.Count > 0 ? devicePin[0] : new DeviceProperties();
        }

        /// <summary>
        /// Updates the device lastcheck in timestamp.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>True if successful.</returns>
        public bool UpdateDeviceLastcheckIn(Device device)
        {
            // Records a device check-in by device id and org.
            var storedProcedure = new StoredProcedure()
            {
                Name = "usp_device_update_lastcheckin",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("device_id", device.DeviceId),
                    new SqlParameter("org_id", device.OrgId)
                }
            };

            // Convert.ToInt32 accepts any convertible numeric value or numeric string and returns
            // 0 for null. Here a null or zero scalar gives false without throwing, unlike the
            // (int) unboxing used by the other scalar methods.
            return Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure)) == 0 ? false : true;
        }

        /// <summary>
        /// Resets the device pin.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>Pin Reset.</returns>
        public DeviceProperties ResetDevicePin(Device device)
        {
            // Resets the pin of the device named by org and device id. The first returned row
            // becomes the result, or an empty DeviceProperties if there is none.
            var storedProcedure = new StoredProcedure()
            {
                Name = "usp_device_reset_pin",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", device.OrgId),
                    new SqlParameter("device_id", device.DeviceId),
                }
            };

            var deviceProperty = ExecuteStoredProcedure<DeviceProperties>(storedProcedure);
            return deviceProperty.Count > 0 ? deviceProperty[0] : new DeviceProperties();
        }

        /// <summary>
        /// Gets the device properties by identifier.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>List of properties for the device.</returns>
        public List<DeviceProperty> GetDevicePropertiesById(Device device, bool onlyPublic)
        {
            // Properties are fetched by device id alone, with no org parameter. onlyPublic is
            // handed to the procedure to decide which properties come back.
            var storedProcedure = new StoredProcedure()
            {
                Name = "usp_device_get_properties",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("device_id", device.DeviceId),
                    new SqlParameter("only_public", onlyPublic),
                }
            };
            return ExecuteStoredProcedure<DeviceProperty>(storedProcedure);
        }

        /// <summary>
        /// Gets the devices by email.
        /// </summary>
        /// <param name="email">The email.</param>
        /// <returns>List of devices.</returns>
        public List<Device> GetDevicesByEmail(string orgId, string email)
        {
            // Lists the devices tied to an email within one org. The returned list is whatever
            // rows the procedure yields.
            var storedProcedure = new StoredProcedure()
            {
                Name = "usp_get_devices_by_email",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("email", email),
                }
            };

            return ExecuteStoredProcedure<Device>(storedProcedure);
        }

        /// <summary>
        /// Updates the organization.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        /// <returns>true if successful else false.</returns>
        public bool UpdateOrg(string id, string name, string description)
        {
            // Sends the org's id, name and description to usp_org_update.
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_org_update",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("id", id),
                    new SqlParameter("name", name),
                    new SqlParameter("description", description)
                }
            };

            // The scalar must unbox as an Int32, and a positive value means the update took
            // effect.
            return (int)ExecuteScalarStoredProcedure(storedProcedure) > 0 ? true : false;
        }

        /// <summary>
        /// Gets the organization details by name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>Org details.</returns>
        public Org GetOrgDetailsByName(string name)
        {
            // Looks an org up by its name rather than by id.
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_org_get_details_by_name",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("name", name)
                }
            };

            List<Org> orgs = ExecuteStoredProcedure<Org>(storedProcedure);
            // Unlike the id-based lookups, which return an empty Org, this returns null when no
            // org matches, so callers must null-check the result.
            return orgs.Count > 0 ? orgs[0] : null;
        }

        /// <summary>
        /// Gets all orgs.
        /// </summary>
        /// <returns>List of orgs.</returns>
        public List<Org> GetAllOrgs()
        {
            // No Parameters are set, so the list stays at whatever StoredProcedure initializes it
            // to. GetDefaultOrg, by contrast, assigns an empty list explicitly.
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_org_get_all"
            };
            return ExecuteStoredProcedure<Org>(storedProcedure);
        }

        /// <summary>
        /// Gets the default org.
        /// </summary>
        /// <returns>Default org.</returns>
        public Org GetDefaultOrg()
        {
            // The procedure takes no inputs, so an empty parameter list is supplied.
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_org_get_default_org",
                Parameters = new List<IDbDataParameter>()
            };
            List<Org> orgs = ExecuteStoredProcedure<Org>(storedProcedure);
            // With no default org configured, the result is an empty Org rather than null.
            return orgs.Count > 0 ? orgs[0] : new Org();
        }

#pragma warning disable 1998
        /// <summary>
        /// Gets the default org asynchronously.
        /// </summary>
        /// <returns>Default org.</returns>
        public async Task<Org> GetDefaultOrgAsync()
        {
            // Mirrors GetDefaultOrg through the async helper. The procedure name and the empty-Org
            // fallback match, so a change to one should be made to both.
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_org_get_default_org",
                Parameters = new List<IDbDataParameter>()
            };

            // Awaiting the helper frees the calling thread during the database round trip. The
            // fallback below runs once the rows are back.
            List<Org> orgs = await ExecuteStoredProcedureAsync<Org>(storedProcedure);
            return orgs.Count > 0 ? orgs[0] : new Org();
        }
#pragma warning restore 1998

        /// <summary>
        /// Gets the organization details by identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns>Org details.</returns>
        public Org GetOrgDetailsById(string id)
        {
            // An id that matches nothing yields an empty Org rather than null, unlike
            // GetOrgDetailsByName.
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_org_get_details_by_id",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", id)
                }
            };

            List<Org> orgs = ExecuteStoredProcedure<Org>(storedProcedure);
            return orgs.Count > 0 ? orgs[0] : new Org();
        }

#pragma warning disable 1998
        /// <summary>
        /// Gets the organization details by identifier asynchronously.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns>Org details.</returns>
        public async Task<Org> GetOrgDetailsByIdAsync(string id)
        {
            // The async twin of GetOrgDetailsById(string) calls the same procedure with the same
            // parameter, so the two must change together.
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_org_get_details_by_id",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", id)
                }
            };

            List<Org> orgs = await ExecuteStoredProcedureAsync<Org>(storedProcedure);
            return orgs.Count > 0 ? orgs[0] : new Org();
        }
#pragma warning restore 1998

        /// <summary>
        /// Gets the organization details by identifier and user identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="userId">User identifier.</param>
        /// <returns>Org details.</returns>
        public Org GetOrgDetailsById(string id, string userId)
        {
            // Sends both org id and user id to a separate procedure, so the org comes back only
            // under that procedure's rules for the user's access. No match yields an empty Org.
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_org_get_details_by_id_user_org_permission",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", id),
                    new SqlParameter("user_id", userId)
                }
            };

            List<Org> orgs = ExecuteStoredProcedure<Org>(storedProcedure);
            return orgs.Count > 0 ? orgs[0] : new Org();
        }

#pragma warning disable 1998
        /// <summary>
        /// Gets the organization details by identifier and user identifier asynchronously.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="userId">User identifier.</param>
        /// <returns>Org details.</returns>
        public async Task<Org> GetOrgDetailsByIdAsync(string id, string userId)
        {
            // The async twin of the two-argument GetOrgDetailsById uses the same procedure and
            // parameters.
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_org_get_details_by_id_user_org_permission",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", id),
                    new SqlParameter("user_id", userId)
                }
            };

            List<Org> orgs = await ExecuteStoredProcedureAsync<Org>(storedProcedure);
            return orgs.Count > 0 ? orgs[0] : new Org();
        }
#pragma warning restore 1998

        /// <summary>
        /// Gets the organization details by org.
        /// </summary>
        /// <param name="org">The org.</param>
        /// <returns>Org details.</returns>
        public Org GetOrgDetailsById(Org org)
        {
            // Only OrgId is read from the org, and the call delegates to the string overload. A
            // null org throws NullReferenceException.
            return GetOrgDetailsById(org.OrgId);
        }

        /// <summary>
        /// Updates the free trial status.
        /// </summary>
        /// <param name="orgId">The organization identifier.</param>
        /// <param name="freeTrialAvailableOrgFlag">if set to <c>true</c> [free trial available org flag].</param>
        /// <returns>True if exactly one org was updated.</returns>
        public async Task<bool> UpdateOrgFreeTrialStatusAsync(string orgId, bool freeTrialAvailableOrgFlag)
        {
            // Sets or clears an org's free-trial availability flag, which is sent as a SQL bit
            // parameter.
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_org_update_free_trial_status",
                Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("is_free_trial_available", freeTrialAvailableOrgFlag)
                }
            };

            // Success requires the scalar to be exactly 1, stricter than the greater-than-zero
            // tests elsewhere. A result of 0 or 2 both give false. The scalar must also unbox as
            // an Int32.
            return (int)(await ExecuteScalarStoredProcedureAsync(storedProcedure)) == 1;
        }

        /// <summary>
        /// Gets the organization details by org.
        /// </summary>
        /// <param name="org">The org.</param>
        /// <returns>Org details.</returns>
        public async Task<Org> GetOrgDetailsByIdAsync(Org org)
        {
            // Reads only OrgId and awaits the single-argument async lookup, so an unmatched id
            // gives an empty Org.
            return await GetOrgDetailsByIdAsync(org.OrgId);
        }

        /// <summary>
        /// Gets the organizations.
        /// </summary>
        /// <returns>List of orgs.</returns>
        public PaginatedData<Org> GetOrgs(string userId, string orderByColumn = null, Boolean? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            // Lists the orgs visible to a user. Sorting, search and paging values go through
            // unchanged to usp_org_get_list.
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_org_get_list",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("user_id", userId),
                        new SqlParameter("order_by_column", orderByColumn),
                        new SqlParameter("ascend", ascend),
                        new SqlParameter("query", query),
                        new SqlParameter("current_page", currentPage),
                        new SqlParameter("page_size", pageSize)
                    }
            };

            // The paginated helper assembles the PaginatedData result from the procedure's output.
            return ExecutePaginatedStoredProcedure<Org>(storedProcedure);
        }

#pragma warning disable 1998
        /// <summary>
        /// Gets the organizations.
        /// </summary>
        /// <param name="userId">The user unique identifier.</param>
        /// <param name="orderByColumn">The order by column.</param>
        /// <param name="ascend">The ascend.</param>
        /// <param name="query">The query.</param>
        /// <param name="currentPage">The current page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns>List of orgs.</returns>
        public async Task<PaginatedData<Org>> GetOrgsAsync(string userId, string orderByColumn = null, Boolean? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            // The async twin of GetOrgs sends the same procedure and parameters, so the two must
            // change together.
            var storedProcedure = new StoredProcedure
            {
                Name = "usp_org_get_list",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("user_id", userId),
                        new SqlParameter("order_by_column", orderByColumn),
                        new SqlParameter("ascend", ascend),
                        new SqlParameter("query", query),
                        new SqlParameter("current_page", currentPage),
                        new SqlParameter("page_size", pageSize)
                    }
            };

            // Awaits the async paginated helper and returns its result unchanged.
            return await ExecutePaginatedStoredProcedureAsync<Org>(storedProcedure);
        }
#pragma warning restore 1998
    }
}
