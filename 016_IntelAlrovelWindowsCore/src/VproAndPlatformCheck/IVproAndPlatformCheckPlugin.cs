namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{

    /// <summary>
    /// Main vpro and platform check main plugin interface
    /// </summary>
    public interface IVproAndPlatformCheckPlugin
    {
        /// <summary>
        /// Id and descriptive fields stored in the plugin.
        /// </summary>
        IPluginInfo PluginInfo { get; }

        /// <summary>
        /// Checker used by IsValidSku to test corporation, product and other items.
        /// </summary>
        IChecker Checker { get; set; }

        /// <summary>
        /// To get the platform or processor generation and then check it and return true or false for a valid SKU 
        /// </summary>
        /// <param name="smBiosManager"></param>
        /// <returns>true or false</returns>
        bool IsValidSku(ISmBiosManager smBiosManager);
    }
}
