/*
 * Base for managers that turn module manifests into startup entries, start a proxy per entry, load
 * the module the proxy's loader holds and track the live proxies. ReadModules fills
 * ModuleAssemblyInfo; LoadModules or LoadModule then asks a factory for a proxy, starts it, adds
 * it to ModuleProxyList and calls Load. Both collections are shared, locked for every change and
 * read through locked copies. A proxy's crash event removes it, may reload two specific module ids
 * a limited number of times, and is forwarded through ModuleCrashed.
 */
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Utilities.Extension;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.Manifest;
using Intel.Alrovel.Windows.Core.Module.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Intel.Alrovel.Windows.Core.Module.Common
{
    public abstract class ModuleManagerBase : IModuleManager
    {
        #region Private Variables

        /// <summary>
        /// Static, so crash counts are shared by every manager instance; keyed by module id, and
        /// nothing here ever resets or removes an entry.
        /// </summary>
        private static readonly Dictionary<Guid, int> CrashCounter = new Dictionary<Guid, int>();

        #endregion

        #region Public Events

        /// <summary>
        /// Raised with the crashed module's id, or Guid.Empty when the sender is not a
        /// ModuleProxyBase or has no module info.
        /// </summary>
        public event EventHandler<Guid> ModuleCrashed;

        #endregion

        #region Public Properties

        /// <summary>
        /// Live proxies, added only after StartProxy succeeds; every change is made under a lock on
        /// this collection.
        /// </summary>
        public Collection<IModuleProxyBase> ModuleProxyList { get; }

        /// <summary>
        /// List of all module configurations as they are read from the config file.
        /// </summary>
        public Collection<ModuleStartupInfo> ModuleAssemblyInfo { get; }

        /// <summary>
        /// Used directly by LoadModule and, by default, by GetModuleProxyFactory for LoadModules.
        /// </summary>
        public abstract Utils.IModuleProxyFactory ModuleProxyFactory { get; }

        public Intel.Alrovel.Common.Context.IModuleRuntimeContext RuntimeContext { get; }

        /// <summary>
        /// Indicates whether or not modules are loaded 
        /// </summary>
        public bool ModulesLoaded { get; set; }

        /// <summary>
        /// Core runtime context.
        /// </summary>
        public abstract ICoreRuntimeContext CoreRuntimeContext { get; }

        #endregion

        #region Ctor

        protected ModuleManagerBase(Intel.Alrovel.Common.Context.IModuleRuntimeContext runtimeContext)
        {
            RuntimeContext = runtimeContext ?? throw new ArgumentNullException(nameof(runtimeContext));
            ModulesLoaded = false;
            ModuleProxyList = new Collection<IModuleProxyBase>();
            ModuleAssemblyInfo = new Collection<ModuleStartupInfo>();
        }

        #endregion

        #region ReadModules
        /// <summary>
        /// CredentialsModuleManager filters manifests and calls the overload below;
        /// ConnectionModuleManager returns an empty list.
        /// </summary>
        public abstract Collection<ModuleStartupInfo> ReadModules();

        /// <summary>
        /// Builds one startup entry per non-core manifest whose entry point exists at
        /// folder\ManifestId\EntryPoint and appends it to ModuleAssemblyInfo, which is returned
        /// itself rather than a copy; earlier entries stay. A null list adds nothing. An unexpected
        /// failure returns a new empty collection instead of the shared one.
        /// </summary>
        public Collection<ModuleStartupInfo> ReadModules(string modulesFolder,
            Collection<ManifestJson> modulesToRead = null)
        {
            try
            {
                var moduleDllFiles = new List<string>();

                if (modulesToRead != null)
                {
                    foreach (var module in modulesToRead)
                    {
                        if (module.IsCore) continue;

                        if (!CoreRuntimeContext.FileHelper.Exists(modulesFolder + @"\" + module.ManifestId + @"\" + module.EntryPoint))
                        {
                            continue; // skip modules in manifest that don't exist on disk
                        }

                        // For folder C:\App\Mods, ManifestId abc and EntryPoint Mod.dll the path
                        // is C:\App\Mods\abc\Mod.dll; separators are literal backslashes.
                        moduleDllFiles.Add(modulesFolder + @"\" + module.ManifestId + @"\" + module.EntryPoint);

                        RuntimeContext.LogManager?.LogMessage(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), LogLevel.Debug,
                            GetType().Name, "Module: " + module.EntryPoint + " founded, ready to be loaded.");
                    }
                }

                foreach (var moduleDll in moduleDllFiles)
                {
                    string moduleFileDirectory;

                    try
                    {
                        // For the example path this gives Mod; on failure the full path is used so
                        // the entry still has a name for logs.
                        moduleFileDirectory = CoreRuntimeContext.PathHelper.GetFileNameWithoutExtension(moduleDll);
                    }
                    catch (Exception e)
                    {
                        CoreRuntimeContext.LogManager.LogException(GetType().Name, "At ReadModules, GetFileNameWithoutExtension of moduleDll. Set AssemblyName instead.",
                            e);
                        moduleFileDirectory = moduleDll;
                    }

                    // Every name field holds the same full path; logging reads
                    // AssemblyFileNameNoExtension, and crash handling reads AssemblyName.
                    var moduleStartupInfo = new ModuleStartupInfo
                    {
                        Bits = 0, // we don't use it
                        AssemblyName = moduleDll,
                        MainClass = moduleDll,
                        FullAssemblyPath = moduleDll,
                        Parameters = moduleDll,
                        AssemblyFileNameNoExtension = moduleFileDirectory
                    };

                    lock (ModuleAssemblyInfo)
                    {
                        ModuleAssemblyInfo.Add(moduleStartupInfo);
                    }
                }

                return ModuleAssemblyInfo;
            }
            catch (Exception e)
            {
                RuntimeContext.LogManager?.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name, "Unable to ReadModules", e);

                return new Collection<ModuleStartupInfo>();
            }
        }

        #endregion

        #region LoadModules
        /// <summary>
        /// Will create ModuleProxies with IModuleLoaders for all read modules and load them.
        /// </summary>
        public virtual void LoadModules()
        {
            // A 1-based number used only in log text. It advances only after a successful load, so
            // the module after a failure is logged with the same number.
            var iModule = 1;
            // Iterates a locked copy so ReadModules or crash handling can change
            // ModuleAssemblyInfo during the loop.
            var copyOfModulesList = ModuleAssemblyInfo.CloneCollectionWithLock();

            foreach (var moduleStartupInfo in copyOfModulesList)
            {
                try
                {
                    if (moduleStartupInfo == null) throw new ArgumentNullException(nameof(moduleStartupInfo));

                    RuntimeContext.LogManager.LogMessage(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), LogLevel.Debug, GetType().Name,
                        $"At LoadModules, loading module {iModule}: {moduleStartupInfo.AssemblyFileNameNoExtension}");

                    // A per-entry factory hook; LoadModule below bypasses it and uses
                    // ModuleProxyFactory directly.
                    var factory = GetModuleProxyFactory(moduleStartupInfo);

                    var proxy = factory.CreateInstance(moduleStartupInfo, RuntimeContext);

                    try
                    {
                        // The proxy joins ModuleProxyList and gets the crash handler before Load
                        // runs, so a crash during Load already reaches OnRemoveCrashedModule.
                        if (proxy.StartProxy())
                        {
                            lock (ModuleProxyList)
                            {
                                ModuleProxyList.Add(proxy);
                            }

                            proxy.OnCrashedModule += OnRemoveCrashedModule;

                            var loader = proxy
                                .GetModuleLoader();
                            var module = loader.Module;
                            // If Load throws, the catch below takes the proxy out of the list
                            // again and disposes it.
                            module.Load();

                            RuntimeContext.LogManager.LogMessage(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), LogLevel.Debug, GetType().Name,
                                $"At LoadModules, successfully loaded module {iModule}:" + " " +
                                (module.ModuleInfo?.Name ?? moduleStartupInfo.AssemblyFileNameNoExtension));
                        }
                        else
                        {
                            proxy.Dispose();

                            throw new InvalidOperationException(
                                "Unable to StartProxy, module: " + moduleStartupInfo.AssemblyFileNameNoExtension);
                        }
                    }
                    catch
                    {
                        // proxy is null only if the factory returned null, in which case
                        // StartProxy has already thrown.
                        if (proxy != null)
                        {
                            lock (ModuleProxyList)
                            {
                                ModuleProxyList.Remove(proxy);
                            }

                            proxy.Dispose();
                        }

                        // Passes the error to the outer catch, which logs it and moves on to the
                        // next entry.
                        throw;
                    }
                }
                catch (Exception exception)
                {
                    RuntimeContext.LogManager.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name,
                        $"At LoadModules, Error loading module {iModule}: {moduleStartupInfo?.AssemblyFileNameNoExtension}", exception);

                    // When you have a type load exception because you are missing a dll, there will also be one or more loader exceptions with more details -- let's log them, too.
                    if (exception is ReflectionTypeLoadException reflectionTypeLoadException)
                    {
                        var loaderExceptions = reflectionTypeLoadException.LoaderExceptions;

                        foreach (var loaderException in loaderExceptions)
                        {
                            RuntimeContext.LogManager.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name,
                                $"At LoadModules, Error loading module {iModule}:" + " " +
                                moduleStartupInfo?.AssemblyFileNameNoExtension +
                                ". See LoaderException exception details.", loaderException);
                        }
                    }

                    // Skips the counter increment below.
                    continue;
                }

                iModule++;
            }

            // Set even when every entry failed or the list was empty.
            ModulesLoaded = true;
        }

        /// <summary>
        /// Will create a ModuleProxy with the IModuleLoader for the moduleToLoad.
        /// </summary>
        /// <param name="moduleStartupInfo"></param>
        /// <returns>The loaded module</returns>
        public virtual ModuleBase LoadModule(ModuleStartupInfo moduleStartupInfo)
        {
            // Unlike LoadModules, nothing is rethrown: both catches log and return null, which
            // OnRemoveCrashedModule reads as a failed reload.
            try
            {
                if (moduleStartupInfo == null) throw new ArgumentNullException(nameof(moduleStartupInfo));

                RuntimeContext.LogManager.LogMessage(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), LogLevel.Debug, GetType().Name,
                    "At LoadModule, loading: " + moduleStartupInfo.AssemblyFileNameNoExtension);

                var factory = ModuleProxyFactory;

                var proxy = factory.CreateInstance(moduleStartupInfo, RuntimeContext);

                try
                {
                    if (proxy.StartProxy())
                    {
                        lock (ModuleProxyList)
                        {
                            ModuleProxyList.Add(proxy);
                        }

                        proxy.OnCrashedModule += OnRemoveCrashedModule;

                        var loader =
                            proxy.GetModuleLoader();

                        var module = loader.Module;
                        module.Load();
                        // A single successful load is enough to mark modules as loaded.
                        ModulesLoaded = true;

                        RuntimeContext.LogManager.LogMessage(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), LogLevel.Debug, GetType().Name,
                            "At LoadModule, successfully loaded: " +
                            (module.ModuleInfo?.Name ?? moduleStartupInfo.AssemblyFileNameNoExtension));

                        return module;
                    }

                    // The throw below also lands in the catch, which again tries removal and
                    // disposal and ignores any error from them.
                    proxy.Dispose();

                    throw new InvalidOperationException(
                        "Unable to StartProxy, module: " + moduleStartupInfo.AssemblyFileNameNoExtension);
                }
                catch (Exception e)
                {
                    try
                    {
                        if (proxy != null)
                        {
                            lock (ModuleProxyList)
                            {
                                ModuleProxyList.Remove(proxy);
                            }

                            proxy.Dispose();
                        }
                    }
                    catch { }

                    RuntimeContext.LogManager.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name,
                        "At LoadModule, Error loading module: " + moduleStartupInfo.AssemblyFileNameNoExtension,
                        e);

                    return null;
                }
            }
            catch (Exception e)
            {
                RuntimeContext.LogManager.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name,
                    "At LoadModule, Error loading module: " + moduleStartupInfo?.AssemblyFileNameNoExtension,
                    e);

                return null;
            }
        }

        /// <summary>
        /// True when any live proxy's ModuleInfoCopy has the given id; proxies without copied info
        /// are skipped, and any error gives false.
        /// </summary>
        public virtual bool CheckModuleId(Guid moduleId)
        {
            try
            {
                var proxyList = ModuleProxyList.CloneCollectionWithLock();

                foreach (var proxyBase in proxyList)
                {
                    if (proxyBase?.ModuleInfoCopy == null) continue;

                    if (proxyBase.ModuleInfoCopy.Id == moduleId) return true;
                }
            }
            catch (Exception e)
            {
                RuntimeContext.LogManager?.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name, "At CheckModuleId", e);
            }

            return false;
        }
        #endregion

        #region Close / Cleanup

        public virtual void CloseModules()
        {
            try
            {
                // Cleared before closing starts, so ModulesLoaded reads false while proxies may
                // still be disposing.
                ModulesLoaded = false;

                // Runs on the thread pool and returns at once; the task is not returned, so
                // callers cannot wait for it. CloseAllModules catches its own errors, so the outer
                // catch only sees a failure to schedule the task.
                Task.Run(() =>
                {
                    CloseAllModules();
                });
            }
            catch (Exception e)
            {
                RuntimeContext.LogManager?.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name, "At CloseModules", e);
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Disposes each proxy from a locked copy, skipping already disposed ones and ignoring
        /// individual failures, then empties ModuleProxyList. ModuleAssemblyInfo is left as it is,
        /// so LoadModules can start the same entries again.
        /// </summary>
        public void CloseAllModules()
        {
            try
            {
                var moduleProxies = ModuleProxyList.CloneCollectionWithLock();

                foreach (var moduleProxyBase in moduleProxies)
                {
                    try
                    {
                        if (moduleProxyBase.IsDisposed) continue;
                        moduleProxyBase
                            .Dispose();
                    }
                    catch { }
                }

                lock (ModuleProxyList)
                {
                    ModuleProxyList.Clear();
                }
            }
            catch (Exception e)
            {
                RuntimeContext.LogManager?.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name, "At CloseAllModules", e);
            }
        }
        #endregion

        #region EH
        /// <summary>
        /// Handles a proxy's crash event: removes the proxy, raises ModuleCrashed, and for two
        /// listed ids reloads the same startup entry unless CrashedTooManyTimes says to stop. When
        /// no reload succeeds, the entry is also removed from ModuleAssemblyInfo, so later
        /// LoadModules calls skip it.
        /// </summary>
        public virtual void OnRemoveCrashedModule(object sender, EventArgs e)
        {
            try
            {
                var crashedModule = sender as ModuleProxyBase;

                if (crashedModule == null)
                {
                    RuntimeContext.LogManager.LogMessage(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), LogLevel.Debug, GetType().Name,
                        "At OnRemoveCrashedModule, unknown module crashed, it cannot be removed from lists.");

                    ModuleCrashed?.SafeInvoke(this, Guid.Empty, exception => RuntimeContext.LogManager?.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name, "At OnRemoveCrashedModule, at SafeInvoke ModuleCrashed for unknown module.", exception));
                }
                else
                {
                    // Falls back to AssemblyName, which is the full path, when the proxy holds no
                    // module info.
                    var moduleName = crashedModule.ModuleInfoCopy?.Name;
                    if (moduleName == null)
                        moduleName = crashedModule.ModuleStartupInfo?.AssemblyName;

                    RuntimeContext.LogManager.LogMessage(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), LogLevel.Debug, GetType().Name,
                        "At OnRemoveCrashedModule, module " + moduleName + " crashed, removing from lists.");

                    lock (ModuleProxyList)
                    {
                        ModuleProxyList.Remove(crashedModule);
                    }

                    // Guid.Empty when the proxy holds no module info; that value matches neither
                    // id in the reload check below.
                    var moduleId = crashedModule.ModuleInfoCopy?.Id ?? Guid.Empty;

                    ModuleCrashed?.SafeInvoke(this, moduleId, exception => RuntimeContext.LogManager?.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name, "At OnRemoveCrashedModule, at SafeInvoke ModuleCrashed for module " + moduleName + ".", exception));

                    RuntimeContext.LogManager.LogMessage(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), LogLevel.Debug, GetType().Name,
                        "At OnRemoveCrashedModule, module " + moduleName + " successfully removed.");

                    // Only these two ids are reloaded; any other crashed module goes straight to
                    // removal from ModuleAssemblyInfo.
                    if (moduleId.Equals(new Guid("6E74DE91-1458-4793-9110-50DD087E6FCF")) ||
                        moduleId.Equals(new Guid("964767AA-99E7-42ff-BD0B-B2A030EB5658")))
                    {
                        // This call also records the crash, so the check and the count happen in
                        // one step.
                        if (!CrashedTooManyTimes(moduleId))
                        {
                            RuntimeContext.LogManager.LogMessage(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), LogLevel.Debug, GetType().Name,
                                "At OnRemoveCrashedModule, module " + moduleName + " crashed, trying to Reload.");

                            // sometimes the path gets quotes so let's remove them.
                            crashedModule.ModuleStartupInfo.AssemblyName = crashedModule.ModuleStartupInfo.AssemblyName.Replace("\"", "");

                            // A successful reload adds a new proxy through LoadModule and returns,
                            // keeping the startup entry in ModuleAssemblyInfo.
                            if (LoadModule(crashedModule.ModuleStartupInfo) != null)
                            {
                                RuntimeContext.LogManager.LogMessage(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), LogLevel.Debug, GetType().Name,
                                    "At OnRemoveCrashedModule, module " + moduleName + " crashed, successfully Reloaded.");

                                return;
                            }
                            else
                            {
                                RuntimeContext.LogManager.LogMessage(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), LogLevel.Warning, GetType().Name,
                                    "At OnRemoveCrashedModule, module " + moduleName + " crashed, failed to Reload.");
                            }
                        }
                        else
                        {
                            RuntimeContext.LogManager.LogMessage(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), LogLevel.Warning, GetType().Name,
                                    "At OnRemoveCrashedModule, module " + moduleName + " crashed too many times, will not try to Reload anymore.");
                        }
                    }

                    lock (ModuleAssemblyInfo)
                    {
                        // Reached after a failed reload, after too many crashes, or for ids
                        // outside the reload list.
                        ModuleAssemblyInfo.Remove(crashedModule.ModuleStartupInfo);
                    }
                }
            }
            catch (Exception exception)
            {
                RuntimeContext.LogManager?.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name, "At OnRemoveCrashedModule", exception);
            }
        }
        #endregion

        #region UnloadModule
        /// <summary>
        /// Finds the first live proxy whose loaded module has the given id and disposes it. The
        /// proxy and its startup entry are removed even if Dispose throws; with no match nothing
        /// changes. Matching asks each proxy's loader, whereas CheckModuleId uses ModuleInfoCopy.
        /// </summary>
        public virtual void UnloadModule(Guid moduleInfoId)
        {
            try
            {
                lock (ModuleProxyList)
                {
                    var moduleProxyBase = ModuleProxyList.FirstOrDefault(x => x.GetModuleLoader()?.Module?.ModuleInfo?.Id == moduleInfoId);
                    if (moduleProxyBase == null) return;

                    try
                    {
                        moduleProxyBase.Dispose();
                    }
                    catch (Exception ex)
                    {
                        RuntimeContext.LogManager?.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name, "At RemoveModule, doing Dispose/Unload of the Module", ex);
                    }
                    finally
                    {
                        // Taken while ModuleProxyList is still locked, so this path holds both
                        // locks in that order.
                        lock (ModuleAssemblyInfo)
                        {
                            ModuleAssemblyInfo.Remove(moduleProxyBase.ModuleStartupInfo);
                        }

                        ModuleProxyList.Remove(moduleProxyBase);
                    }
                }
            }
            catch (Exception exception)
            {
                RuntimeContext.LogManager?.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name, "At RemoveModule", exception);
            }
        }

        /// <summary>
        /// Records one crash for the id and reports whether the count has reached five. The first
        /// crash stores 1 and returns false; later crashes give 2, 3 and 4 (false) and 5 (true), so
        /// a module gets at most four reload attempts. The count keeps rising past 5, and every
        /// later call returns true.
        /// </summary>
        public bool CrashedTooManyTimes(Guid moduleId)
        {
            lock (CrashCounter)
            {
                if (CrashCounter.ContainsKey(moduleId))
                {
                    CrashCounter.TryGetValue(moduleId, out var counter);
                    counter++;
                    CrashCounter[moduleId] = counter;

                    return counter >= 5;
                }
                else
                {
                    CrashCounter.Add(moduleId, 1);
                }
            }

            return false;
        }

        #endregion
        #region Abstract Methods
        /// <summary>
        /// Override to choose a factory per startup entry; only LoadModules consults it.
        /// </summary>
        protected virtual IModuleProxyFactory GetModuleProxyFactory(ModuleStartupInfo moduleStartupInfo)
        {
            return ModuleProxyFactory;
        }
        #endregion
    }
}
