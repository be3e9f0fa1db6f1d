using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Common;

namespace Intel.Alrovel.Windows.Core.Module.Common
{
    /// <summary>
    /// Loads the module into the main application domain, with no proxy between it and the core;
    /// the module runs on the application's dispatcher.
    /// </summary>
    public class ProxylessModule : ModuleProxyBase
    {
        private readonly ILoggingManager _loggingManager;

        public ProxylessModule(ModuleStartupInfo startupInfo, IModuleRuntimeContext host, ILoggingManager loggingManager)
            : base(startupInfo, host)
        {
            _loggingManager = loggingManager;
        }

        public override bool StartProxy()
        {
            ModuleLoader = new ModuleLoader(ModuleStartupInfo.AssemblyFileNameNoExtension, ModuleStartupInfo.FullAssemblyPath,
                _loggingManager);

            return LoadModule(ModuleProxyImplementation.Proxyless);
        }

        public override void Dispose()
        {
            UnloadModule();
        }
    }
}
