/*
 * Declares the data-access contract that the server code calls to read and change stored records:
 * organizations, device pairing codes and PINs, node trees with versions and modules, properties,
 * users and roles, meetings, telemetry and logs, moderators, metadata, cloud subscriptions and
 * global settings. Many calls are scoped by an organization id passed as a string, while
 * telemetry, logging and a few others take a Guid instead. Listing calls share one optional paging
 * shape: sort column, direction, search text, page number and page size. Several reads come as a
 * synchronous call plus a Task-returning twin with the same arguments.
 */
using Intel.Alrovel.Server.Manifest;
using Intel.Alrovel.Server.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Intel.Alrovel.Server.DA
{
    /// <summary>
    /// Extends IData and IDisposable, so a caller that obtains an instance should end its use with
    /// Dispose, for example through a using block.
    /// </summary>
    public interface IDataAccess : IData, IDisposable
    {

        /// <summary>
        /// Returns only a success flag, so a caller that needs the stored organization afterwards
        /// must read it again, for instance with GetOrgDetailsById.
        /// </summary>
        bool UpdateOrg(string id, string name, string description);

        Org GetOrgDetailsByName(string name);

        /// <summary>
        /// Takes a whole Device rather than a bare fqdn string; InsertDevice,
        /// RefreshDeviceShortCode and PairDevice below follow the same shape of a Device in and a
        /// Device out.
        /// </summary>
        Device GetUnpairedDeviceByFqdn(Device device);

        Device InsertDevice(Device device);

        /// <summary>
        /// Returns a List&lt;Device&gt; rather than a bool; RemoveUserBulk and DeleteRoleBulk use
        /// the same list-in, list-out shape for users and roles.
        /// </summary>
        List<Device> DeleteDeviceBulk(string orgId, List<Device> devices);

        Device RefreshDeviceShortCode(Device device);

        Device PairDevice(Device device);

        bool DeviceUserCreate(string email, string orgId);

        List<Module> GetModuleListByConfigurationId(string orgId, string configurationId);

        /// <summary>
        /// hasPin and isReserved are nullable, so each can be true, false or null. includeColumns
        /// is one more optional string after the usual paging arguments, and all of these default
        /// to null.
        /// </summary>
        PaginatedData<DevicePin> GetAllDevicesByPins(string orgId, bool? hasPin, bool? isReserved, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null, string includeColumns = null);

        DeviceProperties GetDevicePin(Device device);

        bool GetDevicePinReservedState(Device device);

        /// <summary>
        /// Takes the new DeviceProperties alongside the Device and returns DeviceProperties, as
        /// GetDevicePin and ResetDevicePin also do.
        /// </summary>
        DeviceProperties SetDevicePin(Device device, DeviceProperties deviceProperties);

        bool UpdateDeviceLastcheckIn(Device device);

        DeviceProperties ResetDevicePin(Device device);

        /// <summary>
        /// Unlike GetOrgs, takes no user id or paging arguments and returns a plain list.
        /// </summary>
        List<Org> GetAllOrgs();

        /// <summary>
        /// Every argument after userId is nullable and defaults to null, so a caller can pass just
        /// the user id. GetOrgsAsync takes identical arguments and returns the same PaginatedData
        /// through a Task.
        /// </summary>
        PaginatedData<Org> GetOrgs(string userId, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null);

        Task<PaginatedData<Org>> GetOrgsAsync(string userId, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null);

        Org GetDefaultOrg();

        Task<Org> GetDefaultOrgAsync();

        Org GetOrgDetailsById(string id);

        Task<Org> GetOrgDetailsByIdAsync(string id);

        /// <summary>
        /// Overload that adds userId to the id lookup; the GetOrgDetailsByIdAsync overload with two
        /// strings is its Task-returning twin.
        /// </summary>
        Org GetOrgDetailsById(string id, string userId);

        Task<Org> GetOrgDetailsByIdAsync(string id, string userId);

        /// <summary>
        /// Overload taking a whole Org, with GetOrgDetailsByIdAsync(Org) as its Task-returning
        /// twin.
        /// </summary>
        Org GetOrgDetailsById(Org org);

        /// <summary>
        /// Sets the free-trial flag for one organization and reports success through a
        /// Task&lt;bool&gt;.
        /// </summary>
        Task<bool> UpdateOrgFreeTrialStatusAsync(string orgId, bool freeTrialAvailableOrgFlag);

        Task<Org> GetOrgDetailsByIdAsync(Org org);

        /// <summary>
        /// Node reads take the organization id plus a NodesModel carrying the lookup values, rather
        /// than a bare id or name string.
        /// </summary>
        NodesModel GetNodeDetailsById(string orgId, NodesModel node);

        NodesModel GetNodeByName(string orgId, NodesModel node);

        /// <summary>
        /// Returns the ConfigurationsModel for a node, and the language argument is passed along
        /// with it.
        /// </summary>
        ConfigurationsModel GetNodeVersion(string orgId, NodesModel node, string language);

        PaginatedData<DeviceInfo> GetNodeDevices(string orgId, NodesModel node, string orderByColumn = null, bool? ascend = null, string query = null, 
            int? currentPage = null, int? pageSize = null);

        /// <summary>
        /// GetTrees lists TreeChildrenModel entries for a whole organization, while GetTreeChildren
        /// narrows the list to one treeId.
        /// </summary>
        List<TreeChildrenModel> GetTrees(string orgId);

        Task<List<TreeChildrenModel>> GetTreesAsync(string orgId);

        List<TreeChildrenModel> GetTreeChildren(string orgId, string treeId);

        /// <summary>
        /// Returns a List&lt;NodesModel&gt; rather than the single inserted node; PostNodeDelete
        /// and PostNodeBulkDelete also return node lists.
        /// </summary>
        List<NodesModel> PostNodeInsert(string orgId, NodesModel node);

        NodesModel PutNodeUpdate(string orgId, NodesModel node);

        /// <summary>
        /// Moves many nodes under one parent and returns a list, whereas PutNodeAssignParentSingle
        /// handles one node and returns only a bool.
        /// </summary>
        List<NodesModel> PutNodeAssignParent(string orgId, NodesModel parent, List<NodesModel> nodes);

        bool PutNodeAssignParentSingle(string orgId, NodesModel parent, NodesModel node);

        List<NodesModel> PostNodeDelete(string orgId, NodesModel node);
        
        List<NodesModel> PostNodeBulkDelete(string orgId, List<NodesModel> nodes);

        /// <summary>
        /// The single and bulk device assignments both return List&lt;Device&gt;, so callers handle
        /// the two results the same way.
        /// </summary>
        List<Device> PutAssignDeviceToNode(string orgId, NodesModel node, Device device);

        List<Device> PutAssignDevicesToNode(string orgId, NodesModel node, List<Device> devices);

        List<ConfigurationsModel> PutAssignVersionToNode(string orgId, NodesModel node, ConfigurationsModel version);

        NodesModel DeleteNodeVersion(string orgId, NodesModel node);

        PropertiesModel GetPropertyDetailsById(string orgId, PropertiesModel property);

        List<PropertiesModel> GetNodeProperties(string orgId, string nodeId, string language);

        List<PropertiesModel> GetDeviceProperties(string orgId, string deviceId, string language);

        DeviceProperties GetDeviceConnectionProperties(Device device);

        /// <summary>
        /// The int isDevice and the lastUserUpdate string travel with the child id.
        /// PutChildProperties takes a list with the same other arguments, and DeleteChildProperty
        /// takes no lastUserUpdate.
        /// </summary>
        List<PropertiesModel> PutChildProperty(string orgId, string childId, int isDevice, PropertiesModel property, string lastUserUpdate);

        List<PropertiesModel> PutChildProperties(string orgId, string childId, int isDevice, List<PropertiesModel> properties, string lastUserUpdate);

        List<PropertiesModel> DeleteChildProperty(string orgId, string childId, int isDevice, PropertiesModel property);

        List<FullConfigurationsModel> GetFullVersions(string orgId, string language, string orderByColumn = null, bool? ascend = null,
            string query = null, int? currentPage = null, int? pageSize = null);

        FullConfigurationsModel GetFullVersion(string orgId, string language, string configId);

        /// <summary>
        /// moduleTypes is an int passed before the language and the optional paging arguments.
        /// </summary>
        PaginatedData<ModulesModel> GetModules(string orgId, int moduleTypes, string language, string orderByColumn = null, bool? ascend = null, string query = null, 
            int? currentPage = null, int? pageSize = null);

        /// <summary>
        /// Overload without paging that takes a ModulesModel and returns a plain list.
        /// </summary>
        List<ModulesModel> GetModules(string orgId, ModulesModel module);

        /// <summary>
        /// Takes no organization id; GetDefaultModulesList reads the default list back, also
        /// without one.
        /// </summary>
        List<ModuleLinkModel> UpdateDefaultModulesList(List<ModulesModel> defaultModules);

        List<ModulesModel> GetDefaultModulesList();

        PaginatedData<User> GetUsersList(string orgId, string language, string orderByColumn = null, bool? ascend = null, string query = null, 
            int? currentPage = null, int? pageSize = null);

        /// <summary>
        /// Users are identified by Guid here, but by string in AddUserToRole and
        /// UnAssignUserToRole.
        /// </summary>
        List<Role> GetUserRoles(Guid userId);

        Task<List<Role>> GetUserRolesAsync(Guid userId);

        bool UpdateUser(User user);

        bool RemoveUser(Guid id);

        List<User> RemoveUserBulk(string orgId, List<User> users);

        bool UpdateUserRole(Guid userId, Guid roleId);

        List<Device> GetDevicesByEmail(string orgId, string email);

        bool ModifyResetFlag(Guid userId, bool resetflag);

        /// <summary>
        /// Looked up by email rather than by user id, and the result is an int.
        /// </summary>
        int GetMinutesLockedFromUser(string email);

        bool ValidatePermission(string email, string permission);

        /// <summary>
        /// Returns an int, while ValidatePermission answers with a bool.
        /// </summary>
        int ValidatePermissionExists(string name);

        List<Permission> GetPermissionsList(string orgId, string roleId, string language);

        List<Module> GetModuleListByLongToken(string orgId, string longToken);

        /// <summary>
        /// Returns the time as a string, not a DateTime; isHub is an int here, as in the other
        /// calls that take it.
        /// </summary>
        string GetLastUpdateDateTime(string orgId, string longToken, string orgunitName, int isHub);

        bool DeleteConfiguration(string orgId, string configurationId);

        List<ModuleProperty> GetModulePropertiesByLongToken(string orgId, string longToken);

        ConfigurationsModel GetVersionDetails(string orgId, string versionId, string language);

        List<ModulesModel> GetModuleDetails(string orgId, Guid moduleId, string versionName);

        /// <summary>
        /// The default-module variants drop orgId, as GetDefaultModuleById does.
        /// </summary>
        List<ModulesModel> GetDefaultModuleDetails(Guid moduleId, string versionName);

        ModulesModel GetModuleById(string orgId, string moduleId, string language);

        ModulesModel GetDefaultModuleById(string moduleId, string language);

        List<ConfigurationsModel> PostVersionInsert(string orgId, ConfigurationsModel version);

        bool PutVersionUpdate(string orgId, ConfigurationsModel version);

        /// <summary>
        /// Besides the module, takes the version id, the manifest url and id, and the
        /// isDefaultModule flag that PostModulePropertyInsert, PostModulePropertyString and
        /// PostModuleString also take.
        /// </summary>
        List<ModulesModel> PostModuleInsert(string orgId, ModulesModel module, string versionId, string manifestUrl, string manifestId,bool isDefaultModule);

        List<ModuleLinkModel> PostModuleBulkAssignVersion(string orgId, string versionId, List<FullModuleModel> modules);

        List<PropertiesModel> PostModulePropertyInsert(string orgId, PropertiesModel property, string manifestId, bool isDefaultModule);

        /// <summary>
        /// index defaults to null and isDefaultModule to false, so a caller can omit both.
        /// </summary>
        bool PostModulePropertyString(PropertiesModel property, LocalizedString name, string type, int? index = null, bool isDefaultModule = false);

        /// <summary>
        /// start and end are long values, the same type the date-time wrapper uses for its
        /// timestamps, and orgId is a Guid here.
        /// </summary>
        List<TelemetryModel> GetSingleCountTelemetryReports(Guid orgId, long start, long end);

        List<SessionedTelemetryModel> GetSessionedTelemetryReports(Guid orgId, long start, long end);

        Role GetRole(string orgId, string roleId, string language);

        Task<Role> GetRoleAsync(string orgId, string roleId, string language);

        bool InsertRole(string orgId, string roleId, string roleName);

        /// <summary>
        /// permissions is passed as one string rather than a list.
        /// </summary>
        bool UpdateRole(string orgId, string roleId, string roleName, string permissions);

        bool DeleteRole(string orgId, string roleId);

        List<Role> DeleteRoleBulk(string orgId, List<Role> roles);

        bool RoleIsModerator(string roleId);

        List<ActiveDirectoryGroup> GetActiveDirectoryGroups(string orgId, string groupName);

        Task<List<ActiveDirectoryGroup>> GetActiveDirectoryGroupsAsync(string orgId, string groupName);

        /// <summary>
        /// The map, delete and update calls for directory groups return a string rather than a
        /// bool.
        /// </summary>
        string MapActiveDirectoryGroup(string roleId, string groupName);

        string DeleteActiveDirectoryGroup(string roleId);

        string UpdateActiveDirectoryGroup(string roleId, string groupName);

        PaginatedData<ServerPropertyModel> GetServerProperties(string orgId, string language, string orderByColumn = null, bool? ascend = null, string query = null, 
            int? currentPage = null, int? pageSize = null);

        List<ServerPropertyModel> GetSetupServerProperties(string orgId);

        ServerPropertyModel GetServerPropertyByKey(string orgId, string key, string language);

        Task<ServerPropertyModel> GetServerPropertyByKeyAsync(string orgId, string key, string language);

        bool UpdateServerProperty(string orgId, string key, string value);

        /// <summary>
        /// Takes a list of string-to-string dictionaries, unlike UpdateServerProperty, which takes
        /// a single key and value.
        /// </summary>
        bool UpdateServerProperties(string orgId, List<Dictionary<string, string>> properties);

        /// <summary>
        /// language defaults to "en" when omitted, as in GetModulePropertiesByModuleId.
        /// </summary>
        DataType GetDataTypeById(int dataTypeId, string language = "en");

        List<BasicDataType> GetDataTypes(string language);

        bool AddUserToRole(string orgId, string userId, string roleId);

        Task<bool> AddUserToRoleAsync(string orgId, string userId, string roleId);

        bool UnAssignUserToRole(string orgId, string userId);

        Meeting GetMeeting(string orgId, string meetingId);

        Meeting GetMeetingByLongToken(string orgId, string token);

        List<DeviceConnectionInfo> GetDeviceListByMeeting(string orgId, string meetingId);

        bool AddMeeting(string orgId, string meetingId);

        bool DeleteMeeting(string orgId, string meetingId);

        /// <summary>
        /// Devices are added to a meeting and removed from it by token string.
        /// </summary>
        bool AddDeviceToMeeting(string orgId, string meetingId, string token);

        bool DeleteDeviceFromMeeting(string orgId, string meetingId, string token);

        List<Token> GetTokensByEmail(string orgId, string email);

        /// <summary>
        /// Returns a Guid for the inserted event, and InsertDeviceMetadata takes a Guid eventId, so
        /// metadata can refer to the event returned here.
        /// </summary>
        Guid InsertDeviceEvents(Guid orgId, string token, string session, string source, string id, long startTimestamp, long endTimestamp, DeviceType deviceType);

        bool InsertDeviceMetadata(Guid eventId, string key, string value);

        List<DeviceMetadataModel> GetPendingDeviceMetadataList(string orgId);

        List<DeviceEventModel> GetPendingDeviceEventList(string orgId);

        /// <summary>
        /// Selects organizations by two int indexes rather than by an organization id.
        /// </summary>
        List<Org> GetTelemetryOrgs(int uploadIndex, int promptIndex);

        List<DeviceMetadataModel> GetExportableDeviceMetadataList(string orgId);

        List<DeviceEventModel> GetExportableDeviceEventList(string orgId);

        /// <summary>
        /// Takes the event id as a string, although InsertDeviceEvents returns a Guid;
        /// UploadDeviceMetadata does the same for metadata ids.
        /// </summary>
        bool UploadDeviceEvents(string eventId);

        bool UploadDeviceMetadata(string deviceMetadataId);

        bool InsertLogging(Guid orgId, LoggingModel.Log logEntry);

        /// <summary>
        /// Takes a Guid orgId and a long start and end, followed by the shared optional paging
        /// arguments.
        /// </summary>
        PaginatedData<LoggingModel.Log> GetLogging(Guid orgId, long start, long end, string orderByColumn = null, bool? ascend = null, string query = null, 
            int? currentPage = null, int? pageSize = null);

        List<ActiveDirectoryGroup> GetActiveDirectoryGroup();

        List<User> GetUserListByRole(string orgId, string roleId, string language);

        Task<List<User>> GetUserListByRoleAsync(string orgId, string roleId, string language);

        bool DeleteModule(string orgId, string moduleId);

        /// <summary>
        /// Returns a string, unlike the node insert, which returns a list.
        /// </summary>
        string PostOrgUnitInsert(string orgId, OrgUnitModel orgUnit);

        OrgUnitModel GetOrgUnitByName(string orgId, OrgUnitModel orgUnit, NodesModel node);

        OrgUnitModel GetOrgUnitById(string orgId, OrgUnitModel orgUnit);

        List<OrgUnitModel> GetAllOrgUnit(string orgId);

        bool DeleteOrgUnit(OrgUnitModel orgUnit);

        Device InsertHubDevice(Device device);

        Device GetUnpairedDeviceByShortCode(Device device);

        Device SetDevicePairingInfo(Device device);

        bool UpdateOrgUnit(string orgId, OrgUnitModel orgUnit);

        /// <summary>
        /// validityHours is an int count of hours, and the call returns a Guid.
        /// </summary>
        Guid RegisterDeviceOtpToken(string orgId, string otpToken, int validityHours);

        PaginatedData<OtpTokenModel> GetOtpTokens(string orgId, string orderByColumn = null, bool? ascend = null, string query = null,
            int? currentPage = null, int? pageSize = null);

        bool DeleteOtpToken(string orgId, string otpToken);

        /// <summary>
        /// isHub is an int, and the result is a Guid.
        /// </summary>
        Guid PairOtpDevice(string orgId, string otpToken, string longToken, string fqdn, string friendlyName,
            string email, int isHub);

        List<Module> GetModuleListByOrgUnit(string orgId, string orgunitName, int isHub);

        List<PropertiesModel> GetModulePropertiesByModuleId(string orgId, string moduleId, string language = "en");

        List<ModuleProperty> GetModulePropertiesByOrgUnit(string orgId, string orgunitName, int isHub);

        /// <summary>
        /// Returns object, so a caller must cast or inspect the result itself.
        /// </summary>
        object VerifyOtpToken(string orgId, string otpToken);

        /// <summary>
        /// Returns a string, the same type that UnapprovedManifestModuleInsert takes as
        /// unapprovedManifestId.
        /// </summary>
        string UnapprovedManifestInsert(string orgId, string certificateInfo, string fileName);

        int UnapprovedManifestModuleInsert(string orgId, string unapprovedManifestId, 
            string moduleId,bool alreadyInstalled);

        List<UnapprovedModule> GetAllUnapprovedModules(string orgId, string language);

        /// <summary>
        /// Approve and unapprove both return an int rather than a bool.
        /// </summary>
        int ApproveUnapprovedManifestByManifestId(string orgId, string manifestId);

        int UnapproveUnapprovedManifestByManifestId(string orgId, string manifestId);

        List<ModulesModel> GetUnapprovedModulesByManifestId(string orgId,string manifestId);

        UnapprovedManifest GetUnapprovedManifestInfoById(string orgId, string manifestId);

        /// <summary>
        /// Takes the metrics as an array; InsertLogs likewise takes an array but returns an int.
        /// </summary>
        bool InsertMetrics(Guid orgId, string token, DeviceEventModel[] deviceEventModels);

        int InsertLogs(Guid orgId, LoggingModel.Log[] logs);

        bool AssignDeviceOrgUnit(string orgId, string deviceId, string currentOu);

        bool UpdateConfigurationCache(string orgId);

        /// <summary>
        /// Returns the new moderator's id as a Guid, while the other moderator calls take ids as
        /// strings.
        /// </summary>
        Guid CreateModerator(string orgId, ModeratorRequestModel request);

        PaginatedData<Moderator> GetModerators(string orgId, string orderByColumn = null, bool? ascend = null, string query = null,
            int? currentPage = null, int? pageSize = null);

        Moderator GetModeratorByEmail(string orgId, string email);

        Moderator GetModeratorByToken(string orgId, string token);

        bool AsssignTokenToModerator(string orgId, string moderatorId, string token);

        //0 false, 1 true, 2 not found
        int IsValidModeratorByEmail(string orgId, string email);

        /// <summary>
        /// Returns an int like IsValidModeratorByEmail, but looks the moderator up by id.
        /// </summary>
        int IsValidModeratorById(string orgId, string moderatorId);

        /// <summary>
        /// Deletes by email and returns an int rather than a bool.
        /// </summary>
        int DeleteModerator(string orgId, string email);

        bool CleanExpiredPairingCodes();

        bool CleanExpiredPins();

        // expirationMeetingTimeDiff is in hours
        bool CleanExpiredMeetings(int expirationMeetingTimeDiff);

        bool CleanExpiredOtpTokens();

        /// <summary>
        /// Takes a per-organization retention in days; CleanLogsData does the same for logs.
        /// </summary>
        bool CleanTelemetryData(string orgId, int metricsRetentionPolicyDays);

        bool CleanLogsData(string orgId, int logsRetentionPolicyDays);

        /// <summary>
        /// warningThreshold is an int passed with the organization id.
        /// </summary>
        List<Device> GetInactiveDevices(string orgId, int warningThreshold);

        List<User> GetAdminUserList(string orgId);

        /// <summary>
        /// Returns a long rather than a bool; ArchiveTerminatedDevices and PurgeArchivedDevices
        /// also return long.
        /// </summary>
        long PurgeInactiveDevices(string orgId, int valueServerProperty);

        PaginatedData<MetadataValue> MetadataGetList(string orgId, string language, string orderByColumn = null, bool? ascend = null, string query = null, 
            int? currentPage = null, int? pageSize = null);

        /// <summary>
        /// Adds a deviceId before the language and the shared optional paging arguments of
        /// MetadataGetList.
        /// </summary>
        PaginatedData<MetadataValue> MetadataGetValueList(string orgId, string deviceId, string language, string orderByColumn = null, bool? ascend = null, string query = null,
            int? currentPage = null, int? pageSize = null);

        MetadataValue MetadataGetDetails(string orgId, string metadataId);

        MetadataValue MetadataGetByName(string orgId, string metadataName);

        string MetadataInsert(string orgId, MetadataValue metadataInfo);

        bool MetadataUpdate(string orgId, MetadataValue metadataInfo);

        bool MetadataDelete(string orgId, string metadataId);

        /// <summary>
        /// Takes a deviceId, while MetadataRemoveValue takes only the MetadataValue.
        /// </summary>
        bool MetadataChangeValue(string deviceId, MetadataValue metadataInfo);

        bool MetadataRemoveValue(MetadataValue metadataInfo);

        //Modules strings internationalization

        bool PostModuleString(string orgid, string moduleId, LocalizedString name, string type, bool isDefaultModule);

        /// <summary>
        /// The write and read health checks both take an instance string and return HealthDB.
        /// </summary>
        HealthDB CheckDbWrite(string instance);

        HealthDB CheckDbRead(string instance);

        AlrovelCloudSubscription GetSubscriptionId(Guid subscriptionId);

        bool SaveSubscription(AlrovelCloudSubscription subscription);

        PaginatedData<AlrovelCloudSubscription> GetCloudSubscriptionsExpired(string orderByColumn = null, bool? ascend = null, string query = null,
            int? currentPage = null, int? pageSize = null);

        string ActivateCloudSubscription(AlrovelCloudSubscription subscription);

        /// <summary>
        /// Unlike the other paged reads, these paging arguments have no defaults, so a caller must
        /// pass each one, with null where it is unused.
        /// </summary>
        PaginatedData<AlrovelCloudSubscription> GetSubscriptionByOrgId(Guid orgId, string orderByColumn, bool? ascend, string query,
            int? currentPage, int? pageSize);

        AlrovelCloudSubscription GetSubscriptionByActivationId(AlrovelCloudSubscription activationId);

        long ArchiveTerminatedDevices();

        long PurgeArchivedDevices();

        /// <summary>
        /// hasBeenNotified is nullable and defaults to null; this read takes no paging arguments.
        /// </summary>
        PaginatedData<AlrovelCloudSubscription> GetCloudSubscriptionsTerminated(bool? hasBeenNotified = null);

        /// <summary>
        /// Sets a flag named by string to an int value and returns a long.
        /// </summary>
        long SetSubscriptionFlagById(Guid subscriptionId, string flag, int value);

        /// <summary>
        /// Returns the custom properties affected by the new version assigned in certain node
        /// </summary>
        List<AffectedCustomProperty> GetAffectedCustomPropertiesByNewVersion(string orgId, string nodeId,
            string newVersionId, string language);

        List<AffectedCustomProperty> GetAffectedCustomPropertiesByNewParent(string orgId, string nodeId,
            string newParentId, string language);

        List<AffectedCustomProperty> GetAffectedCustomPropertiesByVersionRemoved(string orgId, string nodeId,
            string language);

        List<AffectedCustomProperty> GetAffectedCustomPropertiesByNodeRemoved(string orgId, string nodeId,
            string language);

        /// <summary>
        /// devices is passed as one string, not a list, as is modules in
        /// GetAffectedCustomPropertiesByVersionUpdated.
        /// </summary>
        List<AffectedCustomProperty> GetAffectedCustomPropertiesByDevicesMoved(string orgId, string devices, string nodeId,
            string language);

        List<AffectedCustomProperty> GetAffectedCustomPropertiesByVersionUpdated(string orgId, string modules, string versionId,
            string language);

        /// <summary>
        /// Each affected-properties read above has a migrate counterpart that takes the same ids
        /// but no language and returns a bool.
        /// </summary>
        bool MigrateAffectedCustomPropertiesByNewVersion(string orgId, string nodeId, string newVersionId);

        bool MigrateAffectedCustomPropertiesByNewParent(string orgId, string nodeId, string newParentId);

        bool MigrateAffectedCustomPropertiesByVersionRemoved(string orgId, string nodeId);

        bool MigrateAffectedCustomPropertiesByNodeRemoved(string orgId, string nodeId);

        /// <summary>
        /// Takes one deviceId, while the matching read takes a devices string.
        /// </summary>
        bool MigrateAffectedCustomPropertiesByDeviceMoved(string orgId, string nodeId, string deviceId);

        bool MigrateAffectedCustomPropertiesByVersionUpdated(string orgId, string modules, string versionId);

        List<GlobalPropertyModel> GetGlobalProperties();

        GlobalPropertyModel GetGlobalPropertyByKey(string key);

        /// <summary>
        /// Returns an int rather than a bool.
        /// </summary>
        int UpdateGlobalProperty(string key, string value);

    }

}
