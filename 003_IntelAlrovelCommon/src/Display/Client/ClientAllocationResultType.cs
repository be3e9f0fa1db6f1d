using System;
using System.Linq;
using Newtonsoft.Json;

namespace Intel.Alrovel.Common.Display.Client
{
    /// <summary>
    /// Enum that identifies the Result Types from the AllocateUiInClientDisplayAsync
    /// </summary>
    public enum ClientAllocationResultType
    {
        /// <summary>
        /// Success is the first member, so an unset or default result reads as Success rather than
        /// as a failure.
        /// </summary>
        Success,
        InvalidAllocationInfo,
        InvalidOwnerId,
        InvalidViewType,
        InvalidDisplayView,
        InternalError,
        UnsupportedFrameworkElement
    }
}
