using System;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Module.Common;

namespace Intel.Alrovel.Windows.Core.Module.Common
{
    /// <summary>
    ///     Scenario for the Load-Unload-Reload of modules.
    ///     1.- The IModuleManager already loaded the Assemblies and the ModuleStartupInfo is available.
    ///     2.- The IModuleLoader is instantiated.
    ///     2.1-. The ModuleStartupInfo is available with all the information for instantiation.
    ///     2.2-. The ModuleRuntimeContext constructor will instantiate the ModuleBase class.
    ///     2.3-. The ModuleRuntimeContext will pass the IModuleLoader to be used as an IModuleRuntimeContext.
    ///     2.4-. The ModuleRuntimeContex will initialize all the information in the Constructor method.
    ///     3.- The Module will be available and it is identified by his Guid, the Module information and his instance.
    ///     4.- To un-load a Module:
    ///     4.1.- Identify the correct Module by his Guid value.
    ///     4.2- Call the Close method for the ModuleInstance. (the Clear data should happen here). ((See [8])).
    ///     4.3.- Call the Unload method for the IModuleLoader associated to the Module.
    ///     4.3.5.- The IModuleLoader will wait until the OnClosed delegate is executed.
    ///     4.4.- The Module, ModuleInformation and ModuleInstance should be removed from the list.
    ///     5.- To re-load a Module;
    ///     5.1.- Identify the ModuleStartupInfo to instantiate.
    ///     5.2.- Do the same as in [2.2] and use the ModuleStartupInfo.
    ///     6.- To re-use the IModuleLoaderInstance:
    ///     6.1.- Identify the ModuleStartupInfo to instantiate.
    ///     6.2.- Construct a new ModuleBase class utilizing the IModuleLoader instance created.
    ///     7.- Do not use the Memento pattern.
    /// </summary>
    public interface IModuleLoader : IDisposable
    {
        /// <summary>
        ///     Gets or sets the Module reference.
        /// </summary>
        ModuleBase Module { get; set; }

        /// <summary>
        ///     Start and populate the Module Plugin through a PluginManager.
        /// </summary>
        void StartPluginLoader();

        /// <summary>
        ///     Load the Module and associate it with this IModuleLoader.
        /// </summary>
        /// <param name="host">Module Runtime Context.</param>
        /// <returns>Returns True if loaded correctly, otherwise false.</returns>
        bool LoadModule(IModuleRuntimeContext host);

        /// <summary>
        ///     Gets the Module as an abstract instance.
        /// </summary>
        /// <returns>the instance of the module.</returns>
        ModuleBase GetModule();
    }
}
