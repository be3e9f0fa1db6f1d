using System.Collections.Generic;

namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    /// <summary>
    /// Receive system data for platform check and vpro
    /// </summary>
    public interface ISmBiosManager
    {
        /// <summary>
        /// Loads the SMBIOS tables once so later lookups can read them.
        /// </summary>
        void GetSmBiosTables();
        /// <summary>
        /// Returns every loaded table of the given type.
        /// </summary>
        List<ISmBiosTable> GetTablesByType(byte type);
        /// <summary>
        /// Both arguments are passed by ref, so the buffer and position can move forward as each
        /// table is read.
        /// </summary>
        ISmBiosTable GetNextTable(ref byte[] buffer, ref int idx);
    }
}
