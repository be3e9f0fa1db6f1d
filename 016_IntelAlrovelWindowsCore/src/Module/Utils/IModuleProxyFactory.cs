using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Windows.Core.Module.Common;
using IModuleRuntimeContext = Intel.Alrovel.Common.Context.IModuleRuntimeContext;

namespace Intel.Alrovel.Windows.Core.Module.Utils
{
    /// <summary>
    /// Each factory is tied to a single proxy implementation, given by FactoryProxyType, and builds
    /// proxies only of that kind.
    /// </summary>
    public interface IModuleProxyFactory
    {
        /// <summary>
        ///     Gets the ModuleProxyImplementation that generates this ModuleProxyFactory
        /// </summary>
        ModuleProxyImplementation FactoryProxyType { get; }

        /// <summary>
        ///     Instantiate a Module Proxy according to the factory type.
        /// </summary>
        /// <param name="startupInfo">The ModuleStartupInfo object that will define the type of the ProxyModule.</param>
        /// <param name="host">The Module runtime.</param>
        /// <returns>Return an ModuleProxy object and depending of the ModuleStartupInfo type.</returns>
        IModuleProxyBase CreateInstance(ModuleStartupInfo startupInfo, IModuleRuntimeContext host);
    }
}
