/*
 * Logs on behalf of the core module. Each call validates its arguments and forwards them, together
 * with the fixed core module id, to an IModuleLoggingManager. A lazily created, lock-guarded
 * shared instance takes its core module id from the runtime context and its forwarding target from
 * the current logging pipeline. When the process command line contains a /debug argument, the
 * constructor also opens a DebugView. That view mirrors the messages logged with an explicit
 * timestamp.
 */
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Logging;
using System;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    public class LoggingManager : MarshalByRefObjectBase, ILoggingManager
    {
        private readonly IModuleLoggingManager _baseLoggingManager;
        private readonly DebugView _view;
        private readonly Guid _coreModuleId;
        /// <summary>
        /// Static lock so that concurrent first reads of Instance create only one manager.
        /// </summary>
        private static readonly object Sync = new object();
        private static ILoggingManager _instance;

        /// <summary>
        /// The host logger of this process: its core module id over the process's logging
        /// pipeline.
        /// </summary>
        public static ILoggingManager Instance
        {
            get
            {
                lock (Sync)
                {
                    // Created on the first read; later reads return that same object, and the
                    // pipeline is not looked up again.
                    return _instance ?? (_instance = new LoggingManager(
                               CoreRuntimeContextAdapterProvider.ForCurrentApplication().GetCoreModuleId(),
                               LoggingPipeline.Current.ModuleLoggingManager));
                }
            }
        }

        public LoggingManager(Guid coreModuleId, IModuleLoggingManager baseLoggingManager)
        {
            // Guid.Empty is rejected because every forwarded message is tagged with this id.
            if (!(coreModuleId != Guid.Empty)) throw new ArgumentException(nameof(coreModuleId));
            _coreModuleId = coreModuleId;
            _baseLoggingManager = baseLoggingManager ?? throw new ArgumentNullException(nameof(baseLoggingManager));

            var args = Environment.GetCommandLineArgs();
            foreach (var arg in args)
            {
                // The match ignores case, so /debug and /Debug also open the view. A repeated
                // argument opens another view, and only the last one is kept in _view.
                if (arg.ToUpper() == "/DEBUG")
                {
                    _view = new DebugView();
                    _view.Show();
                }
            }
        }

        public void LogMessage(LogLevel severity, string source, string message)
        {
            if (string.IsNullOrWhiteSpace(source))
            {
                throw new ArgumentException(nameof(source));
            }

            if (string.IsNullOrWhiteSpace(message))
            {
                throw new ArgumentException(nameof(message));
            }

            // Unlike the timestamped overload, this one does not write to the debug view.
            _baseLoggingManager.LogMessage(_coreModuleId, severity, source, message);
        }

        public void LogMessage(LogLevel severity, string source, string message, DateTime timestamp)
        {
            if (string.IsNullOrWhiteSpace(source))
            {
                throw new ArgumentException(nameof(source));
            }

            if (string.IsNullOrWhiteSpace(message))
            {
                throw new ArgumentException(nameof(message));
            }

            _baseLoggingManager.LogMessage(_coreModuleId, severity, source, message, timestamp);
            // Mirrors to the debug view only when one was opened at construction.
            _view?.AddLog(severity, source, message, timestamp);
        }

        public void LogException(string source, string message, Exception ex)
        {
            if (string.IsNullOrWhiteSpace(source))
            {
                throw new ArgumentException(nameof(source));
            }

            if (string.IsNullOrWhiteSpace(message))
            {
                throw new ArgumentException(nameof(message));
            }

            if (ex == null)
            {
                throw new ArgumentNullException(nameof(ex));
            }

            // Exceptions are forwarded but not mirrored to the debug view.
            _baseLoggingManager.LogException(_coreModuleId, source, message, ex);
        }
    }
}
