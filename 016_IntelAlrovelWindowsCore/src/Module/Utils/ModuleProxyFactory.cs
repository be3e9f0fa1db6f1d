/*
 * Creates the module proxy that matches the implementation kind fixed at construction. Ipc yields
 * ModuleProxy, Local yields ModuleProxyLocal and Proxyless yields ProxylessModule, which is the
 * only one that receives the logging manager.
 */
namespace Intel.Alrovel.Windows.Core.Module.Utils
{
    using Intel.Alrovel.Common.Context;
    using Intel.Alrovel.Common.Logging;
    using Intel.Alrovel.Common.Module.Common;
    using Intel.Alrovel.Windows.Core.Module.Common;

    public class ModuleProxyFactory : IModuleProxyFactory
    {
        private readonly ILoggingManager _loggingManager;
        public ModuleProxyImplementation FactoryProxyType { get; }

        public ModuleProxyFactory(ModuleProxyImplementation proxyType, ILoggingManager loggingManager)
        {
            FactoryProxyType = proxyType;
            _loggingManager = loggingManager;
        }

        public IModuleProxyBase CreateInstance(ModuleStartupInfo startupInfo, IModuleRuntimeContext host)
        {
            switch (FactoryProxyType)
            {
                case ModuleProxyImplementation.Ipc:
                    return new ModuleProxy(startupInfo, host);

                case ModuleProxyImplementation.Local:
                    return new ModuleProxyLocal(startupInfo, host);

                case ModuleProxyImplementation.Proxyless:
                    return new ProxylessModule(startupInfo, host, _loggingManager);

                // Any other value, such as an undefined integer cast to the enum, returns null
                // rather than throwing.
                default:
                    return null;
            }
        }
    }
}
