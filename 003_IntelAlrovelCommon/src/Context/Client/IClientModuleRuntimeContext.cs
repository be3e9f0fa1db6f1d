/*
 * Client-side module context that adds the client display, session and hot-key managers to the
 * module and common services it inherits.
 */
using Intel.Alrovel.Common.Display.Client;
using Intel.Alrovel.Common.HotKeys.Client;

namespace Intel.Alrovel.Common.Context.Client
{
    public interface IClientModuleRuntimeContext: IModuleRuntimeContext, ICommonRuntimeContext
    {
        IClientDisplayManager DisplayManager { get; set; }
        IClientSessionContext SessionContext { get; set; }
        IClientHotKeysManager ClientHotKeysManager { get; set; }
    }
}
