/*
 * Loads and vets platform-check plugins. It lists the DLLs in a folder, checks a file's signing
 * certificate against given thumbprints, and loads an assembly by absolute path. It then
 * instantiates the assembly's first type implementing IVproAndPlatformCheckPlugin with the runtime
 * context as constructor argument, and asks that plugin whether the SMBIOS data shows a supported
 * SKU. Each method stands alone, and the caller chooses the order.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.Utils;
using Intel.Alrovel.Windows.Core.VproAndPlatformCheck;

namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    public class PluginHandler : IPluginHandler
    {
        private ISmBiosManager manager;
        private CoreRuntimeContext _coreRuntimeContext;
        private readonly string _constClassName = typeof(PluginHandler).Name;

        public PluginHandler(ISmBiosManager manager, CoreRuntimeContext coreRuntimeContext)
        {
            this.manager = manager;
            _coreRuntimeContext = coreRuntimeContext;
        }

        public string[] GetAssemblyFullNames(string pluginsRootFolder)
        {
            // Returns full file paths from the top folder only, not assembly names.
            var loadedFiles = System.IO.Directory.GetFiles(pluginsRootFolder, "*.dll");
            return loadedFiles;
        }

        public bool IsIntelSigned(string fileName, Collection<string> lThumbprints)
        {
            bool isSigned;
                
            try
            {                    
                // Any exception is logged and counted as unsigned, so callers see a plain false.
                isSigned = SignatureValidation.IsCertificateValid(fileName, lThumbprints, out _);
            }
            catch (Exception e)
            {
                isSigned = false;
                _coreRuntimeContext.LogManager.LogException(_constClassName, "", e);
            }

            return isSigned;
        }

        public IVproAndPlatformCheckPlugin CreatePluginObject(_Assembly assembly)
        {
            // The context is passed to the plugin constructor, so a matching type needs a
            // constructor that accepts it.
            object[] args = {_coreRuntimeContext};
                
            // Takes the first matching type in GetTypes order and returns null when none matches.
            var pluginObj = assembly.GetTypes()
                .Where(t => typeof(IVproAndPlatformCheckPlugin).IsAssignableFrom(t))
                .Select(t => (IVproAndPlatformCheckPlugin) assembly.CreateInstance(t.ToString(), true, BindingFlags.CreateInstance, null, args, null, null))
                .FirstOrDefault();

            return pluginObj;
        }

        public void ValidateSku(IVproAndPlatformCheckPlugin plugin)
        {
            // A false result fails like the platform check plugin's own, which throws
            // SmBiosDataMissingException when no platform matches.
            if (!plugin.IsValidSku(manager))
            {
                throw new SmBiosDataMissingException("The plugin reported an unsupported SKU.");
            }
        }

        public _Assembly LoadFile(string dllPath)
        {
            // Assembly.LoadFile rejects relative paths, hence the GetFullPath call first.
            return Assembly.LoadFile(System.IO.Path.GetFullPath(dllPath));
        }
    }
}
