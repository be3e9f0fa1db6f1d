using System;
using System.Security.Cryptography.X509Certificates;
using Intel.Alrovel.Common;

namespace Intel.Alrovel.Windows.Core.Connection.Ranger
{
    /// <summary>
    /// Enum values of the return for the AutoPairHub function.
    /// </summary>
    public enum AutoPairResult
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

        /// <summary>   Wrong data provided to function. </summary>
        InternalError,
        /// <summary>
        /// Added after InternalError; because the enum values are numbered in order, members should
        /// only ever be appended.
        /// </summary>
        ServerError

    }
}
