using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Windows;
using System.Windows.Threading;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Server.Manifest;

namespace Intel.Alrovel.Common.Module.Common
{
    /// <summary>
    ///     Represents a ModuleBase
    /// </summary>
    /// <seealso cref="MarshalByRefObject" />
    /// <seealso cref="IModuleBase" />
    public abstract class ModuleBase : MarshalByRefObjectBase, IModuleBase
    {

        /// <summary>
        ///     Initializes a new instance of the <see cref="ModuleBase" /> class.
        /// </summary>
        /// <param name="runtimeContext">The runtime context.</param>
        protected ModuleBase(IModuleRuntimeContext runtimeContext)
        {
            // Derived hub and client bases keep their own typed RuntimeContext properties, which
            // hide this one.
            RuntimeContext = runtimeContext;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ModuleBase" /> class.
        /// </summary>
        protected ModuleBase()
        {
            // Parameterless constructor for MarshalByRefObjectBase
        }

        /// <summary>
        /// Gets the module proxy implementation.
        /// </summary>
        /// <value>
        /// The module proxy implementation.
        /// </value>
        public ModuleProxyImplementation ModuleProxyImplementation { get; set; }

        /// <summary>
        /// Gets the module image.
        /// </summary>
        /// <value>
        /// The module image.
        /// </value>
        public AlrovelImage ModuleImage { get; protected set; }

        /// <summary>
        /// Gets the current UI dispatcher.
        /// </summary>
        public abstract Dispatcher CurrentUiDispatcher { get; set; }

        /// <summary>
        ///     Gets IModuleRuntimeContext
        /// </summary>
        /// <value>
        ///     IModuleRuntimeContext
        /// </value>
        public IModuleRuntimeContext RuntimeContext { get; set; }

        /// <summary>
        /// Checks if the display will be able to sleep before executing it.
        /// </summary>
        /// <returns>Bool method return true or false if the display can sleep.</returns>
        public abstract bool OkToSleepDisplay();

        /// <summary>
        /// A filter for the module visibility.
        /// </summary>
        public abstract ModuleManifest ModuleManifest { get; }

        /// <summary>
        /// The method contains data related to the module.
        /// </summary>
        public abstract ModuleInfo ModuleInfo { get; }

        /// <summary>
        /// Load all the features of the module.
        /// </summary>
        public abstract void Load();

        /// <summary>
        /// Unload all the features of the module.
        /// </summary>
        public abstract void Unload();

        /// <summary>
        /// It Creates the Contract according to a given plugin user interface.
        /// </summary>
        /// <param name="pluginUi">Give as an input parameter a user interface element.</param>
        /// <returns>Returns a Marshal Native Handle Contract object based on a FrameworkElement.</returns>
        protected MarshalNativeHandleContract CreateContract(FrameworkElement pluginUi)
        {
            // Each call builds a new adapter and wrapper, so callers should keep the returned
            // contract rather than call this repeatedly for the same element.
            MarshalNativeHandleContract contract = null;

            // CurrentUiDispatcher must be set before this is called; Invoke runs synchronously on
            // the UI thread because WPF elements can only be adapted there.
            CurrentUiDispatcher.Invoke(delegate
                {
                    var nativeHandleContract = FrameworkElementAdapters.ViewToContractAdapter(pluginUi);
                    contract = new MarshalNativeHandleContract(nativeHandleContract);
                }
            );

            return contract;
        }
    }
}
