using System;

namespace Intel.Alrovel.Common.File
{
    /// <summary>
    /// The file result.
    /// </summary>
    public class FileResult
    {
        /// <summary>
        /// Gets or sets the file handle identifier.
        /// </summary>
        /// <value>
        /// The file handle identifier.
        /// </value>
        public Guid FileHandleId { get; set; }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        public EnumFileResult Result { get; set; }
    }
}
