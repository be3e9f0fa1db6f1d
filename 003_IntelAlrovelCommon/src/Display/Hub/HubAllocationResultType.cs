using System;
using System.Linq;
using Newtonsoft.Json;

namespace Intel.Alrovel.Common.Display.Hub
{
    /// <summary>
    /// Enum that identifies the Result Types from the AllocateRemoteUI usage
    /// </summary>
    public enum HubAllocationResultType
    {
        /// <summary>
        /// Success is the first member, so an unset or default result reads as Success rather than
        /// as a failure.
        /// </summary>
        Success,
        InvalidAllocationInfo,
        UnknownPhysicalDisplay,
        InvalidOwnerId,
        InvalidViewType,
        InvalidDisplayView,
        InternalError,
        /// <summary>
        /// NotAllowed exists only on the hub side; client allocation has no matching result.
        /// </summary>
        NotAllowed
    }
}
