/*
 * Hub-side module context that adds the hub display manager, hub session and sensor manager to the
 * inherited services.
 */
using Intel.Alrovel.Common.Display.Hub;
using Intel.Alrovel.Common.Sensor;

namespace Intel.Alrovel.Common.Context.Hub
{
    public interface IHubModuleRuntimeContext: IModuleRuntimeContext, ICommonRuntimeContext
    {
        IHubDisplayManager DisplayManager { get; set; }
        IHubSessionContext SessionContext { get; set; }
        ISensorManager SensorManager { get; set; }
    }
}
