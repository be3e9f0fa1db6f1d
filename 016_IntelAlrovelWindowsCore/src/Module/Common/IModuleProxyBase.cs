using System;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Module.Common;

namespace Intel.Alrovel.Windows.Core.Module.Common
{
    /// <summary>
    ///     Module Proxy Base Interface
    /// </summary>
    public interface IModuleProxyBase : IDisposable
    {
        /// <summary>
        ///     Gets the Module Startup Information.
        /// </summary>
        ModuleStartupInfo ModuleStartupInfo { get; }

        /// <summary>
        ///     Gets the Module runtime context.
        /// </summary>
        IModuleRuntimeContext ModuleRuntimeContext { get; }

        /// <summary>
        ///     Gets or sets the module loader instance.
        /// </summary>
        ModuleLoader ModuleLoader { get; set; }

        /// <summary>
        ///     Gets the module copy information
        /// </summary>
        ModuleInfo ModuleInfoCopy { get; }

        /// <summary>
        /// Gets or sets event crashed
        /// </summary>
        EventHandler OnCrashedModule { get; set; }

        /// <summary>
        /// Gets or sets a boolean that is true when the module proxy is going to be disposed 
        /// </summary>
        bool IsDisposed {get;set;}

        /// <summary>
        ///     Create and instantiate the Module and his dependencies inside the Domain App.
        ///     If Hub, project the remote module locally.
        ///     Else Load the local module on this App Domain.
        /// </summary>
        /// <returns>Return true if the module was loaded correctly, otherwise false.</returns>
        bool StartProxy();

        /// <summary>
        /// Gets the Module Loader.
        /// </summary>
        /// <returns>Returns the Module Loader component configured.</returns>
        IModuleLoader GetModuleLoader();
    }
}
