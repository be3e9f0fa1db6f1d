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
        /// <summary>
        /// The module is a background
        /// </summary>
        Background,
        /// <summary>
        /// The module is a credentials
        /// </summary>
        Credentials,
        /// <summary>
        /// The module is a connecion
        /// </summary>
        Connection
    };
}
