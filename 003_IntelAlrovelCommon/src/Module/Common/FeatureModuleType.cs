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
        Standard = Native,
        /// <summary>
        /// The Feature module is an HTML module with HTML files
        /// </summary>
        Html,
        Embedded = Html, // its HTML content is shown as is
        /// <summary>
        /// The Feature module is an HTML module with urls to content 
        /// </summary>
        HtmlUrlOnly,
        /// <summary>
        /// No type was given; such a module is not loaded.
        /// </summary>
        Undefined
    }
}
