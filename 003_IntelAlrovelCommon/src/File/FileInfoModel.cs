using System.IO;

namespace Intel.Alrovel.Common.File
{
    /// <summary>
    ///     The file info model.
    /// </summary>
    public class FileInfoModel
    {
        /// <summary>
        ///     Gets or sets the name.
        /// </summary>
        /// <value>
        ///     The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        ///     Gets or sets the full path.
        /// </summary>
        /// <value>
        ///     The full path.
        /// </value>
        public string FullPath { get; set; }

        /// <summary>
        ///     Gets or sets the file stream.
        /// </summary>
        /// <value>
        ///     The file stream.
        /// </value>
        public FileStream FileStream { get; set; }

        /// <summary>
        ///     Gets or sets the base 64.
        /// </summary>
        /// <value>
        ///     The base 64.
        /// </value>
        public string Base64 { get; set; }
    }
}
