/*
 * Looks up DNS SRV records for a name through the Windows DNS API and returns each record's target
 * host and port. One public method sends the query, walks the native linked list of result
 * records, reads each one into a managed struct, and frees the list when done.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Intel.Alrovel.Windows.Core.Connection.Ranger
{
    public class DnsServiceRecordLookup
    {
        [DllImport("dnsapi", EntryPoint = "DnsQuery_W", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        private static extern int DnsQuery([MarshalAs(UnmanagedType.VBByRefStr)] ref string pszName, QueryTypes wType, QueryOptions options, int aipServers, ref IntPtr ppQueryResults, int pReserved);

        [DllImport("dnsapi", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern void DnsRecordListFree(IntPtr pRecordList, int freeType);

        private enum QueryOptions
        {
            DnsQueryAcceptTruncatedResponse = 1,
            DnsQueryBypassCache = 8,
            DnsQueryDontResetTtlValues = 0x100000,
            DnsQueryNoHostsFile = 0x40,
            DnsQueryNoLocalName = 0x20,
            DnsQueryNoNetbt = 0x80,
            DnsQueryNoRecursion = 4,
            DnsQueryNoWireQuery = 0x10,
            DnsQueryReserved = -16777216,
            DnsQueryReturnMessage = 0x200,
            DnsQueryStandard = 0x0,
            DnsQueryTreatAsFqdn = 0x1000,
            DnsQueryUseTcpOnly = 2,
            DnsQueryWireOnly = 0x100
        }

        private enum QueryTypes
        {
            DnsTypeA = 1,
            DnsTypeMx = 15,
            DnsTypeSrv = 0x21
        }

        /// <summary>
        /// Field order and types follow the native record layout read by PtrToStructure, so
        /// reordering or resizing a field shifts every later read, including the link to the next
        /// record.
        /// </summary>
        private struct SrvRecord
        {
            public IntPtr pNext;
            public string pName;
            public short wType;
            public short wDataLength;
            public int flags;
            public int dwTtl;
            public int dwReserved;
            public IntPtr pNameTarget;
            public short wPriority;
            public short wWeight;
            public short wPort;
            public short Pad;
        }

        /// <summary>
        /// Pairs come back in the order the records appear in the returned list, and the list is
        /// empty when the query fails.
        /// </summary>
        public static List<KeyValuePair<string, int>> GetHostPortPairs(string hostname)
        {
            // Any platform other than Win32NT throws before native code is called.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) throw new NotSupportedException();

            IntPtr dnsRecordListResult = IntPtr.Zero;
            List<KeyValuePair<string, int>> results = new List<KeyValuePair<string, int>>();
            try
            {
                // Skipping the resolver cache sends a fresh query each call, and any nonzero
                // status yields an empty list.
                var dnsQuery = DnsQuery(ref hostname, QueryTypes.DnsTypeSrv, QueryOptions.DnsQueryBypassCache, 0, ref dnsRecordListResult, 0);
                if (dnsQuery != 0) return results;

                var srvRecordPtr = dnsRecordListResult;
                while (srvRecordPtr != IntPtr.Zero)
                {
                    var srvRecord = (SrvRecord)Marshal.PtrToStructure(srvRecordPtr, typeof(SrvRecord));
                    // The result list can also hold records of other types, which are skipped
                    // here.
                    if (srvRecord.wType == (int)QueryTypes.DnsTypeSrv)
                        results.Add(new KeyValuePair<string, int>(Marshal.PtrToStringAuto(srvRecord.pNameTarget), srvRecord.wPort));

                    // A zero pNext marks the last record and ends the loop.
                    srvRecordPtr = srvRecord.pNext;
                }
            }
            finally
            {
                // Freeing happens in finally, so the native list is released even if reading a
                // record throws.
                DnsRecordListFree(dnsRecordListResult, 1);
            }

            return results;
        }
    }
}
