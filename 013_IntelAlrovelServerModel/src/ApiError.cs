using System;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    ///     Enum with potential error codes for server communication.
    /// </summary>
    [Flags]
    public enum ApiError
    {
        /// <summary>
        ///     No Error.
        /// </summary>
        None = 0x00, //0

        /// <summary>
        ///     Missing parameter.
        /// </summary>
        MissingParameter = 0x01, //1

        /// <summary>
        ///     Invalid org identifier. Valid org not specified in request header
        /// </summary>
        InvalidOrgId = 0x02, //2

        /// <summary>
        ///     Database does not have records that matched the criteria
        /// </summary>
        NoRecordsFound = 0x03, //3

        /// <summary>
        ///     Invalid value
        /// </summary>
        InvalidValue = 0x04, //4

        /// <summary>
        ///     Incorrect context
        /// </summary>
        IncorrectContext = 0x05, //5

        /// <summary>
        ///     Invalid file information
        /// </summary>
        InvalidCsvFileInformation = 0x06, //6

        /// <summary>
        ///     Email Account Container or Email Domain Blacklisted
        /// </summary>
        EmailBlacklisted = 0x64, //100

        /// <summary>
        ///     Email Invalid
        /// </summary>
        InvalidEmail = 0x65, //101

        /// <summary>
        ///     Invalid authorization token.
        /// </summary>
        InvalidAuthorizationToken = 0x66, //102

        /// <summary>
        ///     Invalid device token.
        /// </summary>
        InvalidDeviceToken = 0x67, //103

        /// <summary>
        ///     Invalid activation token
        /// </summary>
        InvalidActivationToken = 0x68, //104

        /// <summary>
        ///     Token already activated
        /// </summary>
        TokenActivated = 0x69, //105

        /// <summary>
        ///     Invalid list
        /// </summary>
        InvalidList = 0x6A, //106

        /// <summary>
        ///     List updated
        /// </summary>
        ListUpdated = 0x6B, //107

        /// <summary>
        ///     Invalid meeting
        /// </summary>
        InvalidMeeting = 0x6C, //108

        /// <summary>
        ///     Invalid FQDN
        /// </summary>
        InvalidFqdn = 0x6D, //109

        /// <summary>
        /// Invalid short pairing token
        /// </summary>
        InvalidShortPairingToken = 0x6E, //110

        /// <summary>
        /// Invalid SMTP configuration
        /// </summary>
        InvalidSmtpConfig = 0x6F, //111

        /// <summary>
        /// Empty SMTP configuration
        /// </summary>
        EmptySmtpConfig = 0x70, //112

        /// <summary>
        /// Invalid JSON in request
        /// </summary>
        InvalidJson = 0x71, //113

        /// <summary>
        /// Token is empty
        /// </summary>
        TokenIsEmpty = 0x72, //114

        /// <summary>
        ///  Password is invalid
        /// </summary>
        InvalidPassword = 0x73, //115

        /// <summary>
        ///  Phone number is invalid
        /// </summary>
        InvalidPhoneNumber = 0x74, //116

        /// <summary>
        ///  Empty meeting
        /// </summary>
        EmptyMeeting = 0x75, //117

        /// <summary>
        ///  Invalid Validity hours
        /// </summary>
        InvalidValidityHours = 0x76, //118

        /// <summary>
        ///  Already validated short code
        /// </summary>
        AlreadyValidatedShortCode = 0x77, //119

        /// <summary>
        ///  Invalid token
        /// </summary>
        InvalidOtpToken = 0x78, //120

        /// <summary>
        ///  Meeting Doesn't exists
        /// </summary>
        MeetingDoesntExist = 0x79, //121

        /// <summary>
        ///  Meeting already exists
        /// </summary>
        MeetingAlreadyExists = 0x7A, //122

        /// <summary>
        ///  Meeting already associate to another server
        /// </summary>
        MeetingAlreadyAssociated = 0x7B, //123

        /// <summary>
        ///  Device already associate with this meeting
        /// </summary>
        DeviceAlreadyAssociatedWithMeeting = 0x7C, //124

        /// <summary>
        ///  OTP token doesn't exist
        /// </summary>
        OtpTokenDoesNotExist = 0x7D, //125

        /// <summary>
        ///     Invalid machine name length
        /// </summary>
        InvalidMachineName = 0x7E, //126

        /// <summary>
        ///  Warning
        /// </summary>
        Warning = 0xC7, //199

        /// <summary>
        ///  Success
        /// </summary>
        Success = 0xC8, //200

        /// <summary>
        /// Invalid Log Data.
        /// </summary>
        InvalidLogData = 0x12C, //300

        /// <summary>
        ///     Start Date time is greater than end date time.
        /// </summary>
        StartDatetimeGreaterThanEndDateTime = 0x12D, //301

        /// <summary>
        ///     Invalid start date time string.
        /// </summary>
        InvalidStartDate = 0x12E, //302

        /// <summary>
        ///     Invalid end date time string.
        /// </summary>
        InvalidEndDate = 0x12F, //303

        /// <summary>
        ///  User is not authorized to take this action.
        /// </summary>
        Unauthorized = 0x190, //400

        /// <summary>
        ///  Bulk operation failed.
        /// </summary>
        BulkRequestFailed = 0x191, //401

        /// <summary>
        ///  User is forbidden to take this action.
        /// </summary>
        Forbidden = 0x192, //402

        /// <summary>
        ///  Internal Server Error.
        /// </summary>
        InternalError = 0x1F4, //500

        /// <summary>
        ///  Device not authorized by moderator to access this asset, invalid or missing moderator code.
        /// </summary>
        DeviceUnauthorized = 0x258, //600

        /// <summary>
        ///  Version id doesn't exists.
        /// </summary>
        VersionIdDoesNotExist = 0x2BC, //700

        /// <summary>
        ///  Invalid Node Id.
        /// </summary>
        NodeIdDoesNotExist = 0x320, //800

        /// <summary>
        ///  Node name already exist for this parent.
        /// </summary>
        NodeNameAlreadyExist = 0x321, //801

        /// <summary>
        ///  Node is root
        /// </summary>
        NodeIsRoot = 0x322, //802

        /// <summary>
        ///  Child type incorrect
        /// </summary>
        ChildTypeIncorrect = 0x323, //803

        /// <summary>
        ///  Device Id doesn't exists.
        /// </summary>
        DeviceIdDoesNotExist = 0x324, //804

        /// <summary>
        ///  Device Fqdn doesn't exists.
        /// </summary>
        DeviceFqdnDoesNotExist = 0x325, //805

        /// <summary>
        ///  Device Full pairing Token doesn't exists.
        /// </summary>
        DeviceLongTokenDoesNotExist = 0x326, //806

        /// <summary>
        ///  Property Id doesn't exists.
        /// </summary>
        PropertyIdDoesNotExist = 0x327, //807

        /// <summary>
        ///  Property value incorrect
        /// </summary>
        PropertyValueIncorrect = 0x328, //808

        /// <summary>
        ///  Incompatible types, check if the parent node has the same type than the node to insert
        /// </summary>
        IncompatibleTypes = 0x329, //809

        /// <summary>
        ///  Device type incorrect, the device type is incompatible with the node 
        /// </summary>
        DeviceTypeIncorrect = 0x32A, //810

        /// <summary>
        ///  Role doesn't exists.
        /// </summary>
        RoleIdDoesNotExist = 0x32B, //811

        /// <summary>
        ///  Invalid pin length.
        /// </summary>
        InvalidPin = 0x32C, //812

        /// <summary>
        ///  Device has no pin assigned.
        /// </summary>
        DeviceHasNoPin = 0x32D, //813

        /// <summary>
        /// Device has reserved pin.
        /// </summary>
        DeviceHasReservedPin = 0x32E, //814

        /// <summary>
        /// Device has no reserved pin.
        /// </summary>
        DeviceHasNoReservedPin = 0x32F, //815

        /// <summary>
        ///  Invalid node name.
        /// </summary>
        InvalidNodeName = 0x330, //816

        /// <summary>
        ///  Module Id doesn't exists.
        /// </summary>
        ModuleIdDoesNotExist = 0x331, //817

        /// <summary>
        ///  Device is not enabled.
        /// </summary>
        DeviceIsNotEnabled = 0x332, //818

        /// <summary>
        ///  Invalid core manifest, when installing a manifest it's required to install the core manifest first.
        /// </summary>
        InvalidCoreManifest = 0x333, //819

        /// <summary>
        ///  Module already exist.
        /// </summary>
        ModuleAlreadyExist = 0x334, //820

        /// <summary>
        ///  Orgunit node already mapped.
        /// </summary>
        OrgUnitNodeAlreadyMapped = 0x335, //821

        /// <summary>
        ///  OrgUnit name already exist.
        /// </summary>
        OrgUnitNameAlreadyExist = 0x336, //822

        /// <summary>
        ///  OrgUnit name have the wrong format.
        /// </summary>
        OrgUnitNameInvalid = 0x337, //823

        /// <summary>
        ///  There is still no activation information for the client pairing.
        /// </summary>
        ClientPairingActivation = 0x338, //824

        /// <summary>
        ///  Active directory service is not available.
        /// </summary>
        ActiveDirectoryServiceNotAvailable = 0x339, //825

        /// <summary>
        ///  Node is not created.
        /// </summary>
        NodeNotCreated = 0x33A, //826

        /// <summary>
        ///  Node version can be assigned only to hub nodes
        /// </summary>
        NodeVersionAssignFail = 0x33B,//827

        /// <summary>
        ///  Client pairing mode is not valid.
        /// </summary>
        ClientPairingFailed = 0x33C, //828

        /// <summary>
        ///  The destination node is sub-node of the moving node.
        /// </summary>
        DestinationIsASubNode = 0x33D, //829

        /// <summary>
        ///  The property is readonly.
        /// </summary>
        ReadOnlyProperty = 0x33E, //830

        /// <summary>
        /// The client pairing activation subject is invalid.
        /// </summary>
        ClientPairingActivationSubject = 0x33F, //831

        /// <summary>
        ///  Device is already reserved with this number or unreserve it first.
        /// </summary>
        PinAlreadyReserved = 0x340, //832

        /// <summary>
        ///  Manifest Installed.
        /// </summary>
        ManifestInstalled = 0x384, //900

        /// <summary>
        ///  Manifest Not Installed.
        /// </summary>
        ManifestNotInstalled = 0x385, //901

        /// <summary>
        /// Manifest folder not found.
        /// </summary>
        ManifestFolderNotFound = 0x386, //902

        /// <summary>
        /// Manifest file not found.
        /// </summary>
        ManifestFileNotFound = 0x387, //903

        /// <summary>
        /// Manifest is not signed by UEnterprise.
        /// </summary>
        ManifestNotSigned = 0x388, //904

        /// <summary>
        ///  Moderator created
        /// </summary>
        ModeratorCreated = 0x3E8, //1000

        /// <summary>
        ///  Already moderator for removal
        /// </summary>
        ModeratorAlready = 0x3E9, //1001

        /// <summary>
        ///  Moderator not created
        /// </summary>
        ModeratorNotCreated = 0x3EA, //1002

        /// <summary>
        ///  Moderator Max Request reached
        /// </summary>
        ModeratorMaxRequestReached = 0x3EB, //1003

        /// <summary>
        ///  Moderator Email Message
        /// </summary>
        ModeratorAcceptedMessage = 0x3EC, //1004

        /// <summary>
        ///  Moderator promotion request
        /// </summary>
        ModeratorPromotionRequest = 0x3ED, //1005

        /// <summary>
        /// Moderator promotion request subject
        /// </summary>
        ModeratorPromotionRequestSubject = 0x3EE, //1006

        /// <summary>
        /// Moderator accepted subject
        /// </summary>
        ModeratorAcceptedSubject = 0x3EF, //1007

        /// <summary>
        /// Unknown moderator email
        /// </summary>
        UnknownModeratorEmail = 0x3F0, //1008

        /// <summary>
        ///  Invalid token
        /// </summary>
        InvalidModeratorToken = 0x3F1, //1009

        /// <summary>
        ///  Assigned moderator subject
        /// </summary>
        ModeratorTokenAssignedSubject = 0x3F2, //1010

        /// <summary>
        ///  Assigned moderator message
        /// </summary>
        ModeratorTokenAssignedMessage = 0x3F3, //1011

        /// <summary>
        /// Invalid role name
        /// </summary>
        RoleNameInvalid = 0x44C, //1100

        /// <summary>
        ///  Role not created
        /// </summary>
        RoleNotCreated = 0x44D, //1101

        /// <summary>
        /// Role permission info error
        /// </summary>
        RolePermissionInfoError = 0x44E, //1102

        /// <summary>
        /// Role not updated
        /// </summary>
        RoleNotUpdated = 0x44F, //1103

        /// <summary>
        /// Role duplicated
        /// </summary>
        RoleDuplicated = 0x450, //1104

        /// <summary>
        /// Role Id invalid
        /// </summary>
        RoleIdInvalid = 0x451, //1105

        /// <summary>
        ///  Role is restricted
        /// </summary>
        RoleIdRestricted = 0x452, //1106

        /// <summary>
        ///  Role restricted list info error
        /// </summary>
        RoleRestrictedListInfoError = 0x453, //1107

        /// <summary>
        ///  Role is not mapped to an active directory group
        /// </summary>
        RoleNotMappedToActiveDirectoryGroup = 0x454, //1108

        /// <summary>
        /// Role Active Directory group invalid group name
        /// </summary>
        RoleActiveDirectoryInvalidGroupName = 0x455, //1109

        /// <summary>
        ///  Role group name doesn't exist
        /// </summary>
        RoleGroupNameDoesNotExist = 0x456, //1110

        /// <summary>
        ///  Role active directory group name already exists
        /// </summary>
        RoleActiveDirectoryGroupNameAlreadyExists = 0x457, //1111

        /// <summary>
        /// Configuration not found by Id
        /// </summary>
        ConfigurationDoesNotExist = 0x4B1, //1201

        /// <summary>
        /// Missing Configuration Id
        /// </summary>
        MissingConfiguration = 0x4B2, //1202

        /// <summary>
        /// Configuration not created
        /// </summary>
        ConfigurationNotCreated = 0x4B3, //1203

        /// <summary>
        /// Configuration not updated
        /// </summary>
        ConfigurationNotUpdated = 0x4B4, //1204

        /// <summary>
        /// Configuration not deleted
        /// </summary>
        ConfigurationNotDeleted = 0x4B5, //1205

        /// <summary>
        /// Configuration name already exist
        /// </summary>
        ConfigurationNameAlreadyExist = 0x4B6, //1206

        /// <summary>
        /// Missing the linking of module to configuration
        /// </summary>
        ModuleNotLinkedToConfiguration = 0x4B7, //1207

        /// <summary>
        /// Missing the unlinking of module to configuration
        /// </summary>
        ModuleNotUnlinkedOfConfiguration = 0x4B8, //1208

        /// <summary>
        /// Configuration is in use
        /// </summary>
        ConfigurationInUse = 0x4B9, //1209

        /// <summary>
        /// Module is in use
        /// </summary>
        ModuleInUse = 0x4BA, //1210

        /// <summary>
        /// Configuration contains duplicated Alrovel modules ids
        /// </summary>
        ConfigurationContainsDuplicatedAlrovelModuleId = 0x4BB, //1211

        /// <summary>
        ///  User created
        /// </summary>
        UserCreated = 0x514, //1300

        /// <summary>
        ///  User not found
        /// </summary>
        UserDoesNotExists = 0x515, //1301

        /// <summary>
        ///  Error adding user to role
        /// </summary>
        UserAddRoleFailure = 0x516, //1302

        /// <summary>
        ///  User already has role
        /// </summary>
        UserAlreadyHasRole = 0x518, //1304

        /// <summary>
        /// No other admin left
        /// </summary>
        UserNoOtherAdminLeft = 0x519, //1305

        /// <summary>
        ///  Invalid user id.
        /// </summary>
        InvalidUserId = 0x51A, //1306
        
        /// <summary>
        ///  User cant update data.
        /// </summary>
        UserCantUpdateData = 0x51B, //1307

        /// <summary>
        ///  Error updating user.
        /// </summary>
        UserUpdateFail = 0x51C, //1308

        /// <summary>
        ///  Error deleting user.
        /// </summary>
        UserDeleteFail = 0x51D, //1309

        /// <summary>
        ///  Error updating verified email.
        /// </summary>
        UserVerifyEmailFail = 0x51E, //1310

        /// <summary>
        ///  Error updating password.
        /// </summary>
        UserPasswordUpdateFail = 0x51F, //1311

        /// <summary>
        ///  Username not ready for login.
        /// </summary>
        UserLoginInfoProblem = 0x520, //1312

        /// <summary>
        ///  Error logging out user.
        /// </summary>
        UserLogOutFail = 0x521, //1313

        /// <summary>
        ///  Error getting list of users
        /// </summary>
        UserListFail = 0x522, //1314

        /// <summary>
        ///  User already verified
        /// </summary>
        UserAlreadyVerified = 0x523, //1315

        /// <summary>
        ///  Error getting the password reset token
        /// </summary>
        UserPasswordResetTokenFail = 0x524, //1316

        /// <summary>
        ///  Error when the password token is invalid
        /// </summary>
        UserPasswordTokenInvalid = 0x525, //1317

        /// <summary>
        ///  Error when the password token is expired
        /// </summary>
        UserPasswordTokenExpired = 0x526, //1318

        /// <summary>
        ///  Error when the new password is the same as the previous one
        /// </summary>
        UserPasswordIsTheSame = 0x527, //1319

        /// <summary>
        ///  User cant delete main user
        /// </summary>
        UserCantDeleteItself = 0x528, //1320

        /// <summary>
        ///  User duplicated
        /// </summary>
        UserDuplicated = 0x529, //1321

        /// <summary>
        ///  User not created
        /// </summary>
        UserNotCreated = 0x52A, //1322

        /// <summary>
        ///  User already exists
        /// </summary>
        UserAlreadyExists = 0x52B, //1323

        /// <summary>
        ///  Username is an invalid format
        /// </summary>
        UserNameInvalid = 0x52C, //1324

        /// <summary>
        ///  Invalid Lock Status
        /// </summary>
        UserInvalidLockStatus = 0x52D, //1325

        /// <summary>
        ///  Username is an invalid format
        /// </summary>
        UserEmailSubject = 0x52E, //1326

        /// <summary>
        ///  User Requested a new password
        /// </summary>
        UserPasswordRequestCreated = 0x52F, //1327

        /// <summary>
        ///  User has received an email to recover the password
        /// </summary>
        UserPasswordRequestEmailSubject = 0x530, //1328

        /// <summary>
        ///  User has logged inviting to verify its account
        /// </summary>
        UserNotVerified = 0x531, //1329

        /// <summary>
        /// Exceeded the max login tries and the user can no longer login
        /// </summary>
        UserExceededMaxLoginAtempts = 0x532, //1330

        /// <summary>
        /// Incorrect user or password
        /// </summary>
        UserIncorrectUserOrPassword = 0x533,//1331

        /// <summary>
        /// User needs to reset its passowrd
        /// </summary>
        UserNeedsResetPassword = 0x0534, //1332

        /// <summary>
        /// User is lockout due to password correct attemps
        /// </summary>
        UserIsLockout = 0x0535, //1333

        /// <summary>
        /// Lockout time remaining for the user in minutes
        /// </summary>
        UserIsLockOutMinsLeft = 0x0536, //1334

        /// <summary>
        /// Lockout time remaining for the user in seconds
        /// </summary>
        UserIsLockOutSecondsLeft = 0x0537, //1335

        /// <summary>
        /// The user is currently already logged in
        /// </summary>
        UserCurrentlyLoggedIn = 0x0538,//1336

        /// <summary>
        ///  Cloud user doesn't exist
        /// </summary>
        CloudUserDoesNotExists = 0x539, //1337

        /// <summary>
        ///  Org duplicated
        /// </summary>
        OrgDuplicated = 0x578, //1401

        /// <summary>
        ///  Org not created
        /// </summary>
        OrgNotCreated = 0x579, //1402

        /// <summary>
        ///  Org not updated
        /// </summary>
        OrgNotUpdated = 0x57A, //1403

        /// <summary>
        ///  Org not deleted
        /// </summary>
        OrgNotDeleted = 0x57B, //1404

        /// <summary>
        ///  Org doesn't exists
        /// </summary>
        OrgDoesNotExists = 0x57C, //1405

        /// <summary>
        ///  Organization Database name and description parameters are missing
        /// </summary>
        OrgMissingNameAndDescriptionParameters = 0x57D, //1406

        /// <summary>
        /// Organization Database name parameter is missing
        /// </summary>
        OrgMissingNameParamenter = 0x57E, //1407

        /// <summary>
        /// Organization Database description parameter is missing
        /// </summary>
        OrgMissingDescriptionParameter = 0x57F, //1408

        /// <summary>
        ///  Invalid database connection string.
        /// </summary>
        InvalidConnectionString = 0x5DC, //1500

        /// <summary>
        ///  Invalid database connection provider.
        /// </summary>
        InvalidConnectionProvider = 0x5DD, //1501

        /// <summary>
        ///  Assetattribute name incorrect.
        /// </summary>
        MetadataNameIncorrect = 0x640, //1600

        /// <summary>
        ///  Assetattribute data type incorrect.
        /// </summary>
        MetadataDataTypeIncorrect = 0x641, //1601

        /// <summary>
        ///  Assetattribute not exists
        /// </summary>
        MetadataDoesNotExists = 0x642, //1602

        /// <summary>
        ///  Assetattribute name incorrect.
        /// </summary>
        MetadataValueIncorrect = 0x643, //1603

        /// <summary>
        ///  Assetattribute already exists.
        /// </summary>
        MetadataAlreadyExists = 0x644, //1604

        /// <summary>
        ///  Invalid OrgUnits.
        /// </summary>
        InvalidOrgUnits = 0x6A0, //1704

        /// <summary>
        ///  Invalid activation id
        /// </summary>
        SubscriptionActivationIdInvalid = 0X708, //1800

        /// <summary>
        ///  Activation Id doesn't exist. Please note that Org ID is optional. If Org ID is not specified, then the local org in request header is used
        /// </summary>
        SubscriptionActivationIdNotExists = 0x709, //1801

        /// <summary>
        ///  Activation Id already active
        /// </summary>
        SubscriptionActivationAlreadyActive = 0x70A, //1802

        /// <summary>
        ///  Org expired for subscription activation
        /// </summary>
        SubscriptionActivationExpiredOrg = 0x70B, //1803

        /// <summary>
        ///  Invalid type
        /// </summary>
        SubscriptionInvalidType = 0x70C, //1804

        /// <summary>
        ///  Invalid quantity
        /// </summary>
        SubscriptionInvalidQuantity = 0x70D, //1805

        /// <summary>
        ///  ManagementUrl cannot be blank or empty
        /// </summary>
        SubscriptionManagementUrlEmpty = 0x70E, //1806

        /// <summary>
        ///  Maximum allowed activation limit cap from manageent interface reached
        /// </summary>
        SubscriptionManagementMaximumActivationLimitCapReached = 0x70F, //1807

        /// <summary>
        ///  Maximum allowed P2P limit cap from management interface reached
        /// </summary>
        SubscriptionManagementMaximumP2PLimitCapReached = 0x710, //1808

        /// <summary>
        /// Subscription expired
        /// </summary>
        SubscriptionExpired = 0x711, //1809

        /// <summary>
        /// Subscription cannot be deleted while active
        /// </summary>
        SubscriptionManagementDeleteActive = 0x712, //1810

        /// <summary>
        /// Free Trial Subscription could not be created.
        /// </summary>
        FreeTrialSubscriptionNotCreated = 0x713, //1811

        /// <summary>
        /// Some items of a bulk request failed
        /// </summary>
        PartialFailure = 0x7D0, //2000

        /// <summary>
        /// Device activated
        /// </summary>
        DeviceActivateOK = 0x7D1, //2001

        /// <summary>
        /// Device paired
        /// </summary>
        DevicePairingSuccessful = 0x7D2, //2002

        /// <summary>
        /// Device not assigned to a node
        /// </summary>
        DeviceNotAssigned = 0x7D3, //2003

        /// <summary>
        /// Device has no configuration
        /// </summary>
        DeviceNotConfigured = 0x7D4, //2004

        /// <summary>
        /// Device organizational units not updated
        /// </summary>
        DeviceOusUpdateFailure = 0x7D5, //2005

        /// <summary>
        /// HTML frame of an e-mail message
        /// </summary>
        EmailHtmlMessage = 0x7D6, //2006

        /// <summary>
        /// CSV file is empty
        /// </summary>
        EmptyCsvFile = 0x7D7, //2007

        /// <summary>
        /// Configuration has a bad is-hub value
        /// </summary>
        FullConfigurationBadIsHubValue = 0x7D8, //2008

        /// <summary>
        /// Role change without permissions
        /// </summary>
        InsufficientPermissionsForRolechange = 0x7D9, //2009

        /// <summary>
        /// Role cannot be deleted
        /// </summary>
        RoleCanNotDeleted = 0x7DA, //2010

        /// <summary>
        /// Meeting could not be registered
        /// </summary>
        SchedulerRegisterMeetingGeneralError = 0x7DB, //2011

        /// <summary>
        /// Server property not found
        /// </summary>
        ServerPropertyNotFound = 0x7DC, //2012

        /// <summary>
        /// User is not an administrator
        /// </summary>
        UserIsNotAnAdmin = 0x7DD, //2013

        /// <summary>
        /// Active Directory configuration invalid
        /// </summary>
        AdConfigInvalid = 0x7DE, //2014

        /// <summary>
        /// Required header missing or invalid
        /// </summary>
        BadHeader = 0x7DF, //2015

        /// <summary>
        /// No Active Directory domains found
        /// </summary>
        ADP_NO_DOMAINS = 0x7E0, //2016

        /// <summary>
        /// LDAP query failed
        /// </summary>
        ADP_LDAP_QUERY_FAILURE = 0x7E1, //2017

        /// <summary>
        /// Invalid single sign-on session
        /// </summary>
        InvalidSsoSession = 0x7E2, //2018

        // Other spellings that callers use for the meanings above.
        OK = Success,
        OkRequest = Success,
        RequestSuccessful = Success,
        RequestProcessed = Success,
        InternalServerError = InternalError,
        INTERNAL_SERVER_ERROR = InternalError,
        Internal_Server_Error = InternalError,
        Internal = InternalError,
        ServerError = InternalError,
        SystemError = InternalError,
        ApplicationError = InternalError,
        ApiGeneralFailure = InternalError,
        NotAuthorized = Unauthorized,
        AccessRejected = Forbidden,
        MissingMandatoryParameter = MissingParameter,
        MissingParameters = MissingParameter,
        RequiredParamMissing = MissingParameter,
        ParameterIsNullOrEmpty = MissingParameter,
        NullOrEmptyFields = MissingParameter,
        CheckModeratorInputIsNullOrEmpty = MissingParameter,
        InvalidInput = InvalidValue,
        InvalidParameter = InvalidValue,
        ParameterValueIsNotValid = InvalidValue,
        InvalidInputFormat = InvalidValue,
        BadRequest = InvalidValue,
        Invalid_query = InvalidValue,
        InvalidOrgID = InvalidOrgId,
        WrongOrgId = InvalidOrgId,
        InvalidOrganizationIDFormat = InvalidOrgId,
        OrgIdMismatch = InvalidOrgId,
        No_such_org = OrgDoesNotExists,
        ORG_NOT_FOUND = OrgDoesNotExists,
        OrgNotFound = OrgDoesNotExists,
        OrganizationNotFound = OrgDoesNotExists,
        UNKNOWN_ORG_ERROR = OrgDoesNotExists,
        ORG_UPDATE_FAILED = OrgNotUpdated,
        No_such_device = DeviceIdDoesNotExist,
        DeviceNotFound = DeviceIdDoesNotExist,
        NotFound = NoRecordsFound,
        TargetNotFound = NoRecordsFound,
        Invalid_Pin = InvalidPin,
        UserDoesNotExist = UserDoesNotExists,
        UserUpdateFailed = UserUpdateFail,
        UserDeleteFailed = UserDeleteFail,
        UserLogOutFailed = UserLogOutFail,
        CanNotDeleteSelf = UserCantDeleteItself,
        UserVerificationFailed = UserVerifyEmailFail,
        UnableUpdateUserToRole = UserAddRoleFailure,
        UserPasswordChangeConflict = UserPasswordUpdateFail,
        InvalidCredentials = UserIncorrectUserOrPassword,
        DuplicateRoleFound = RoleDuplicated,
        RoleCouldNotBeUpdated = RoleNotUpdated,
        ActiveDirectoryGroupNameAlreadyExists = RoleActiveDirectoryGroupNameAlreadyExists,
        FullConfigurationINUse = ConfigurationInUse,
        ConfigurationUnableDelete = ConfigurationNotDeleted,
        Invalid_CSV_Format = InvalidCsvFileInformation,
        CSV_File_Invalid_Content = InvalidCsvFileInformation,
        InvalidContentFile = InvalidCsvFileInformation,
        EmailConfigurationError = InvalidSmtpConfig,
        DatabaseProviderNotSupported = InvalidConnectionProvider,
        DatabaseConfigurationFailed = InvalidConnectionString,
        DevicePairingTokenInvalid = InvalidShortPairingToken,
        PairingTokenRedeemedFailure = ClientPairingFailed,
        MaximumModerationRequestsSendReached = ModeratorMaxRequestReached,
        ErrorAssignVersionNode = NodeVersionAssignFail,
        ErrorCreatingGroupNode = NodeNotCreated,
        ErrorGettingGroupNode = NodeIdDoesNotExist,
        DeleteFailedAll = BulkRequestFailed,
        UserBulkUpdateAllFailed = BulkRequestFailed,
        Failure = BulkRequestFailed,
        UnprocessedInput = BulkRequestFailed,
        PartialContent = PartialFailure,
        MultipleStatus = PartialFailure,
        SomeUnprocessedInput = PartialFailure,
        DeleteFailedSome = PartialFailure,
        NotAllDataHasBeenUpdated = PartialFailure,
        UserBulkUpdateSomeFailed = PartialFailure,
        Bulk_Upload_Rejected = PartialFailure,
        AddAllUsersFailure = PartialFailure
    }
}
