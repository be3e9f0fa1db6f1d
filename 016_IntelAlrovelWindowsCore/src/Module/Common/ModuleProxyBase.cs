using System;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Module.Common;

namespace Intel.Alrovel.Windows.Core.Module.Common
{
    /// <summary>
    /// What every module proxy holds: the module it was created for and the runtime context it
    /// hands the module. The proxies (ModuleProxy, ModuleProxyLocal, ProxylessModule) load and
    /// run the module; ModuleManagerBase knows a crashed proxy by this type.
    /// </summary>
    public abstract class ModuleProxyBase : IModuleProxyBase
    {
        protected ModuleProxyBase(ModuleStartupInfo startupInfo, IModuleRuntimeContext host)
        {
            ModuleStartupInfo = startupInfo ?? throw new ArgumentNullException(nameof(startupInfo));
            ModuleRuntimeContext = host ?? throw new ArgumentNullException(nameof(host));
        }

        public ModuleStartupInfo ModuleStartupInfo { get; }

        public IModuleRuntimeContext ModuleRuntimeContext { get; }

        public ModuleLoader ModuleLoader { get; set; }

        public ModuleInfo ModuleInfoCopy { get; protected set; }

        public EventHandler OnCrashedModule { get; set; }

        public bool IsDisposed { get; set; }

        public abstract bool StartProxy();

        public abstract IModuleLoader GetModuleLoader();

        public abstract void Dispose();
    }
}
