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

        public IModuleLoader GetModuleLoader() => ModuleLoader;

        public abstract void Dispose();

        /// <summary>
        /// How long a proxy waits for its host to set the named event processName.Ready.
        /// </summary>
        protected static readonly TimeSpan ReadyTimeout = TimeSpan.FromSeconds(30);

        private bool _moduleLoaded;

        /// <summary>
        /// A name for the module's host, used as its IPC port and for its ready event.
        /// </summary>
        protected static string NewHostName() => "AlrovelModule." + Guid.NewGuid().ToString("N");

        /// <summary>
        /// Has ModuleLoader create the module with the host context, then keeps a local copy of its
        /// info, which stays readable after the module's host is gone.
        /// </summary>
        protected bool LoadModule(ModuleProxyImplementation implementation)
        {
            if (!ModuleLoader.LoadModule(ModuleRuntimeContext)) return false;
            _moduleLoaded = true;

            var module = ModuleLoader.Module;
            module.ModuleProxyImplementation = implementation;
            var info = module.ModuleInfo;
            if (info != null)
            {
                ModuleInfoCopy = new ModuleInfo
                {
                    ModuleType = info.ModuleType,
                    Id = info.Id,
                    Name = info.Name,
                    Description = info.Description,
                    Copyright = info.Copyright,
                    Vendor = info.Vendor,
                    Version = info.Version,
                    SupportedPlatforms = info.SupportedPlatforms
                };
            }

            return true;
        }

        /// <summary>
        /// Marks the proxy disposed, so its host going away is no crash, and unloads a loaded module.
        /// </summary>
        protected void UnloadModule()
        {
            IsDisposed = true;
            if (_moduleLoaded) ModuleLoader.Module.Unload();
        }
    }
}
