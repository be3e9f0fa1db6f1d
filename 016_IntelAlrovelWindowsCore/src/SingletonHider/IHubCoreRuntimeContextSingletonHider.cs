/*
 * Extends the hub runtime context with the hub's feature module manager and connection manager, so
 * both are reached through one interface.
 */
using Intel.Alrovel.Windows.Core.Connection.Hub;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Module.Feature.Hub;

namespace Intel.Alrovel.Windows.Core.SingletonHider
{
    public interface IHubCoreRuntimeContextSingletonHider : IHubCoreRuntimeContext
    {
        IHubFeatureModuleManager HubFeatureModuleManager { get; }
        IHubConnectionManager HubConnectionManager { get; }
    }
}
