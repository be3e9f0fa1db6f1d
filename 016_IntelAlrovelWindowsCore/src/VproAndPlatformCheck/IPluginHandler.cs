using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    /// <summary>
    /// Handles the platform check and vpro plugin assemblies for both plugin systems. 
    /// </summary>
    public interface IPluginHandler
    {
        /// <summary>
        /// Assemblies are looked up under the given plugins root folder.
        /// </summary>
        string[] GetAssemblyFullNames(string pluginsRootFolder);
        /// <summary>
        /// The signature is checked against the given list of thumbprints.
        /// </summary>
        bool IsIntelSigned(string fileName, Collection<string> lThumbprints);
        /// <summary>
        /// Builds a plugin instance from a loaded assembly.
        /// </summary>
        IVproAndPlatformCheckPlugin CreatePluginObject(_Assembly assembly);
        void ValidateSku(IVproAndPlatformCheckPlugin plugin);
        /// <summary>
        /// Loads an assembly from the given path.
        /// </summary>
        _Assembly LoadFile(string dllPath);
    }
}
