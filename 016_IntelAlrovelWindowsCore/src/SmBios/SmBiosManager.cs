/*
 * Reads the raw SMBIOS firmware table through GetSystemFirmwareTable, splits it into its
 * structures and keeps them for lookup by type. GetSmBiosTables must run first. It clears the
 * list, asks for the needed size, copies the native buffer into a managed array and frees it. It
 * then calls GetNextTable repeatedly, each call parsing one structure and moving the shared index
 * past it. GetTablesByType then filters what was parsed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Intel.Alrovel.Windows.Core.VproAndPlatformCheck;

namespace Intel.Alrovel.Windows.Core.SmBios
{
    public class SmBiosManager : ISmBiosManager
    {
        private readonly List<ISmBiosTable> _tables = new List<ISmBiosTable>();

        public void GetSmBiosTables()
        {
            _tables.Clear();

            const int RsaSignature = 1381190978;

            //  Get required buffer size
            var bufferSize = NativeMethods.GetSystemFirmwareTable(RsaSignature, 0, IntPtr.Zero, 0);
            if (bufferSize > 0) //  Bios Support SmBios
            {
                //  Allocate buffer
                var pFirmwareTableBuffer = Marshal.AllocHGlobal(bufferSize);

                //  Get SM BIOS table
                NativeMethods.GetSystemFirmwareTable(RsaSignature, 0, pFirmwareTableBuffer, bufferSize);

                // Marshal it to managed C# code
                var buffer = new byte[bufferSize];
                Marshal.Copy(pFirmwareTableBuffer, buffer, 0, bufferSize);

                // The native memory is freed right after the copy, so all parsing below works on
                // the managed array.
                Marshal.FreeHGlobal(pFirmwareTableBuffer);

                var index = 8; //  SmBios first structure pointer

                // Convert each struct in buffer[] into a SMBIOS struct
                while (index < buffer.Length)
                {
                    // An exception from GetNextTable, such as a length that runs past the buffer,
                    // ends parsing but keeps every structure added before it.
                    try
                    {
                        var table = GetNextTable(ref buffer, ref index);
                        _tables.Add(table);
                        // Type 127 is the SMBIOS end-of-table structure, so any bytes after it are
                        // ignored.
                        if (table.Type == 127)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        //  Not to break all the structure
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// FindAll returns a new list, empty when no structure has that type or GetSmBiosTables has
        /// not run.
        /// </summary>
        public List<ISmBiosTable> GetTablesByType(byte type)
        {
            var tablesOfType = _tables.FindAll(x => x.Type == type);
            return tablesOfType;
        }

        /// <summary>
        /// Reads one structure starting at idx and leaves idx on the first byte of the next one.
        /// Len covers only the formatted part, header included, so FormattedData starts with the
        /// type byte.
        /// </summary>
        public ISmBiosTable GetNextTable(ref byte[] buffer, ref int idx)
        {
            ISmBiosTable table = new SmBiosTable();

            //  Header Setup
            table.Type = buffer[idx];
            table.Len = buffer[idx + 1];
            table.Handle = BitConverter.ToInt16(buffer, idx + 2);

            table.FormattedData = new byte[table.Len];
            Array.Copy(buffer, idx, table.FormattedData, 0, table.Len);

            //  String Area
            idx = idx + table.Len;
            // The string area is a run of zero-terminated strings closed by one more zero, each
            // byte becoming one char. For bytes A 0 B 0 0 the loop adds A and B and idx ends past
            // the last zero. For a structure with no strings, 0 0, it adds one empty string.
            do
            {
                var s = "";
                while (idx < buffer.Length && buffer[idx] != 0x00)
                {
                    s += ((char)buffer[idx]).ToString();
                    idx++;
                }
                table.strings.Add(s);
                idx++;
            } while (idx < buffer.Length && buffer[idx] != 0x00);

            idx++;

            return table;
        }
    }
}
