/*
 * Hub session that adds this hub's own info.
 */
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Common.Context.Hub
{
    public interface IHubSessionContext : ISessionContext
    {
        HubInfo MyHubInfo { get; }
    }
}
