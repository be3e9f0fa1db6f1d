/*
 * Extends the core and common hub session contracts with a way to replace the hub's own info.
 */
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Windows.Core.Context.Hub
{
    public interface IHubCoreSessionContext : ICoreSessionContext, Common.Context.Hub.IHubSessionContext
    {
        void UpdateMyHubInfo(HubInfo newMyHubInfo);
    }
}
