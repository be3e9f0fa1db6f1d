/*
 * Host process details: its process id and a hub display manager.
 */
using Intel.Alrovel.Common.Display.Hub;

namespace Intel.Alrovel.Windows.Core.Module.Common
{
    public interface ModuleHostProcess
    {
        int HostProcessId { get; }

        IHubDisplayManager DisplayManager { get; }

        
    }
}
