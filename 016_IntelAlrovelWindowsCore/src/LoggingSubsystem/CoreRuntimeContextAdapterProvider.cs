using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem
{
    /// <summary>
    /// Gives this process's runtime context and the adapter over it, chosen by the application
    /// type; a process that is neither hub nor client has no context and gets the null adapter.
    /// </summary>
    public static class CoreRuntimeContextAdapterProvider
    {
        public static CoreRuntimeContext CurrentContext()
        {
            switch (ApplicationIdentifier.GetApplicationType())
            {
                case ApplicationType.Hub:
                    return HubCoreRuntimeContext.Instance;
                case ApplicationType.Client:
                    return ClientCoreRuntimeContext.Instance;
                default:
                    return null;
            }
        }

        public static ICoreRuntimeContextAdapter ForCurrentApplication()
        {
            switch (CurrentContext())
            {
                case HubCoreRuntimeContext hub:
                    return new HubCoreRuntimeContextAdapter(hub);
                case ClientCoreRuntimeContext client:
                    return new ClientCoreRuntimeContextAdapter(client);
                default:
                    return new NullCoreRuntimeContextAdapter();
            }
        }
    }
}
