using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Display.Client;
using Intel.Alrovel.Common.Display.Hub;

namespace Intel.Alrovel.Windows.Core.Display
{
    /// <summary>
    /// Defines the <see cref="DisplayUtils" />.
    /// </summary>
    public static class DisplayUtils
    {
        /// <summary>
        /// Creates the core allocation information.
        /// </summary>
        /// <returns><see cref="HubAllocationInfo"/>.</returns>
        public static HubAllocationInfo CreateCoreAllocationInfo()
        {
            // Fresh object on each call, so callers may change fields (as Load does with
            // FriendlyName) without affecting other allocations.
            var allocationInfo = new HubAllocationInfo
            {
                FriendlyName = "Core",
                ModuleOwnerId = MessageConstants.CoreId
            };

            return allocationInfo;
        }

        /// <summary>
        /// Creates the core client allocation information.
        /// </summary>
        /// <param name="viewType">Type of the view.</param>
        /// <returns><see cref="ClientAllocationInfo"/>.</returns>
        public static ClientAllocationInfo CreateCoreClientAllocationInfo(ClientDisplayViewType viewType)
        {
            // Same owner and name as the hub variant; only the client view type differs.
            var allocationInfo = new ClientAllocationInfo
            {
                FriendlyName = "Core",
                ModuleOwnerId = MessageConstants.CoreId,
                ViewType = viewType
            };

            return allocationInfo;
        }
    }
}
