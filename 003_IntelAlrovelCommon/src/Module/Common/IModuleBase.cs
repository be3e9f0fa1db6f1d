using System;
using System.Windows.Threading;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Server.Manifest;


namespace Intel.Alrovel.Common.Module.Common
{
    /// <summary>
    /// Base contract for every module, whether it runs with or without a proxy.
    /// </summary>
    public interface IModuleBase
    {
        /// <summary>
        /// used to initialize the module with the right dispatcher.
        /// </summary>
        Dispatcher CurrentUiDispatcher { get; set; }

        /// <summary>
        /// Specifies if proxy with the module is created remotely or locally.
        /// when a module is loaded into its own host on a separate thread ModuleProxyImplementation.Remote is to be used,
        /// if the module is loaded in a separate application domain ModuleProxyImplementation.Local is to be used
        /// </summary>
        ModuleProxyImplementation ModuleProxyImplementation { get; set; }

        /// <summary>
        /// Specifies modules manifest image which is used as a presentation view's tile in hub and client's feature selector.
        /// </summary>
        AlrovelImage ModuleImage { get; }

        /// <summary>
        /// The runtime context for the module containing session credentials and some other stuff. Will be initialized on Session start.
        /// </summary>
        /// <exception cref="RuntimeContextIsNotAvailableException">Is thrown when accessed while no Session is active.</exception>
        IModuleRuntimeContext RuntimeContext { get; set; }

        /// <summary>
        /// manifest has all infos about a module.
        /// </summary>
        ModuleManifest ModuleManifest { get; }

        /// <summary>
        /// Contains Module infos
        /// </summary>
        ModuleInfo ModuleInfo { get; }


        /// <summary>
        /// The host asks this before letting the displays sleep; true allows sleep.
        /// </summary>
        bool OkToSleepDisplay();

        /// <summary>
        /// This method is called after main thread is created and the current synchronization context is set.
        /// </summary>
        void Load();

        /// <summary>
        /// This method is called after deallocating all display views and after all events are disconnected.
        /// </summary>
        void Unload();

        /// <summary>
        /// These remoting members let the host create proxies for modules that run in another
        /// application domain.
        /// </summary>
        object InitializeLifetimeService();
        object GetLifetimeService();

        // https://github.com/dotnet/core/issues/684#issuecomment-279508340
        System.Runtime.Remoting.ObjRef CreateObjRef(Type requestedType);
    }
}
