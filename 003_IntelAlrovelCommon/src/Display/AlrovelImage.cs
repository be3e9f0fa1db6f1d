using System;

namespace Intel.Alrovel.Common.Display
{
    /// <summary>
    ///     Represents a AlrovelImage
    /// </summary>
    [Serializable]
    public class AlrovelImage
    {
        /// <summary>
        ///     Gets or sets the module identifier.
        /// </summary>
        /// <value>
        ///     The module identifier.
        /// </value>
        public Guid Id { get; set; }

        /// <summary>
        ///     Gets or sets the type of the data.
        /// </summary>
        /// <value>
        ///     The type of the data.
        /// </value>
        public AlrovelImageType DataType { get; set; }

        /// <summary>
        ///     Gets or sets the size.
        /// </summary>
        /// <value>
        ///     The size.
        /// </value>
        public AlrovelDisplayRect Size { get; set; }

        /// <summary>
        ///     Gets or sets the data.
        /// </summary>
        /// <value>
        ///     The data.
        /// </value>
        public byte[] Data { get; set; }
    }
}
