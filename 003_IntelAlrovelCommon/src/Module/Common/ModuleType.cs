namespace Intel.Alrovel.Common.Module.Common
{
    /// <summary>
    /// A module's type decides which base interface the host expects from it.
    /// </summary>
    public enum ModuleType
    {
        /// <summary>
        /// The module is a feature
        /// </summary>
        Feature,
        DotNet = Feature, // a feature module built as a .NET assembly
        /// <summary>
        /// The module is a background
        /// </summary>
        Background,
        // Each alias is placed so that ToString still gives its member's own name.
        Authentication = Credentials,
        /// <summary>
        /// The module is a credentials
        /// </summary>
        Credentials = 2,
        /// <summary>
        /// The module is a connecion
        /// </summary>
        Connection
    };
}
