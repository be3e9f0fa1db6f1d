namespace Intel.Alrovel.Common.Module.Common
{
    /// <summary>
    /// Only Native is a compiled module; the two Html variants differ in whether local HTML files
    /// are shipped.
    /// </summary>
    public enum FeatureModuleType
    {
        /// <summary>
        /// The Feature module is a Native module
        /// </summary>
        Native,
        /// <summary>
        /// The Feature module is an HTML module with HTML files
        /// </summary>
        Html,
        /// <summary>
        /// The Feature module is an HTML module with urls to content 
        /// </summary>
        HtmlUrlOnly
    }
}
