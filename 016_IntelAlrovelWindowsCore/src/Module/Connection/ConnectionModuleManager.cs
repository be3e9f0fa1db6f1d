/*
 * Module manager that takes its proxy factory from the constructor and its core runtime context
 * from the singleton, and reads no modules of its own. Modules reach it only through LoadModule
 * with a startup entry passed in.
 */
using System;
using System.Collections.ObjectModel;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.Module.Common;
using Intel.Alrovel.Windows.Core.Module.Utils;

namespace Intel.Alrovel.Windows.Core.Module.Connection
{
    public class ConnectionModuleManager : ModuleManagerBase
    {
        #region Properties

        public override IModuleProxyFactory ModuleProxyFactory { get; }
        public override ICoreRuntimeContext CoreRuntimeContext { get; } = Context.CoreRuntimeContext.Instance;

        #endregion

        #region Ctor
        public ConnectionModuleManager(Intel.Alrovel.Common.Context.IModuleRuntimeContext runtimeContext, IModuleProxyFactory moduleProxyFactory) : base(runtimeContext)
        {
            ModuleProxyFactory = moduleProxyFactory ?? throw new ArgumentNullException(nameof(moduleProxyFactory));
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns a new empty collection and leaves ModuleAssemblyInfo untouched.
        /// </summary>
        public override Collection<ModuleStartupInfo> ReadModules()
        {
            return new Collection<ModuleStartupInfo>();
        }
        #endregion
    }
}
