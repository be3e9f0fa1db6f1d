/*
 * Module manager for credentials modules. ReadModules picks the credentials-type, non-core entries
 * from the hub configuration, drops repeated manifest ids with an error log, and passes the rest
 * to the base reader with the CredentialsModules folder beside the executable. LoadModule and
 * LoadModules wrap the base versions, return modules typed as CredentialsModuleBase, and log and
 * swallow exceptions.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Common.Module.Credentials;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Manifest;
using Intel.Alrovel.Windows.Core.Module.Common;
using Intel.Alrovel.Windows.Core.Module.Utils;

namespace Intel.Alrovel.Windows.Core.Module.Credentials
{
    public class CredentialsModuleManager : ModuleManagerBase
    {
        #region Properties

        public override IModuleProxyFactory ModuleProxyFactory { get; }
        public override ICoreRuntimeContext CoreRuntimeContext { get; } = HubCoreRuntimeContext.Instance;
        #endregion

        #region Ctor
        public CredentialsModuleManager(Intel.Alrovel.Common.Context.IModuleRuntimeContext runtimeContext, IModuleProxyFactory moduleProxyFactory) : base(runtimeContext)
        {
            ModuleProxyFactory = moduleProxyFactory ?? throw new ArgumentNullException(nameof(moduleProxyFactory));
        }
        #endregion

        #region Public Methods
        public override Collection<ModuleStartupInfo> ReadModules()
        {
            // For an executable in C:\App this is C:\App\CredentialsModules; the base reader then
            // looks for C:\App\CredentialsModules\<ManifestId>\<EntryPoint>.
            var moduleFolder = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + @"\CredentialsModules";

            var manifestData = HubCoreRuntimeContext.Instance.ConfigurationManager.Modules;

            var modulesInstalled = new Collection<ManifestJson>();

            foreach (var module in manifestData)
            {
                // we don't read modules for hub core
                if (module.IsCore || module.Type != Intel.Alrovel.Common.Module.Common.ModuleType.Credentials) continue;

                // The first manifest with a given id is kept; later ones with the same id are
                // logged as errors and skipped.
                if (modulesInstalled.Any(x => x.ManifestId == module.ManifestId))
                {
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(Intel.Alrovel.Common.Logging.LogLevel.Error, GetType().Name,
                        "Unable to load Credentials-module with a duplicated ModuleId: " + module.ManifestId + ". -- ModuleName: " +
                        module.Name + ", ModuleVersion: " + module.VersionId + ", EntryPoint: " + module.EntryPoint);
                    continue;
                }

                modulesInstalled.Add(module);
            }

            // The base overload returns either ModuleAssemblyInfo or a new collection, so the
            // fallback only covers a null it does not produce.
            return ReadModules(moduleFolder, modulesInstalled) ?? new Collection<ModuleStartupInfo>();
        }

        /// <summary>
        /// Hides the base method instead of overriding it; crash reloads in OnRemoveCrashedModule
        /// still call the base version.
        /// </summary>
        public CredentialsModuleBase LoadModule(ModuleStartupInfo moduleToLoad)
        {
            try
            {
                // Returns null both when loading fails and when the module is not a
                // CredentialsModuleBase; in the second case that module stays loaded and its proxy
                // stays in ModuleProxyList.
                var module = base.LoadModule(moduleToLoad) as CredentialsModuleBase;

                return module;
            }
            catch (Exception e)
            {
                HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "At LoadModule", e);

                return null;
            }
        }

        /// <summary>
        /// Hides the base LoadModules rather than overriding it, so a call through a
        /// ModuleManagerBase reference runs the base version and returns nothing.
        /// </summary>
        public Collection<CredentialsModuleBase> LoadModules()
        {
            var result = new Collection<CredentialsModuleBase>();

            try
            {
                base.LoadModules();
                // Collects from every live proxy, including ones loaded by earlier calls, so the
                // result is not limited to this call's entries; non-credentials modules and null
                // loaders are left out.
                foreach (var proxyBase in ModuleProxyList)
                {
                    if (proxyBase?.GetModuleLoader()?.Module is CredentialsModuleBase module)
                        result.Add(module);
                }
            }
            catch (Exception e)
            {
                HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "At LoadModules", e);
            }

            return result;
        }
        #endregion
    }
}
