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
        ErrorDownloadHubVersion,

        // The results the hub launcher's screens tell apart (PairCodeWindow.SetErrorResult); the
        // launcher's other names are aliases of the one whose screen carries their meaning.
        PrivateKeyMissing,
        KeyNotFound = PrivateKeyMissing,
        HubMissingCacheVersion,
        NoInstallerPackagesFound = HubMissingCacheVersion,
        InvalidRequest = HubMissingCacheVersion,
        BadRequest,
        FailedToConnectToRangerServer,
        CommunicationError = FailedToConnectToRangerServer,
        ServerCommunicationError = FailedToConnectToRangerServer,
        ConnectionTimeout = FailedToConnectToRangerServer,
        UnableToDownloadHubVersion,
        ErrorDownloadingPackage = UnableToDownloadHubVersion,
        AlrovelInternalIssue,
        // Pairing failures: InternalError's screen is titled "Pairing failed".
        TokenInvalid = InternalError,
        Error5xx = InternalError,
        HubNotPaired = InternalError
    }
}
