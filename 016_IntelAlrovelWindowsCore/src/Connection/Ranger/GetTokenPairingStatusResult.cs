using System.ComponentModel;

namespace Intel.Alrovel.Windows.Core.Connection.Ranger
{
    /// <summary>
    /// Enum describing possible return values of the GetTokenParingStatus binding.
    /// </summary>
    public enum GetTokenPairingStatusResult
    {
        /// <summary>   Token valid. </summary>
        TokenValid,

        /// <summary>   Token invalid. </summary>
        TokenInValid,

        /// <summary>   Token not verified. </summary>
        TokenNotVerified,

        /// <summary>   Incorrect number of parameters. </summary>
        [Description("Incorrect number of parameters")]
        WrongNumberParameters,

        /// <summary>   OrgId does not exist. </summary>
        [Description("Org ID doesn't exist")]
        UnknownOrgId,

        /// <summary>   Getting device info failed. </summary>
        [Description("Can't retrieve device information")]
        CantRetrieveInfo,

        /// <summary>   Empty status object obtained. </summary>
        [Description("")]
        EmptyStatusObtained,

        /// <summary>   Unknown status. </summary>
        [Description("")]
        UnknownStatus,

        /// <summary>   Error while trying to GetTokenParingStatus. </summary>
        [Description("Error while trying to GetTokenParingStatus.")]
        ServiceError,

        /// <summary>   Unknown response. </summary>
        [Description("Unknown response")]
        UnknownResponse,

        /// <summary>   Server responsed null. </summary>
        [Description("Server responsed null")]
        Null,

        /// <summary>   Error while trying to GetTokenParingStatus. </summary>
        InternalError,

        /// <summary>   Device long token does not exist. </summary>
        DevicelongTokenDoesNotExist,


        /// <summary>   Maximum allowed hubs subscription has been reached. </summary>
        [Description("Subscription Management Maximum Activation Limit Reached")]
        SubscriptionManagementMaximumActivationLimitCapReached,


        /// <summary>   Maximum allowed P2P subscription has been reached. </summary>
        [Description("Subscription Management Maximum P2P Limit Reached")]
        SubscriptionManagementMaximumP2PLimitCapReached,

        /// <summary>   Hub paired to a cloud with expired subscription (hosted only) </summary>
        [Description("Subscription has expired")]
        SubscriptionExpired,

        // The launchers' names (PairingManager); the first ones are aliases of the members above.
        Successful = TokenValid,
        InvalidToken = TokenInValid,
        HubWaitingForCode = TokenNotVerified,
        NoResponse = Null,
        ExceededSeatLimit = SubscriptionManagementMaximumActivationLimitCapReached,
        LicenseExpired = SubscriptionExpired,
        UnknownError = SubscriptionExpired + 1,
        HubValidationFailed,
        ServiceNotAvailable,
        WaitingForServices,
        TokenExpired,
        HubRevoked,
    }
}
