using System.Collections.Generic;

namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    public interface ISmBiosTable
    {
        /// <summary>
        /// Text strings that belong to this table.
        /// </summary>
        List<string> strings { get; set; }
        byte Type { get; set; }
        /// <summary>
        /// Length of the table's formatted part.
        /// </summary>
        byte Len { get; set; }
        short Handle { get; set; }
        /// <summary>
        /// Raw bytes of the table's formatted part.
        /// </summary>
        byte[] FormattedData { get; set;}

        /// <summary>
        /// Override get with strings contents and handle.
        /// </summary>
        /// <returns>Complete bytes content</returns>
        string ToString();
    }
}
