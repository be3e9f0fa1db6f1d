/*
 * Runs a platform check through a plugin handler and exposes its result.
 */
namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    public interface IPlatformCheckManager
    {
        ICheckResult GetResult();
        void DoPlatformCheck(IPluginHandler pluginHandler);
    }
}
