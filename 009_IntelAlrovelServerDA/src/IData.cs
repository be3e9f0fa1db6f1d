/*
 * Declares a data-access contract covering organizations, users, permissions, roles, devices and
 * their PINs, server properties, OUs, nodes, meetings, notifications, cache health checks and
 * subscription quantities. It holds no state or logic of its own, so every member is a signature
 * that an implementing class must supply. The list queries share one paging shape: an optional
 * sort column, sort direction, search text, page number and page size, with results wrapped in
 * PaginatedData. Because the contract extends IDisposable, code that obtains an implementation
 * should dispose of it when finished.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Threading.Tasks;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.DA
{
    /// <summary>
    /// Extending IDisposable lets callers wrap an implementation in a using block; what disposal
    /// releases is left to the implementing class.
    /// </summary>
    public interface IData : IDisposable
    {
        #region Org

        List<Org> GetAllOrgs();

        Org GetDefaultOrg();

        Org GetOrgDetailsById(string id);

        /// <summary>
        /// Asynchronous form of the string overload above, for callers that await instead of
        /// blocking on the lookup.
        /// </summary>
        Task<Org> GetOrgDetailsByIdAsync(string id);

        /// <summary>
        /// Overload that takes an Org instead of an id string; the signature does not say which of
        /// the Org's fields the lookup uses.
        /// </summary>
        Org GetOrgDetailsById(Org org);

        Org GetOrgDetailsByName(string name);

        /// <summary>
        /// Every paging argument defaults to null, so a caller can omit all of them. ascend is a
        /// nullable bool, so null is a third value separate from false.
        /// </summary>
        PaginatedData<Org> GetOrgs(string userId, string orderByColumn = null, bool? ascend = default(bool?),
            string query = null, int? currentPage = default(int?), int? pageSize = default(int?));

        /// <summary>
        /// The caller supplies the Guid, so the new org's id is known before the call. The method
        /// returns a bool, not the created Org.
        /// </summary>
        bool CreateOrg(Guid id, string name, string description, string hubConfigName, string clientConfigName,
            bool isFreeTrialAvailable);

        bool UpdateOrg(string id, string name, string description);

        bool DeleteOrg(string id);
        #endregion

        #region User
        User GetUser(string email);

        #endregion

        #region Permission

        /// <summary>
        /// Paged like GetOrgs, with a language argument added after the org id.
        /// </summary>
        PaginatedData<Permission> GetExistingPermissionList(string orgId, string language,
            string orderByColumn = null, bool? ascend = default(bool?), string query = null,  int? currentPage = default(int?), int? pageSize = default(int?));

        #endregion

        #region Device

        DeviceProperties ReserveDevicePin(string orgId, DeviceReservePin device);

        DeviceProperties GetFreePin(string orgId);

        /// <summary>
        /// hasPin and isReserved are nullable and come before the shared paging set. includeColumns
        /// is one extra optional string placed after pageSize.
        /// </summary>
        PaginatedData<DevicePin> GetAllDevicesByPins(string orgId, bool? hasPin, bool? isReserved,
            string orderByColumn = null, bool? ascend = default(bool?), string query = null, int? currentPage = default(int?), int? pageSize = default(int?), string includeColumns = null);

        DeviceProperties GetDevicePin(Device device);

        /// <summary>
        /// The second argument is named xml, but its type is List&lt;DevicePinProperty&gt;.
        /// </summary>
        Device UpdateDeviceProperties(Device device, List<DevicePinProperty> xml);

        bool LookupPinExistence(String orgId, string pin);

        DeviceProperties SetDevicePin(Device device, DeviceProperties deviceProperties);


        bool UpdateDeviceLastcheckIn(Device device);

        DeviceProperties ResetDevicePin(Device device);

        DeviceProperties CleanDevicePin(string orgId);

        DeviceProperties LookUpDevicePin(string orgId, DeviceProperties properties, Device device);

        Device GetDeviceStatus(Device device);

        /// <summary>
        /// This overload takes a Device next to the org id; the overload below takes the long token
        /// as a plain string.
        /// </summary>
        Device GetDeviceByLongToken(string orgId, Device device);

        Device GetDeviceByLongToken(string orgId, string longToken);

        Device GetDeviceByFqdn(Device device);

        Device GetPairingCodeByFriendlyNameAndEmail(string orgId, string friendlyName, string email);

        void UpdatePairingCodeExpireDatetimeUtc(Device device);

        Device GetDeviceDetailsById(string orgId, Device device);

        List<DeviceProperty> GetDevicePropertiesById(Device device, bool onlyPublic);

        ConfigurationsModel GetDeviceVersion(Device device);

        PaginatedData<Device> GetDevices(string orgId, bool? unassigned,
            string orderByColumn = null, bool? ascend = default(bool?), string query = null, int? currentPage = default(int?), int? pageSize = default(int?));

        /// <summary>
        /// Same as the GetDevices overload above, plus a required int deviceType placed before the
        /// nullable unassigned flag.
        /// </summary>
        PaginatedData<Device> GetDevices(string orgId, int deviceType, bool? unassigned,
            string orderByColumn = null, bool? ascend = default(bool?), string query = null, int? currentPage = default(int?), int? pageSize = default(int?));

        Device SetDeviceIsEnabled(string orgId, Device device);

        void UpdateLastCheckInDevice(string orgId, string longToken);

        /// <summary>
        /// Returns a List&lt;Device&gt; instead of a bool, unlike the delete methods for orgs and
        /// meetings.
        /// </summary>
        List<Device> DeleteDevice(Device device);

        bool GetDevicePinReservedState(Device device);

        #endregion

        #region ServerProperty

        ServerPropertyModel GetServerPropertyByKey(string orgId, string key, string language);

        Task<ServerPropertyModel> GetServerPropertyByKeyAsync(string orgId, string key, string language);

        #endregion Server Property

        #region OU

        bool UpdateOus(string orgId, string longToken, string ous);

        #endregion OU

        #region Node

        PaginatedData<DeviceInfo> GetNodeDevices(string orgId, NodesModel node, string orderByColumn = null,
            bool? ascend = default(bool?), string query = null, int? currentPage = default(int?), int? pageSize = default(int?));

        #endregion

        #region meeting

        Meeting GetMeeting(string orgId, String meetingId);

        Meeting GetMeetingByLongToken(string orgId, String token);

        List<DeviceConnectionInfo> GetDeviceListByMeeting(string orgId, String meetingId);

        bool AddMeeting(string orgId, String meetingId);

        bool DeleteMeeting(string orgId, String meetingId);

        bool AddDeviceToMeeting(string orgId, string meetingId, string token);

        bool DeleteDeviceFromMeeting(string orgId, string meetingId, string token);

        #endregion meeting

        #region role

        PaginatedData<Role> GetRoleList(string orgId, string language,
            string orderByColumn = null, bool? ascend = default(bool?), string query = null,  int? currentPage = default(int?), int? pageSize = default(int?)
            );

        /// <summary>
        /// Asynchronous form of GetRoleList with the same optional paging arguments.
        /// </summary>
        Task<PaginatedData<Role>> GetRoleListAsync(string orgId, string language,
            string orderByColumn = null, bool? ascend = default(bool?), string query = null, int? currentPage = default(int?), int? pageSize = default(int?));

        /// <summary>
        /// The cache write and read checks each take an instance name and return a HealthDB, even
        /// though they sit inside the role region.
        /// </summary>
        HealthDB CheckCacheWrite(String instance);

        HealthDB CheckCacheRead(String instance);

        /// <summary>
        /// Exposes an IDataAccess through this contract, so callers can reach it directly.
        /// </summary>
        IDataAccess GetDbDataAccess();

        #endregion role

        #region notification

        List<NotificationModel> GetNotificationList(string lang, bool active);

        /// <summary>
        /// Paired with GetNotificationList above; both are keyed by a language string.
        /// </summary>
        void SetNotificationList(string lang, List<NotificationModel> notificationList);

        #endregion notification

        #region SubscriptionQuantity
        /// <summary>
        /// The peer-to-peer flag is passed in along with the subscription model.
        /// </summary>
        AlrovelCloudSubscriptionQuantity GetSubscriptionQuantityByOrg(AlrovelCloudSubscription subscriptionModel, bool isPeerToPeerPinRequest);
        #endregion SubscriptionQuantity

        #region Permission
        List<Permission> GetPermissionsList(string orgId,string roleId, string language);
        #endregion Permission

        #region Role

        /// <summary>
        /// permissions is a single string, not a list, so every permission for the role arrives in
        /// one value.
        /// </summary>
        bool UpdateRole(string orgId, string roleId, string roleName, string permissions);
        bool DeleteRole(string orgId, string roleId);
        /// <summary>
        /// Bulk delete returns a List&lt;Role&gt; instead of the bool that DeleteRole returns.
        /// </summary>
        List<Role> DeleteRoleBulk(string orgId, List<Role> roles);
        #endregion Role
    }
}
