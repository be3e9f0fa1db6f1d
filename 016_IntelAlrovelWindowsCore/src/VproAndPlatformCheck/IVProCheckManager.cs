namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    /// <summary>
    /// Vpro check manager interface
    /// </summary>
    public interface IVProCheckManager
    {
        /// <summary>
        /// Returns the result of the last vPro check run.
        /// </summary>
        ICheckResult GetResult();
        void DoVproCheck(IPluginHandler pluginHandler);
    }
}
