/*
 * Records KPI start and end events in the local SQLite store, tagging each with a user or device
 * id, a timestamp and a per-event GUID. A lazily created singleton reads the registry once, and
 * when EnableKpi is not "1" or KpiServer is empty, every public logging method returns at once.
 * The public entry points all funnel into Log. Log drops repeated events, picks the timestamp
 * source and keeps a static map from event to its current GUID, so an End row shares the GUID of
 * its Start. Two helpers store an extended-display flag in the top bit of a GUID's first hex
 * digit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using Intel.Alrovel.Common.Context.Client;
using Intel.Alrovel.Common.Context.Hub;
using Intel.Alrovel.Common.Kpi;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Windows.Core.Utils;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry;
using Intel.Alrovel.Windows.Core.Registry;
using Intel.Alrovel.Utilities.Helper;

namespace Intel.Alrovel.Windows.Core.Kpi
{
    public class KpiManager : MarshalByRefObjectBase, IKpiManager
    {
        /// <summary>
        /// Shared by the server reply parsed in GetCurrentTime and the local fallback written by
        /// Get, so either string parses back with the same pattern.
        /// </summary>
        private const string TimeStampFormat = "dd/MM/yyyy HH:mm:ss.ffff";
        private static readonly object Sync = new object();
        private static KpiManager _instance;
        /// <summary>
        /// Set after the first ApplicationLaunch End, so later ones are dropped for the life of the
        /// process.
        /// </summary>
        private static bool _endApplicationLaunchLogged = false;
        /// <summary>
        /// True between a Video Start and its End; an End with no pending Start is dropped.
        /// </summary>
        private static bool _autoDisconnectCloseLidStart = false;
        private static bool _kpiEnabled = false;
        private static bool _isHub;
        private static string _deviceId;
        /// <summary>
        /// Current GUID per event type; replaced on each Start and whenever a caller passes a GUID
        /// in.
        /// </summary>
        private static Dictionary<KpiEvent, Guid> _guids;
        private static string _kpiServer;
        /// <summary>
        /// Event and GUID stored by PrepareForEndPresenting for the later LogEndPresenting call.
        /// </summary>
        private static KpiEvent _endKpiPresenEvent;
        private static Guid _endKpiGuid;

        public static KpiManager Instance
        {
            get
            {
                // The lock makes initialisation run once. _isHub records whether a hub session
                // existed at that first access and is never refreshed.
                lock (Sync)
                {
                    if (_instance == null)
                    {
                        _instance = new KpiManager();
                        _kpiEnabled = AreAllRegistriesValid();
                        _isHub = HubCoreRuntimeContext.Instance.SessionContext != null;
                        _guids = new Dictionary<KpiEvent, Guid>();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Asks the KPI server for its clock and strips the double quotes that may wrap the reply.
        /// A failed request falls back to local UTC in the same format. A reply in any other format
        /// makes ParseExact throw, and Log's catch then drops the event.
        /// </summary>
        public DateTime GetCurrentTime()
        {
            var time = Get(_kpiServer);
            var dateTime = DateTime.ParseExact(time.Replace("\"",""), TimeStampFormat, CultureInfo.InvariantCulture);
            return dateTime;
        }
        
        /// <summary>
        /// Performs an HTTP GET that accepts gzip or deflate and returns the body as text. Any
        /// exception returns the local UTC time string instead, so a network failure still yields
        /// something GetCurrentTime can parse.
        /// </summary>
        private string Get(string uri)
        {
            try{
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                return DateTime.UtcNow.ToString(TimeStampFormat, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Both values are read with local-machine precedence. KPI is on only when EnableKpi reads
        /// "1" and KpiServer is non-empty, and only then is the server address cached.
        /// </summary>
        private static bool AreAllRegistriesValid()
        {
            object logging = RegistryHelper.GetRegistryWithLocalMachinePrecedence("SOFTWARE\\Intel\\Intel Alrovel", "EnableKpi",
                out RegistryKeyType _);
            object kpiServer = RegistryHelper.GetRegistryWithLocalMachinePrecedence("SOFTWARE\\Intel\\Intel Alrovel", "KpiServer",
                out RegistryKeyType _);

            if (logging != null && logging.ToString().Equals("1"))
            {
                if (kpiServer != null && !kpiServer.ToString().Equals(""))
                {
                    _kpiServer = kpiServer.ToString();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves the id from the live session on each call: the hub's name on a hub, or the
        /// user's name on a client. With no session, the id from the previous call stays. Log
        /// receives no explicit GUID.
        /// </summary>
        public void LogEvent(KpiEvent kpiEvent, KpiType kpiType, string data = "")
        {
            if (!_kpiEnabled) return;

            if (_isHub)
            {
                if (HubCoreRuntimeContext.Instance.SessionContext != null)
                {
                    _deviceId = ((IHubSessionContext)HubCoreRuntimeContext.Instance.SessionContext).MyHubInfo.Name;
                }
            }
            else
            {
                if (ClientCoreRuntimeContext.Instance.SessionContext != null)
                {
                    _deviceId = ((IClientSessionContext)ClientCoreRuntimeContext.Instance.SessionContext).MyUserInfo.Name;
                }
            }

            Log(kpiEvent, kpiType, _deviceId, null, data);
        }

        public void LogEventWithUserId(KpiEvent kpiEvent, KpiType kpiType, string userId, Guid guid, string data = "")
        {
            if (!_kpiEnabled) return;
            Log(kpiEvent, kpiType, userId, guid, data);
        }
        
        /// <summary>
        /// Only stores the event and GUID, and nothing is written yet. LogEndPresenting must
        /// follow, or it logs the default event value with an empty GUID.
        /// </summary>
        public void PrepareForEndPresenting(KpiEvent kpiEvent, string userId, Guid guid, string data = "")
        {
            if (!_kpiEnabled) return;
            _endKpiPresenEvent = kpiEvent;
            _endKpiGuid = guid;
        }
        
        public void LogEndPresenting()
        {
            if (!_kpiEnabled) return;
            // Written with an empty user id.
            Log(_endKpiPresenEvent, KpiType.End, "", _endKpiGuid);
        }
        
        private void Log(KpiEvent kpiEvent, KpiType kpiType, string userId, Guid? pGuid = null, string data = "")
        {

            try
            {
                CultureInfo.CurrentCulture.ClearCachedData();
                // Local UTC is the default; Presenting and File_Transfer below replace it with the
                // KPI server's time.
                var timestamp = DateTime.UtcNow.ToUniversalTime();

                // Unique set of if statements to detect when to not capture subsequent events
                switch (kpiEvent)
                {
                    case KpiEvent.ApplicationLaunch:
                        if (kpiType == KpiType.End)
                        {
                            if (_endApplicationLaunchLogged)
                                return;
                            _endApplicationLaunchLogged = true;
                        }
                        break;
                    // A Video End is kept only after a Video Start, so two Ends in a row write a
                    // single row. A second Start before any End just sets the flag again.
                    case KpiEvent.Video:
                        if (kpiType == KpiType.Start)
                        {
                            _autoDisconnectCloseLidStart = true;
                        }
                        else
                        {
                            if (_autoDisconnectCloseLidStart == false)
                            {
                                return;
                            }
                            _autoDisconnectCloseLidStart = false;
                        }
                        break;
                    case KpiEvent.Presenting:
                    case KpiEvent.File_Transfer:
                        // Costs a server round trip per event; if the request fails, Get falls
                        // back to local UTC.
                        timestamp = GetCurrentTime();
                        break;
                }
                // Set GUID
                if (kpiType == KpiType.Start)
                {
                    // Each Start opens a new GUID for its event, which the matching End then
                    // reuses. Connection is stored as Guid.Empty instead of a fresh value.
                    switch (kpiEvent)
                    {
                        case KpiEvent.Connection:
                            _guids.Add(kpiEvent, Guid.Empty);
                            break;
                        default:
                        {
                            if (_guids.ContainsKey(kpiEvent))
                            {
                                _guids[kpiEvent] = Guid.NewGuid();
                            }
                            else
                            {
                                _guids.Add(kpiEvent, Guid.NewGuid());
                            }
                            break;
                        }
                    }
                }

                if (kpiType == KpiType.End)
                {
                    switch (kpiEvent)
                    {
                        case KpiEvent.ApplicationLaunch:
                            // An ApplicationLaunch End with no Start seen in this process takes
                            // the GUID of the latest stored start row, so the two rows pair up.
                            if (!_guids.ContainsKey(kpiEvent))
                            {
                                Guid previousGuid = SqLitePlugin.Instance.GetLatestAppLaunchStart();
                                _guids.Add(kpiEvent, previousGuid);
                            }
                            break;
                        default:
                            break;
                    }
                }

                bool useGuid = (_guids.ContainsKey(kpiEvent));

                // A caller-supplied GUID overrides any generated one and is kept for later events
                // of the same type.
                if (pGuid != null)
                {
                    if (useGuid)
                    {
                        _guids[kpiEvent] = (Guid)pGuid;
                    }
                    else
                    {
                        _guids.Add(kpiEvent, (Guid)pGuid);
                    }
                }

                // Yields Guid.Empty when the event has no entry, for example an End whose Start
                // was never logged.
                _guids.TryGetValue(kpiEvent, out var guid);

                SqLitePlugin.Instance.InsertInto(kpiEvent, kpiType, timestamp, userId, guid, data);
            }
            catch (Exception)
            {
                // Creates recursive loop, do not add any logging!
            }

        }

        // For now it only uses the first hex digit of the GUID to add information. 
        public Guid GetExtendedDisplayGuid(Guid? pGuid, bool isExtendedDisplay)
        {
            string myGuidString = pGuid.ToString();
            uint firstHexDigit = Convert.ToUInt32(myGuidString[0].ToString(), 16);
            // The 8 bit of the first hex digit marks extended display. With the flag, 3 becomes 11
            // ("b"); without it, 12 ("c") becomes 4. The rest of the GUID is unchanged.
            firstHexDigit = isExtendedDisplay ? firstHexDigit | 8 : firstHexDigit & 7;
            myGuidString = firstHexDigit.ToString("X").ToLower() + myGuidString.Substring(1);
            return new Guid(myGuidString);
        }

        public bool IsExtendedDisplayGuid(Guid? pGuid)
        {
            string myGuidString = pGuid.ToString();
            uint firstHexDigit = Convert.ToUInt32(myGuidString[0].ToString(), 16);
            // True when the 8 bit of the first hex digit is set, as written by
            // GetExtendedDisplayGuid: a GUID starting "b" gives true, one starting "4" gives
            // false.
            return (firstHexDigit & 8) == 8;
        }

    }

}
