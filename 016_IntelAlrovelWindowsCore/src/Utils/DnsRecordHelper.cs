/*
 * Auto-discovers organisation connection settings by querying DNS TXT records under the network
 * adapters' DNS suffixes. A single background search is started on first request, and all
 * instances share its task, its cached result and the TXT lookup wrapper through static fields.
 * The worker tries each suffix from the most specific name outward, parses "key=value" pairs
 * separated by '|', and accepts the result only when a service URL, an organisation id and a name
 * are all present. The outcome, including a null failure, is cached and returned to every later
 * caller.
 */
namespace Intel.Alrovel.Windows.Core.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Threading.Tasks;
    using Context;
    using Intel.Alrovel.Common.Logging;

    public class DnsRecordHelper : IDnsRecordHelper
    {
        private const string LoggingSource = "DnsRecordHelper";

        /// <summary>
        /// Set once the worker finishes, whether it succeeded or failed, so later worker runs
        /// return the cached value without querying DNS again.
        /// </summary>
        private static bool _isSearchDnsRecordsComplete;

        /// <summary>
        /// Holds the last search result; null means nothing usable was found or the search threw.
        /// </summary>
        private static OrgConnectionInfo _orgConnectionInfoCache;
        /// <summary>
        /// Static so every instance waits on the same in-flight search instead of starting another
        /// one.
        /// </summary>
        private static Task<OrgConnectionInfo> _dnsSearchTask;

        /// <summary>
        /// Static and replaced by the injecting constructor, so the most recently supplied wrapper
        /// is used by all instances.
        /// </summary>
        private static IDnsTextRecordWrapper _dnsTextRecordWrapper = new DnsTextRecordWrapper();

        private readonly ILoggingManager _logManager;

        /// <summary>
        /// Set to the raw discovered ServiceUrl without the "/1.0" suffix, even when the overall
        /// result is later rejected as incomplete.
        /// </summary>
        public static string ServerUrlNoVersion { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DnsRecordHelper"/> class.
        /// This constructor is used for unit tests to inject the DnsTextRecordWrapper
        /// </summary>
        public DnsRecordHelper(
            ILoggingManager loggingManager,
            IDnsTextRecordWrapper dnsTextRecordWrapper)
            : this(loggingManager)
        {
            // Chains to the logger constructor first, so both arguments are null-checked.
            _dnsTextRecordWrapper = dnsTextRecordWrapper ?? throw new ArgumentNullException(nameof(dnsTextRecordWrapper));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DnsRecordHelper"/> class.
        /// </summary>
        public DnsRecordHelper(
            ILoggingManager loggingManager)
        {
            _logManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));
        }




        public void StartDnsSearch()
        {
            // Only the first call creates the task; the task keeps the logger of the instance that
            // started it.
            if (_dnsSearchTask != null)
            {
                return;
            }

            _dnsSearchTask = Task<OrgConnectionInfo>.Run(() => SearchDnsRecords_Worker());
        }

        /// <summary>
        /// Starts the action of looking up DNS entries and stores
        /// the results into the _orgConnectionInfoCache.
        /// </summary>
        public OrgConnectionInfo SearchDnsRecordsStr()
        {
            // Blocks the caller until the shared search finishes and returns its cached result,
            // which is null if discovery failed.
            StartDnsSearch();
            _dnsSearchTask?.Wait();
            return _dnsSearchTask?.Result;
        }



        private OrgConnectionInfo SearchDnsRecords_Worker()
        {
            // We already searched for DNS records and store the results
            // in the _orgConnectionInfoCache
            if (_isSearchDnsRecordsComplete)
            {
                return _orgConnectionInfoCache;
            }

            try
            {
                _logManager.LogMessage(
                    LogLevel.Debug,
                    LoggingSource,
                    "At SearchDnsRecords_Worker, Starting searching TXT records");

                var txRecords = new Collection<DnsTxtRecord>();

                if (txRecords.Count == 0)
                {
                    // Interfaces are checked in the order the system lists them, and the search
                    // stops at the first one whose suffix produces any TXT records.
                    foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        string dnsSuffix = networkInterface.GetIPProperties().DnsSuffix;

                        // Adapters without a DNS suffix have nothing to query.
                        if (string.IsNullOrWhiteSpace(dnsSuffix))
                        {
                            continue;
                        }

                        _logManager.LogMessage(
                            LogLevel.Debug,
                            LoggingSource,
                            "At SearchDnsRecords_Worker, Checking TXT records for suffix  " + dnsSuffix);

                        // multi-depth suffix, i.e. sub-subdomain.subdomain.domain.com
                        string[] domainParts = dnsSuffix.Split('.');

                        // Walks from the longest suffix toward the shortest and stops before the
                        // bare top-level label. For a.b.example.com it queries
                        // AlrovelService.a.b.example.com, then AlrovelService.b.example.com, then
                        // AlrovelService.example.com.
                        for (int i = 0; i < domainParts.Length - 1; i++)
                        {
                            // Joins the labels from index i to the end, e.g. "b.example.com" when
                            // i is 1 for "a.b.example.com".
                            string fullNextSuffix = string.Join(".", domainParts, i, domainParts.Length - i);

                            // Each attempt replaces the previous collection, so only the records
                            // of the first name that returns any are kept.
                            txRecords = _dnsTextRecordWrapper.GetTxtRecords("AlrovelService." + fullNextSuffix);
                            if (txRecords.Count > 0)
                            {
                                break;
                            }
                        }

                        if (txRecords.Count > 0)
                        {
                            break;
                        }
                    }
                }

                _logManager.LogMessage(
                    LogLevel.Debug,
                    LoggingSource,
                    $"At SearchDnsRecords_Worker, Records that match specs: {txRecords.Count}");


                // When nothing was found the collection is empty, parsing yields no pairs, and the
                // completeness check below rejects the result.
                var parsed = Parse(txRecords);

                var newOrgConnectionInfo = new OrgConnectionInfo();
                newOrgConnectionInfo.AutoDiscovered = true;

                foreach (var keyValuePair in parsed)
                {
                    // Key names are matched case-insensitively, so "serviceurl" and "ServiceUrl"
                    // both set the URL.
                    if (string.Compare(keyValuePair.Key, "ServiceUrl", CultureInfo.CurrentCulture, CompareOptions.IgnoreCase) == 0)
                    {
                        // The versioned URL stored for use gets "/1.0" appended, e.g. "host/api"
                        // becomes "host/api/1.0".
                        newOrgConnectionInfo.ServerUrl = keyValuePair.Value + "/1.0";
                        ServerUrlNoVersion = keyValuePair.Value;
                    }
                    else if (string.Compare(keyValuePair.Key, "OrgId", CultureInfo.CurrentCulture, CompareOptions.IgnoreCase) == 0)
                    {
                        // A malformed OrgId makes Guid.Parse throw, which sends control to the
                        // catch block and caches null.
                        newOrgConnectionInfo.OrgId = Guid.Parse(keyValuePair.Value);
                    }
                    else if (string.Compare(keyValuePair.Key, "OrgName", CultureInfo.CurrentCulture, CompareOptions.IgnoreCase) == 0)
                    {
                        newOrgConnectionInfo.OrgName = keyValuePair.Value;
                    }
                }

                // All three values are required; any missing one discards the whole result instead
                // of returning a partial configuration.
                if (string.IsNullOrEmpty(newOrgConnectionInfo.ServerUrl)
                    || Guid.Empty == newOrgConnectionInfo.OrgId
                    || string.IsNullOrEmpty(newOrgConnectionInfo.OrgName))
                {
                    _logManager.LogMessage(
                        LogLevel.Debug,
                        LoggingSource,
                        "At SearchDnsRecords_Worker, Some of the keys of the auto-discovered values are null. Please check that ServiceUrl, OrgId and OrgName are set.");

                    newOrgConnectionInfo = null;
                }

                _orgConnectionInfoCache = newOrgConnectionInfo;
            }
            catch (Exception ex)
            {
                _logManager.LogException(
                    LoggingSource,
                    "At SearchDnsRecords_Worker, Error trying to get TXT record",
                    ex);

                // Failures are cached as null and still mark the search complete, so later calls
                // do not retry.
                _orgConnectionInfoCache = null;
            }

            if (_orgConnectionInfoCache != null)
            {
                _logManager.LogMessage(LogLevel.Debug,
                    LoggingSource,
                    $"At SearchDnsRecords_Worker, found auto-discovered {_orgConnectionInfoCache.ToStringLite()}");
            }
            _isSearchDnsRecordsComplete = true;

            return _orgConnectionInfoCache;

        }

        /// <summary>
        /// Merges the strings of every record into one dictionary; a key seen more than once keeps
        /// the value parsed last.
        /// </summary>
        private static Dictionary<string, string> Parse(Collection<DnsTxtRecord> records)
        {
            var values = new Dictionary<string, string>();

            if (records == null)
            {
                return values;
            }

            foreach (var record in records)
            {
                foreach (var item in record.Strings)
                {
                    // Note that strings will contain all the key/value pairs
                    // separated using the | character.
                    ParseString(values, item);
                }
            }

            return values;
        }

        private static void ParseString(Dictionary<string, string> values, string toParse)
        {
            // For "OrgName=Lab|Extra" the pair "OrgName"/"Lab" is stored and "Extra" is ignored
            // because it has no '='.
            var keyValuePairs = toParse.Split('|');

            foreach (var str in keyValuePairs)
            {
                try
                {
                    //we need to make sure that value is present  not empty, in IsOrganizationConfiguredAtSetupProcedure we rely on that (TF40111470)
                    if (str.Contains("="))
                    {
                        // Splits at the first '=' only, so "a=b=c" gives key "a" and value "b=c";
                        // an empty value such as "a=" is stored as an empty string.
                        var key = str.Substring(0, str.IndexOf('='));
                        var value = str.Substring(str.IndexOf('=') + 1);

                        // Overwrites instead of Add so a repeated key does not throw.
                        if (values.ContainsKey(key))
                        {
                            values[key] = value;
                        }
                        else
                        {
                            values.Add(key, value);
                        }
                    }
                }
                catch (Exception)
                {
                }

            }
        }
    }
}
