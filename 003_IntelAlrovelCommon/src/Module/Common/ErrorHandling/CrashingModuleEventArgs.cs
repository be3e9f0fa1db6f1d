using System;

namespace Intel.Alrovel.Common.Module.Common.ErrorHandling
{
    /// <summary>
    ///     This event is triggered when errors are produced in some module.
    ///     It will contains the error message and the id of the crashing.
    /// </summary>
    public class CrashingModuleEventArgs : EventArgs
    {
        /// <summary>
        ///     This class represents the event arguments for the event
        ///     "CrashingModuleEventArgs"
        /// </summary>
        /// <param name="moduleId">The unique indetifier of the crashing module</param>
        /// <param name="crashingReason">The message error is ongoing to happen</param>
        public CrashingModuleEventArgs(Guid moduleId, Exception crashingReason)
        {
            // Both values are stored as given; no check is made that the id is non-empty or that
            // the exception is non-null.
            ModuleId = moduleId;
            CrashingException = crashingReason;
        }

        /// <summary>
        ///     This is the Id of the module that is crashing.
        /// </summary>
        public Guid ModuleId { get; set; }

        /// <summary>
        ///     This is the exeption that cause the crashing.
        /// </summary>
        public Exception CrashingException { get; set; }
    }
}
