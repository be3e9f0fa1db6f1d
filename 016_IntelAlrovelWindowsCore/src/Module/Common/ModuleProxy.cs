using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;
using System.Threading;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging;
using Intel.Alrovel.Windows.Core.Module.Utils;

namespace Intel.Alrovel.Windows.Core.Module.Common
{
    /// <summary>
    /// Runs the module in a module host process and reaches its ModuleLoader over .NET Remoting
    /// (IpcChannel). The host's exit, unless the proxy is disposed, is reported as a crash.
    /// </summary>
    public class ModuleProxy : ModuleProxyBase
    {
        /// <summary>
        /// The module host program, beside this assembly; it takes the host name, the module's
        /// assembly path and the address of this process's logger.
        /// </summary>
        public const string HostExecutable = "Intel.Alrovel.Windows.ModuleHost.exe";

        private Process _process;

        public ModuleProxy(ModuleStartupInfo startupInfo, IModuleRuntimeContext host) : base(startupInfo, host)
        {
        }

        public override bool StartProxy()
        {
            var hostName = NewHostName();

            // This side's channel lets the host call back into the runtime context it is handed, and
            // into this process's logger, which the host logs to.
            var port = "AlrovelCore." + Process.GetCurrentProcess().Id;
            IpcServices.RegisterChannel(port);
            RemotingServices.Marshal((MarshalByRefObject)LoggingManager.Instance, nameof(LoggingManager));

            // The host's ModuleLoader.SignalReady opens this event once its channel and object are
            // registered.
            using (var ready = new EventWaitHandle(false, EventResetMode.ManualReset, hostName + ".Ready"))
            {
                var hostPath = Path.Combine(Path.GetDirectoryName(typeof(ModuleProxy).Assembly.Location), HostExecutable);
                _process = new Process
                {
                    StartInfo = new ProcessStartInfo(hostPath, $"\"{hostName}\" \"{ModuleStartupInfo.FullAssemblyPath}\" ipc://{port}/{nameof(LoggingManager)}")
                    {
                        UseShellExecute = false
                    },
                    EnableRaisingEvents = true
                };
                _process.Exited += (sender, args) =>
                {
                    if (!IsDisposed) OnCrashedModule?.Invoke(this, EventArgs.Empty);
                };
                _process.Start();

                if (!ready.WaitOne(ReadyTimeout)) return false;
            }

            ModuleLoader = (ModuleLoader)Activator.GetObject(typeof(ModuleLoader), $"ipc://{hostName}/ModuleLoader");

            return LoadModule(ModuleProxyImplementation.Ipc);
        }

        public override void Dispose()
        {
            try
            {
                UnloadModule();
            }
            finally
            {
                if (_process != null)
                {
                    if (!_process.HasExited) _process.Kill();
                    _process.Dispose();
                    _process = null;
                }
            }
        }
    }
}
