using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Intel.Alrovel.Common.Context.Hub;
using Intel.Alrovel.Common.Module.Credentials;
using Intel.Alrovel.Windows.Core.Context.Hub;

namespace Intel.Alrovel.Windows.Core.Credentials
{
    /// <summary>
    /// Loads credential module assemblies by file and creates their modules with the hub runtime
    /// context.
    /// </summary>
    internal class CredentialsModuleLoader
    {
        #region Private Properties
        private readonly IHubModuleRuntimeContext _hubRuntimeContext;
        #endregion

        #region Constructor

        public CredentialsModuleLoader(IHubModuleRuntimeContext hubRuntimeContext)
        {
            _hubRuntimeContext = hubRuntimeContext;
        }
        #endregion

        #region Public Methods
        public _Assembly LoadFile(string dllPath)
        {
            // The path is made absolute because Assembly.LoadFile needs an absolute path.
            Assembly modulesAssembly = Assembly.LoadFile(Path.GetFullPath(dllPath));
            return modulesAssembly;
        }

        /// <summary>
        /// Returns an instance of the first concrete type that can be assigned to
        /// CredentialsModuleBase, or null if the assembly has none. Each type gets the runtime
        /// context as its only constructor argument.
        /// </summary>
        public CredentialsModuleBase CreateBaseCredentialsModule(_Assembly assembly)
        {
            object[] args = {_hubRuntimeContext};
            CredentialsModuleBase credentialsModule = assembly.GetTypes()
                .Where(t => typeof(CredentialsModuleBase).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => (CredentialsModuleBase)assembly.CreateInstance(t.ToString(), true, BindingFlags.CreateInstance, null, args, null, null))
                .FirstOrDefault();
            return credentialsModule;
        }
        #endregion
    }
}
