/*
 * Runs a plugin assembly inside its own process, which another process reaches over .NET Remoting.
 * StartPluginLoader opens the IPC channel, publishes this loader, hooks assembly resolution, sets
 * a named event that the other process waits on, and then blocks in the dispatcher loop. The
 * remote side then calls LoadModule to build a module from the assembly and GetModule to fetch it.
 * The dispatcher captured at start is handed to the module as its UI dispatcher.
 */
using System;
using System.IO;
using System.Runtime.Remoting;
using System.Threading;
using System.Windows.Threading;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.Module.Utils;
using Application = System.Windows.Application;

namespace Intel.Alrovel.Windows.Core.Module.Common
{
    public class ModuleLoader : Intel.Alrovel.Common.Module.Common.MarshalByRefObjectBase, IModuleLoader, IDisposable
    {
        #region Private Variables

        private readonly string _processName;
        private readonly string _assemblyPath;

        /// <summary>
        /// Set by StartPluginLoader on the loader's own thread, or taken from the WPF application
        /// in LoadModule when that never ran.
        /// </summary>
        private Dispatcher _dispatcher;
        private readonly ILoggingManager _loggingManager;

        #endregion

        #region Public Properties

        public ModuleBase Module { get; set; }

        #endregion

        #region Ctor

        public ModuleLoader(string processName, string assemblyPath, ILoggingManager loggingManager)
        {
            _processName = processName;
            _assemblyPath = assemblyPath;
            _loggingManager = loggingManager;
        }

        #endregion

        #region Dispose
        /// <inheritdoc/>
        public void Dispose()
        {
        }
        #endregion

        #region Api
        public void StartPluginLoader()
        {
            // Captured before Dispatcher.Run, because remoting calls such as LoadModule arrive on
            // other threads, where CurrentDispatcher would return a different dispatcher.
            _dispatcher = Dispatcher.CurrentDispatcher;
            IpcServices.RegisterChannel(_processName);
            RegisterObject();
            var currentModule = AppDomain.CurrentDomain;
            currentModule.UnhandledException += CurrentModule_UnhandledException;
            (new AssemblyResolver()).Setup();
            // Signals only after the channel and object are registered, so the waiting process can
            // connect as soon as it wakes; OpenExisting throws if that process never created the
            // event.
            SignalReady();

            Dispatcher.Run(); // infinite loop blocking the thread until the dispatcher shutsdown
        }

        public bool LoadModule(IModuleRuntimeContext host)
        {
            try
            {
                // Covers LoadModule being called in-process on a host that never went through
                // StartPluginLoader.
                if (_dispatcher == null) _dispatcher = ApplicationDispatcher();

                _dispatcher.ShutdownStarted += _dispatcher_ShutdownStarted;

                // LoadFile requires an absolute path, so a relative _assemblyPath is resolved
                // against the current directory first.
                var assembly = System.Reflection.Assembly.LoadFile(Path.GetFullPath(_assemblyPath));
                foreach (var type in assembly.GetTypes())
                {
                    if (typeof(ModuleBase).IsAssignableFrom(type) && !type.IsAbstract)
                    {
                        // The host is passed as the only constructor argument, so each module type
                        // needs a public constructor that takes it.
                        Module = assembly.CreateInstance(type.ToString(), false,
                           System.Reflection.BindingFlags.CreateInstance, null, new object[] { host }, null, null) as ModuleBase;

                        // A type that yields no manifest is passed over and the scan goes on to
                        // the next type.
                        if (Module?.ModuleManifest != null)
                        {
                            // The module's MinimumAlrovelVersion must not exceed the host's version,
                            // otherwise it is skipped with a log entry.
                            if (Module.ModuleManifest.MinimumAlrovelVersion <= host.MinimumAlrovelVersion)
                            {
                                Module.CurrentUiDispatcher = _dispatcher;
                                Module.ModuleProxyImplementation = ModuleProxyImplementation.EntryPoint;

                                return true;
                            }
                            _loggingManager.LogMessage(LogLevel.Debug, GetType().Name,
                                "At LoadModule, module " + Module.ModuleInfo?.Name + " will not be loaded:" +
                                $"{Environment.NewLine}Module {nameof(Module.ModuleManifest.MinimumAlrovelVersion)} is {Module.ModuleManifest.MinimumAlrovelVersion}." +
                                $"{Environment.NewLine}Hub core version {host.MinimumAlrovelVersion} is smaller.");
                        }
                    }
                }

                // Reached when no concrete ModuleBase type passes the manifest and version checks.
                return false;
            }
            catch (Exception e)
            {
                _loggingManager.LogException(GetType().Name, "At LoadModule", e);
                Console.WriteLine(e);
                // Rethrows after logging, so the caller, including one across the remoting
                // boundary, still receives the failure.
                throw;
            }
        }

        #endregion

        #region Private Methods

        private void _dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
        }

        #endregion

        private void CurrentModule_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
        }


        // Apart from LoadModule, so that LoadModule compiles where WPF's Application is absent (Mono).
        private static Dispatcher ApplicationDispatcher() => Application.Current.Dispatcher;

        private void RegisterObject()
        {
            // Publishes this instance under the URI "ModuleLoader" on the channel opened in
            // StartPluginLoader.
            RemotingServices.Marshal(this, "ModuleLoader", typeof(ModuleLoader));
        }


        private void SignalReady()
        {
            // For a process name "Host", the event opened is "Host.Ready".
            var readyEventName = _processName + ".Ready";
            var readyEvent = EventWaitHandle.OpenExisting(readyEventName);
            readyEvent.Set();
        }

        /// <summary>
        /// Returns null until LoadModule has assigned a module.
        /// </summary>
        public ModuleBase GetModule()
        {
            return Module;
        }
    }
}
