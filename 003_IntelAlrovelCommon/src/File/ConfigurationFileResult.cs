using System.Collections.Generic;
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Common.File
{
    /// <summary>
    /// The file configuration result.
    /// </summary>
    public class ConfigurationFileResult
    {
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        public EnumFileResult Result { get; set; }

        /// <summary>
        /// Gets or sets the properties.
        /// </summary>
        /// <value>
        /// The properties.
        /// </value>
        public List<KeyValuePair> Properties { get; set; }
    }
}
