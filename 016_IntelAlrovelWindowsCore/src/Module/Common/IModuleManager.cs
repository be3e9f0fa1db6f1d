using System;
using System.Collections.ObjectModel;
using Intel.Alrovel.Windows.Core.Manifest;
using Intel.Alrovel.Windows.Core.Module.Utils;

namespace Intel.Alrovel.Windows.Core.Module.Common
{
    /// <summary>
    /// Owns module discovery, loading, crash tracking and unloading. ModuleProxyList holds the live
    /// proxies, and ModuleAssemblyInfo holds the startup data that the proxies are built from.
    /// </summary>
    public interface IModuleManager
    {
        ///<summary>An event signaling that a module crashed</summary> 
        event EventHandler<Guid> ModuleCrashed;

        /// <summary>
        ///     Gets the collection that contains the Modules.
        /// </summary>
        Collection<IModuleProxyBase> ModuleProxyList { get; }

        /// <summary>
        ///     Gets the collections that contains all the Assemblies loaded.
        /// </summary>
        Collection<ModuleStartupInfo> ModuleAssemblyInfo { get; }

        /// <summary>
        ///     Gets the Module Proxy Factory.
        /// </summary>
        IModuleProxyFactory ModuleProxyFactory { get; }

        /// <summary>
        /// Gets whether the manager has loaded the modules.
        /// </summary>
        bool ModulesLoaded { get; set; }

        /// <summary>
        ///     Read and paste the information contained of the Manifest form the collection of modules
        ///     and return a Collection.
        /// </summary>
        /// <returns>The Collection of Module Startup information.</returns>
        Collection<ModuleStartupInfo> ReadModules();

        /// <summary>
        ///     Read and paste the information contained of the Manifest from a determined folder and return
        ///     a Collection.
        /// </summary>
        /// <param name="modulesFolder">The folder to read from.</param>
        /// <param name="modulesToRead">Available modules in the manifest to read from.</param>
        /// <returns>The Collection of Module Startup information.</returns>
        Collection<ModuleStartupInfo> ReadModules(string modulesFolder, Collection<ManifestJson> modulesToRead = null);

        /// <summary>
        ///     Load all the Modules from the information provided.
        /// </summary>
        void LoadModules();

        /// <summary>
        ///     Load the Module form the memento model.
        /// </summary>
        /// <param name="moduleStartupInfo">the startup info</param>
        /// <returns>The Module instance created.</returns>
        Intel.Alrovel.Common.Module.Common.ModuleBase LoadModule(ModuleStartupInfo moduleStartupInfo);

        /// <summary>
        ///     Verify if the module is already loaded.
        /// </summary>
        /// <param name="moduleId">The Module Id.</param>
        /// <returns>True if the module was already loaded.</returns>
        bool CheckModuleId(Guid moduleId);

        /// <summary>
        ///     Close all Modules.
        /// </summary>
        void CloseModules();

        /// <summary>
        /// Close all modules of all types.
        /// </summary>
        void CloseAllModules();

        /// <summary>
        /// removes the crashed module from the lists
        /// </summary>
        void OnRemoveCrashedModule(object sender, EventArgs e);

        /// <summary>
        /// Unloads a module
        /// </summary>
        /// <param name="moduleInfoId">The module id to unload</param>
        void UnloadModule(Guid moduleInfoId);

        /// <summary>
        /// Determines whether the module has crashed too many times.
        /// </summary>
        bool CrashedTooManyTimes(Guid moduleId);


    }
}
