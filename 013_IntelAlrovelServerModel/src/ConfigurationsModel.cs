namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    ///     Model for versions
    /// </summary>
    public class ConfigurationsModel
    {
        /// <summary>
        ///     Gets or sets the name of the version.
        /// </summary>
        public string VersionId { get; set; }

        /// <summary>
        ///     Gets or sets the name of the version.
        /// </summary>
        public string VersionName { get; set; }

        /// <summary>
        ///     Gets or sets the Modules.
        /// </summary>
        public string Modules { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is hub.
        /// </summary>
        public int IsHub { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is Active.
        /// </summary>
        public bool InUse { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is Inherited.
        /// </summary>
        public bool IsInherit { get; set; }
    }
}
