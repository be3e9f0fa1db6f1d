/*
 * Holds one parsed SMBIOS structure, filled by SmBiosManager: its header fields, its formatted
 * bytes including the header, and the strings that follow it.
 */
using System.Collections.Generic;
using Intel.Alrovel.Windows.Core.VproAndPlatformCheck;

namespace Intel.Alrovel.Windows.Core.SmBios
{
    public class SmBiosTable : ISmBiosTable
    {
        public SmBiosTable()
		{
			strings = new List<string>();
		}

        public List<string> strings { get; set; }

        public byte Type { get; set; }

        public byte Len { get; set; }

        public short Handle { get; set; }

        public byte[] FormattedData { get; set; }

        /// <summary>
        /// Writes a readable dump: each formatted byte on its own line with its hex offset, so
        /// offset 00 is the type byte, then the strings numbered from 1. FormattedData must be set,
        /// or the foreach throws.
        /// </summary>
        public override string ToString()
        {
            var result = "";
            result += "Type " + Type.ToString() + "\r\n";
            var ii = 0;
            foreach (var b in FormattedData)
            {
                result += " " + "0x" + ii.ToString("X2") + ":" + b.ToString("X2") + "\r\n";
                ii++;
            }
            ii = 0;
            foreach (var s in strings)
            {
                ii++;
                result += "string" + ii.ToString() + ": " + s + "\r\n";
            }
            return result;
        }
    }

}
