using System.ComponentModel;

namespace Intel.Alrovel.Windows.Core.Connection.Ranger
{
    /// <summary>
    /// Enum describing possible return values of the GetAuthorizationToken binding.
    /// </summary>
    public enum GetAuthorizationTokenResult
    {
        /// <summary>   Success. </summary>
        [Description("Success")]
        Success,

        /// <summary>   Error while trying to GetAuthorizationToken. </summary>
        [Description("Error while trying to GetAuthorizationToken.")]
        ServiceError,

        /// <summary>   Useless email. </summary>
        [Description("The provided email is not allowed to start a client pairing process")]
        UselessEmail,

        /// <summary>   Email was invalid. </summary>
        [Description("The provided email is invalid")]
        InvalidEmail,

        /// <summary>   OrgId does not exist. </summary>
        [Description("The Org Id doesn't exist")]
        UnknownOrgId,

        /// <summary>   One or more parameters are missing. </summary>
        [Description("One or more parameters are missing")]
        MissingParameter,

        /// <summary>   Unknown response. </summary>
        [Description("Unknown response")]
        UnknownResponse,

        /// <summary>   Server responsed null. </summary>
        [Description("Server responsed null")]
        Null,

        /// <summary> The provided email is black listed. </summary>
        [Description("The provided email is black listed")]
        BlackListedEmail,

        /// <summary> A configuration value is missing on server </summary>
        [Description("A configuration value is missing on server")]
        ConfigMissingServer,

        // The client launcher's names: PairingManager returns some, LauncherRunningContext shows
        // others; a name whose meaning matches (same error code on screen) is an alias.
        InvalidResponse = Null,
        RangerException = Null,
        OrgIdNotFound = UnknownOrgId,
        PairingDeviceNotFound = UnknownOrgId,
        InvalidOrganizationEmail = InvalidEmail,
        Error = ServiceError,
        TokenNotValid = ConfigMissingServer + 1,
        AuthorizationServiceFailure,
        OrgIsInactive,
        ExpiredToken,
        StoredKeyMissing,
        DefaultException,
        PairingDeviceTimedOut,
        MissingRangerRoute
    }
}
