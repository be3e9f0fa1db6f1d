using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Intel.Alrovel.Common.Context.Hub;
using Intel.Alrovel.Common.Module.Background;

namespace Intel.Alrovel.Windows.Core.Display.Hub.Background
{
    /// <summary>
    /// Defines the <see cref="BackgroundModuleLoader" />.
    /// </summary>
    public class BackgroundModuleLoader
    {
        #region Properties
        /// <summary>
        /// Passed as the single constructor argument to every plug-in background module created
        /// here.
        /// </summary>
        private readonly IHubModuleRuntimeContext _hubRuntimeContext;
        #endregion Properties

        public BackgroundModuleLoader(IHubModuleRuntimeContext hubRuntimeContext)
        {
            _hubRuntimeContext = hubRuntimeContext;
        }

        /// <summary>
        /// Gets the assembly full names.
        /// </summary>
        /// <param name="customBackgroundsRootFolder">The custom backgrounds root folder.</param>
        /// <returns>Array of strings.</returns>
        public string[] GetAssemblyFullNames(string customBackgroundsRootFolder)
        {
            // Scans only the top level of the folder and returns full file paths, not assembly
            // names. A missing folder throws DirectoryNotFoundException.
            var dllFileInCustomModulesFolder = Directory.GetFiles(customBackgroundsRootFolder, "*.dll");
            return dllFileInCustomModulesFolder;
        }

        /// <summary>
        /// Loads the file.
        /// </summary>
        /// <param name="dllPath">The DLL path.</param>
        /// <returns>Assembly.</returns>
        public _Assembly LoadFile(string dllPath)
        {
            // LoadFile needs an absolute path, so relative paths are resolved against the current
            // directory first. The same path loads only once per application domain.
            var dllAssembly = Assembly.LoadFile(Path.GetFullPath(dllPath));
            return dllAssembly;
        }

        /// <summary>
        /// Creates the base background module.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns>BackgroundModuleBase.</returns>
        public BackgroundModuleBase CreateBaseBackgroundModule(_Assembly assembly)
        {
            // Every candidate type must expose a constructor taking one argument compatible with
            // the hub runtime context.
            object[] args = { _hubRuntimeContext };

            // Search all the Assembly's types for a type that derives from BackgroundModuleBase
            return assembly.GetTypes()
                .Where(t => typeof(BackgroundModuleBase)
                .IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => (BackgroundModuleBase)assembly
                .CreateInstance(t.ToString(), true, BindingFlags.CreateInstance, null, args, null, null)).FirstOrDefault();
        }
    }
}
