namespace Intel.Alrovel.Windows.Core.Connection.Ranger
{
    /// <summary>
    /// Enum values of the return for the AutoPairHub function.
    /// </summary>
    public enum GetHubPairingTokenResult
    {
        /// <summary>   Success. </summary>
        Success,

        /// <summary>   Device is already paired. </summary>
        DeviceAlreadyPaired,

        /// <summary>   Pairing failed because of invalid result from Ranger. </summary>
        PairingFailed,

        /// <summary>   No Hub version to be compared. </summary>
        StoredKeyMissing,

        /// <summary>   Version to be compared is missing. </summary>
        HubVersionMissing,

        /// <summary>   Hub version to be compared is missing. </summary>
        HubLocalVersionMissing,

        /// <summary>   Wrong data provided to function. </summary>
        InternalError,

        /// <summary>   No OS IP address reply from Ranger. </summary>
        ServerError,

        /// <summary>   Server connection does not exist. </summary>
        ServerConnectionError,

        /// <summary>   Hub version to be compared is missing. </summary>
        ErrorDownloadHubVersion

    }
}
