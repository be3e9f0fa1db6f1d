namespace Intel.Alrovel.Server.Manifest
{
    public enum FeatureModuleType
    {
        /// <summary>
        /// Native and Html modules use their files and entry point.
        /// </summary>
        Native,
        Html,
        /// <summary>
        /// Only runs inside iframe using an url, no other files not entry points will be used,  
        /// </summary>
        HtmlUrlOnly
    }
}
