using System;
using System.Reflection;
using System.Threading;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Common;

namespace Intel.Alrovel.Windows.Core.Module.Common
{
    /// <summary>
    /// Runs the module in its own application domain of this process: the ModuleLoader is created
    /// there and runs its plugin loader on a thread of its own, as it does in a module host process.
    /// </summary>
    public class ModuleProxyLocal : ModuleProxyBase
    {
        private AppDomain _domain;

        public ModuleProxyLocal(ModuleStartupInfo startupInfo, IModuleRuntimeContext host) : base(startupInfo, host)
        {
        }

        public override bool StartProxy()
        {
            var hostName = NewHostName();

            // ModuleLoader.SignalReady opens this event once its channel and object are registered.
            using (var ready = new EventWaitHandle(false, EventResetMode.ManualReset, hostName + ".Ready"))
            {
                _domain = AppDomain.CreateDomain(hostName, null, new AppDomainSetup
                {
                    ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                    ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile
                });
                var loader = (ModuleLoader)_domain.CreateInstanceAndUnwrap(typeof(ModuleLoader).Assembly.FullName,
                    typeof(ModuleLoader).FullName, false, BindingFlags.Default, null,
                    new object[] { hostName, ModuleStartupInfo.FullAssemblyPath, new HostLog(ModuleRuntimeContext.LogManager) },
                    null, null);
                ModuleLoader = loader;

                var thread = new Thread(() =>
                {
                    try
                    {
                        loader.StartPluginLoader();
                    }
                    catch (Exception e)
                    {
                        if (!IsDisposed)
                            ModuleRuntimeContext.LogManager?.LogException(HostLog.CoreId, GetType().Name, "At StartPluginLoader", e);
                    }

                    // The loader's dispatcher only ends with its domain; anything else is a crash.
                    if (!IsDisposed) OnCrashedModule?.Invoke(this, EventArgs.Empty);
                }) { IsBackground = true, Name = hostName };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();

                if (!ready.WaitOne(ReadyTimeout)) return false;
            }

            return LoadModule(ModuleProxyImplementation.Local);
        }

        public override void Dispose()
        {
            try
            {
                UnloadModule();
            }
            finally
            {
                if (_domain != null) AppDomain.Unload(_domain);
                _domain = null;
            }
        }

        /// <summary>
        /// The loader's log: the host context's module log, under the core's own module id.
        /// </summary>
        private class HostLog : MarshalByRefObjectBase, ILoggingManager
        {
            public static readonly Guid CoreId = new Guid(Const.CommonModule);
            private readonly IModuleLoggingManager _log;

            public HostLog(IModuleLoggingManager log)
            {
                _log = log;
            }

            public void LogMessage(LogLevel severity, string source, string message, DateTime timestamp) =>
                _log?.LogMessage(CoreId, severity, source, message, timestamp);

            public void LogMessage(LogLevel severity, string source, string message) =>
                _log?.LogMessage(CoreId, severity, source, message);

            public void LogException(string source, string message, Exception ex) =>
                _log?.LogException(CoreId, source, message, ex);
        }
    }
}
