using System;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Common;

namespace Intel.Alrovel.Common.Module.Common.ErrorHandling
{
    /// <summary>
    ///     This class is simple but uses a high power list of methods
    ///     to control problems and crashes in the innovation and all of their
    ///     modules.
    /// </summary>
    public class ModuleErrorHandlingService : MarshalByRefObjectBase
    {
        /// <summary>
        ///     Gets or sets OnClosingCrashedModuleHandler.
        /// </summary>
        /// <value>
        ///     The on closing crashed module handler.
        /// </value>
        public EventHandler<CrashingModuleEventArgs> OnClosingCrashedModuleHandler { get; set; }

        /// <summary>
        ///     Reports the error before closing the innovation process cause a crashing.
        /// </summary>
        /// <param name="crashedModuleInfo">This contains the whole module info of the crashing module</param>
        /// <param name="exceptionMessage">The error message and its exceptions.</param>
        public void ReportErrorBeforeClosing(
            ModuleInfo crashedModuleInfo, Exception exceptionMessage)
        {
            // Logging comes first so the crash is recorded even if the handler or UI cleanup below
            // throws.
            ModuleRuntimeContext.Instance.LogManager.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"),
                crashedModuleInfo.Name, "Module exception before closing", exceptionMessage);
            // OnClosingCrashedModuleHandler must be set before this runs; a null handler throws
            // and the UI deallocation below is skipped.
            OnClosingCrashedModuleHandler.Invoke(this,
                    new CrashingModuleEventArgs(crashedModuleInfo.Id, exceptionMessage));
            // UI cleanup runs last, after listeners have been told which module crashed.
            Context.ModuleRuntimeContext.Instance.DisplayManager.TryDeallocateUisOfModule(crashedModuleInfo.Id);
        }

        /// <summary>
        ///     Reports that some problem produces a crash in the process.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="source">The module that is crasheing.</param>
        /// <param name="context">The context of the process when the event is triggered.</param>
        public void ReportProcessExiting(string message, string source, ModuleRuntimeContext context)
        {
            // When the context has no log manager the message is dropped silently.
            context.LogManager?.LogMessage(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), LogLevel.Info, source, message);
        }


    }
}
