using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Manifest;
using Intel.Alrovel.Windows.Core.Module.Common;
using Intel.Alrovel.Windows.Core.Module.Utils;

namespace Intel.Alrovel.Windows.Core.Module.Background
{
    /// <summary>
    /// Manages the hub's background modules read from the configuration manifest and located under
    /// the BackgroundModules folder next to the executable; BackgroundManager loads them in turn.
    /// </summary>
    public class BackgroundModuleManager : ModuleManagerBase
    {
        #region Properties

        public override IModuleProxyFactory ModuleProxyFactory { get; }
        public override ICoreRuntimeContext CoreRuntimeContext { get; } = HubCoreRuntimeContext.Instance;

        #endregion

        #region Ctor
        public BackgroundModuleManager(Intel.Alrovel.Common.Context.IModuleRuntimeContext runtimeContext, IModuleProxyFactory moduleProxyFactory) : base(runtimeContext)
        {
            ModuleProxyFactory = moduleProxyFactory ?? throw new ArgumentNullException(nameof(moduleProxyFactory));
        }
        #endregion

        #region Public Methods
        public override Collection<ModuleStartupInfo> ReadModules()
        {
            var moduleFolder = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + @"\BackgroundModules";

            var modulesInstalled = new Collection<ManifestJson>();

            foreach (var module in HubCoreRuntimeContext.Instance.ConfigurationManager.Modules)
            {
                if (module.IsCore || module.Type != Intel.Alrovel.Common.Module.Common.ModuleType.Background) continue;

                if (modulesInstalled.Any(x => x.ManifestId == module.ManifestId))
                {
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(Intel.Alrovel.Common.Logging.LogLevel.Error, GetType().Name,
                        "Unable to load Background-module with a duplicated ModuleId: " + module.ManifestId + ". -- ModuleName: " +
                        module.Name + ", ModuleVersion: " + module.VersionId + ", EntryPoint: " + module.EntryPoint);
                    continue;
                }

                modulesInstalled.Add(module);
            }

            return ReadModules(moduleFolder, modulesInstalled) ?? new Collection<ModuleStartupInfo>();
        }
        #endregion
    }
}
