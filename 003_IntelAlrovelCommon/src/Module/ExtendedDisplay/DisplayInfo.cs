namespace Intel.Alrovel.Common.Module.ExtendedDisplay
{
    /// <summary>
    /// Represents a DisplayInfo
    /// </summary>
    public class DisplayInfo
    {
        /// <summary>
        /// Gets or sets X.
        /// </summary>
        /// <value>
        /// The x.
        /// </value>
        public int X { get; set; }

        /// <summary>
        /// Gets or sets Y.
        /// </summary>
        /// <value>
        /// The y.
        /// </value>
        public int Y { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public string DisplayName { get; set; }
    }
}
