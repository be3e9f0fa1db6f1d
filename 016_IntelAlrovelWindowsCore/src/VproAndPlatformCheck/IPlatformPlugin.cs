namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    /// <summary>
    /// Platform check plugin interface
    /// </summary>
    public interface IPlatformPlugin
    {
        IPluginInfo PluginInfo { get; }

        IChecker PlatformChecker { get; set; }

        /// <summary>
        /// Returns nothing, unlike the vPro and platform plugin's IsValidSku, which returns a bool.
        /// </summary>
        void IsValidSku(ISmBiosManager smBiosManager);
    }
}
