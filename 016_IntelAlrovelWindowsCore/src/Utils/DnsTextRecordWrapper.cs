/*
 * Queries DNS TXT records through the Windows DnsQuery_W API and converts the native record list
 * into managed DnsTxtRecord objects. GetTxtRecords bypasses the resolver cache, walks the list
 * through each record's pNext pointer, and reads the string pointers that follow each TXT header.
 * It frees the list in a finally block whether the walk ends or fails.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace Intel.Alrovel.Windows.Core.Utils
{
    public class DnsTextRecordWrapper : IDnsTextRecordWrapper
    {
        /// <summary>
        /// Only DNS_QUERY_BYPASS_CACHE is used from these flags, so lookups never answer from the
        /// resolver cache.
        /// </summary>
        private enum QueryOptions
        {
            DNS_QUERY_ACCEPT_TRUNCATED_RESPONSE = 1,
            DNS_QUERY_BYPASS_CACHE = 8,
            DNS_QUERY_DONT_RESET_TTL_VALUES = 1048576,
            DNS_QUERY_NO_HOSTS_FILE = 64,
            DNS_QUERY_NO_LOCAL_NAME = 32,
            DNS_QUERY_NO_NETBT = 128,
            DNS_QUERY_NO_RECURSION = 4,
            DNS_QUERY_NO_WIRE_QUERY = 16,
            DNS_QUERY_RESERVED = -16777216,
            DNS_QUERY_RETURN_MESSAGE = 512,
            DNS_QUERY_STANDARD = 0,
            DNS_QUERY_TREAT_AS_FQDN = 4096,
            DNS_QUERY_USE_TCP_ONLY = 2,
            DNS_QUERY_WIRE_ONLY = 256
        }

        private enum QueryTypes
        {
            DNS_TYPE_A = 1,
            DNS_TYPE_MX = 15,
            DNS_TYPE_TXT = 16,
            DNS_TYPE_SRV = 33
        }

        [DllImport("dnsapi", EntryPoint = "DnsQuery_W", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        private static extern int DnsQuery(
            [MarshalAs(UnmanagedType.VBByRefStr)] ref string pszName,
            QueryTypes wType,
            QueryOptions options,
            int aipServers,
            ref IntPtr ppQueryResults,
            int pReserved);

        [DllImport("dnsapi", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern void DnsRecordListFree(IntPtr pRecordList, int freeType);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct DNSRecord
        {
            public IntPtr pNext;
            public string pName;
            public short wType;
            public short wDataLength;
            public int flags;
            public int dwTtl;
            public int dwReserved;
        }

        /// <summary>
        /// pStringArray holds only the first pointer of an inline array, so the full array is read
        /// separately by offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct TXTRecord
        {
            public DNSRecord DnsRecord;
            public int dwStringCount;
            public IntPtr pStringArray;
        }

        [HandleProcessCorruptedStateExceptions]
        public Collection<DnsTxtRecord> GetTxtRecords(string hostname)
        {
            var pQueryResults = IntPtr.Zero;

            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                throw new NotSupportedException();
            }

            var results = new Collection<DnsTxtRecord>();

            try
            {
                var queryTypes = QueryTypes.DNS_TYPE_TXT;
                var queryOptions = QueryOptions.DNS_QUERY_BYPASS_CACHE;

                // Any nonzero status returns the empty collection, and the finally block still
                // calls the free function.
                var res = DnsQuery(ref hostname, queryTypes, queryOptions, 0, ref pQueryResults, 0);
                if (res != 0)
                {
                    return results;
                }

                var pRecord = pQueryResults;
                while (pRecord != IntPtr.Zero)
                {
                    var recrod =
                        (TXTRecord) Marshal.PtrToStructure(pRecord,
                            typeof(TXTRecord));
                    // An exception while reading one record, including the corrupted-state kind
                    // the method attribute lets through, drops only that record; pNext was already
                    // read, so the walk goes on.
                    try
                    {
                        // Records of other types in the list are skipped, since 16 is the TXT type
                        // value.
                        if (recrod.DnsRecord.wType == 16)
                        {
                            // Hostname is set to the queried name, not to the record's own pName.
                            var record = new DnsTxtRecord
                            {
                                Hostname = hostname,
                                Strings = new Collection<string>()
                            };
                            var baseptr = pRecord + Marshal.SizeOf(recrod.DnsRecord);
                            // Skips dwStringCount to reach the inline pointer array: on 32-bit the
                            // int fills 4 bytes, and on 64-bit it is padded to 8 for pointer
                            // alignment, so the step is IntPtr.Size.
                            var ptr = (IntPtr.Size == 4 ? new IntPtr(baseptr.ToInt32() + IntPtr.Size) : new IntPtr(baseptr.ToInt64() + IntPtr.Size));
                            var pStringArray = new IntPtr[recrod.dwStringCount];

                            // Copies all dwStringCount pointers, e.g. a record with 3 strings
                            // copies 3 entries from that offset.
                            Marshal.Copy(ptr, pStringArray, 0, pStringArray.Length);

                            for (var i = 0; i < pStringArray.Length; i++)
                            {
                                var s = Marshal.PtrToStringAuto(pStringArray[i]);
                                record.Strings.Add(s);
                            }
                            results.Add(record);
                        }
                    }
                    catch
                    {
                    }
                    pRecord = recrod.DnsRecord.pNext;
                }
            }
            finally
            {
                // Runs even when the query failed and the pointer is still zero.
                DnsRecordListFree(pQueryResults, 1);
            }
            return results;
        }

    }
}
