using System;

namespace Intel.Alrovel.Windows.Core.Module.Common
{
    /// <summary>
    /// Error handler interface for modules.
    /// </summary>
    public interface IModuleErrorHandler
    {
        /// <summary>
        /// Obtain the error that was reported by a module.
        /// </summary>
        /// <param name="moduleId">The module that reported teh error.</param>
        /// <param name="ex">The exception triggered by the module.</param>
        void ReportError(Guid moduleId, Exception ex);
    }
}
