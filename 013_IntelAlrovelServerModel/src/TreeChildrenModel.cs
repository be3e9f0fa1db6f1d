namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    ///     Model that represents the Tree Structure
    /// </summary>
    public class TreeChildrenModel
    {
        /// <summary>
        ///     Gets or sets the Id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        ///     Gets or sets the Name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///     Gets or sets the NodeId.
        /// </summary>
        public string NodeId { get; set; }

        /// <summary>
        ///     Gets or sets the ParentId.
        /// </summary>
        public string ParentId { get; set; }

        /// <summary>
        ///     Gets or sets the Type.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        ///     Gets or sets the IsHub.
        /// </summary>
        public int IsHub { get; set; }

        /// <summary>
        ///     Gets or sets the NodeName.
        /// </summary>
        public string NodeName { get; set; }

        /// <summary>
        ///     Gets or sets the Level.
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        ///     Gets or sets the Version Id.
        /// </summary>
        public string VersionId { get; set; }

        /// <summary>
        ///     Gets or sets the NumberOfDevices.
        /// </summary>
        public int NumberOfDevices { get; set; }


        /// <summary>
        ///     Gets or sets the orgUnit name.
        /// </summary>
        public string OrgunitName { get; set; }

        /// <summary>
        /// Gets or sets the Version Name.
        /// </summary>
        public string VersionName { get; set; }
    }
}
