/*
 * Reads stored telemetry for a device type, turns it into JSON batches and sends them through the
 * runtime context's Ranger service. CollectAndSendData asks the SQLite plugin for one
 * SendParameters per session and one monthly set. For each set it picks the events for the device
 * and upload type, retrieves one entry per event, and splits the entries into batches of at most
 * 250 metadata items. Each batch is serialized with the ids it covers; after a successful send
 * those ids go to UpdateRegistries, and CleanDatabase runs once for each set that had ids.
 */
using Intel.Alrovel.Common.Telemetry;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry
{
    public class TelemetryRangerPlugin : ITelemetryRangerPlugin
    {
        /// <summary>
        /// Not readonly: it is assigned at the start of each send and read by SendJson, so it must
        /// be set before any batch is sent.
        /// </summary>
        private IRangerService _windowsRangerService;
        private readonly ISqLitePluginForRangerPluginForTelemetry _sqLitePlugin;
        private readonly ICoreRuntimeContext _coreRuntimeContext;
        /// <summary>
        /// Caps both the metadata items kept in one entry and the metadata total in one JSON batch.
        /// </summary>
        private const int MetadataLimit = 250;

        /// <summary>
        /// Both dependencies are required; the Ranger service is not injected here but read from
        /// the context each time data is sent.
        /// </summary>
        public TelemetryRangerPlugin(ISqLitePluginForRangerPluginForTelemetry sqLitePlugin,
            ICoreRuntimeContext coreRuntimeContext)
        {
            _coreRuntimeContext = coreRuntimeContext ?? throw new ArgumentNullException(nameof(coreRuntimeContext));
            _sqLitePlugin = sqLitePlugin ?? throw new ArgumentNullException(nameof(sqLitePlugin));
        }

        /// <summary>
        /// Per-session sets are sent first, then the monthly set if the plugin returns one; every
        /// send rereads RangerService from the context.
        /// </summary>
        public void CollectAndSendData(DeviceType deviceType)
        {
            var dataToSendPerSession = _sqLitePlugin.RetrieveSessionParameters(deviceType);

            foreach (var parameters in dataToSendPerSession)
            {
                SendTelemetryDataToRanger(_coreRuntimeContext.RangerService, parameters);
            }

            var dataToSendMonthly = _sqLitePlugin.RetrieveMonthlyParameters(deviceType);

            if (dataToSendMonthly != null)
            {
                SendTelemetryDataToRanger(_coreRuntimeContext.RangerService, dataToSendMonthly);
            }
        }

        private void SendTelemetryDataToRanger(IRangerService windowsRangerService,
            SendParameters parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }

            // Stored in the field because SendJson reads it from there.
            _windowsRangerService = windowsRangerService ?? throw new ArgumentNullException(nameof(windowsRangerService));

            // Runs before the empty check, because the retrievals inside it receive parameters by
            // ref. Whether each entry is kept depends on Identifiers changing during those calls,
            // and the object may be replaced through the ref, so the lines below read the returned
            // one.
            var listJsonIdentifiers = CreateJson(ref parameters);

            // Identifiers must be non-null here. With no ids in either table nothing is sent, no
            // registry is updated and CleanDatabase is skipped.
            if (parameters.Identifiers.IsEmpty())
            {
                return;
            }

            // Ids exist but no batch was produced, so all of them are passed to UpdateRegistries
            // at once.
            if (listJsonIdentifiers.Count == 0)
            {
                _sqLitePlugin.UpdateRegistries(parameters.Identifiers);
            }

            // A batch's ids are passed on only after its JSON was sent successfully; a failed
            // batch leaves its ids untouched while the remaining batches still go out.
            foreach (var json in listJsonIdentifiers.Keys)
            {
                if (!SendJson(json))
                    continue;
                listJsonIdentifiers.TryGetValue(json, out var jsonIdentifiers);
                _sqLitePlugin.UpdateRegistries(jsonIdentifiers);
            }

            // Runs once per parameter set after all batches, whether or not any send succeeded.
            _sqLitePlugin.CleanDatabase();
        }

        private bool SendJson(string json)
        {
            return _windowsRangerService.SendTelemetryJson(json);
        }

        /// <summary>
        /// Builds one serialized TelemetryJsonRoot for each non-empty batch and maps it to the
        /// Identifiers covering that batch's events, using the JSON string as the key.
        /// </summary>
        private Dictionary<string, Identifiers> CreateJson(ref SendParameters parameters)
        {
            var events = GetEvents(parameters);

            var telemetryEvents = new List<TelemetryJson>();

            foreach (var telemetryEvent in events)
            {
                TryAddJsonEventToList(telemetryEvent, ref telemetryEvents, ref parameters);
            }

            // Batches are formed only after all entries are gathered, so the order of the event
            // list decides the split.
            var telemetryEventsSplit = SplitList(telemetryEvents, ref parameters);

            var listOfJsonIdentifiers = new Dictionary<string, Identifiers>();

            foreach( var item in telemetryEventsSplit)
            {
                if (item.Key.Count == 0) continue;

                var finalJson = new TelemetryJsonRoot
                {
                    DeviceType = parameters.DeviceType,
                    Events = item.Key.ToArray()
                };

                var serialized = JsonConvert.SerializeObject(finalJson);
                listOfJsonIdentifiers.Add(serialized, item.Value);
            }

            return listOfJsonIdentifiers;
        }

        /// <summary>
        /// Splits greedily in list order: an event joins the current batch unless it would push the
        /// metadata total past 250, in which case the batch is closed first. With counts 100, 120
        /// and 50 the total runs 100, then 220, then 270, which is over the limit, giving batches
        /// [100, 120] and [50]. TryAddJsonEventToList trims each entry to 250 items, so a lone
        /// event always fits and no closed batch is empty.
        /// </summary>
        private List<KeyValuePair<List<TelemetryJson>, Identifiers>> SplitList(List<TelemetryJson> telemetryEvents, ref SendParameters parameters)
        {
            var telemetryEventsSplit = new List<KeyValuePair<List<TelemetryJson>, Identifiers>>();
            var auxiliaryTelemetryEvents = new List<TelemetryJson>();
            var auxiliaryIdentifiers = new Identifiers();

            var countMetaData = 0;

            foreach (var telemetry in telemetryEvents)
            {
                if (countMetaData + telemetry.Metadata.Count > MetadataLimit)
                {
                    telemetryEventsSplit.Add(
                            new KeyValuePair<List<TelemetryJson>, Identifiers>(auxiliaryTelemetryEvents,
                                auxiliaryIdentifiers));
                    auxiliaryTelemetryEvents = new List<TelemetryJson>();
                    auxiliaryIdentifiers = new Identifiers();
                    countMetaData = 0;
                }

                auxiliaryTelemetryEvents.Add(telemetry);

                // The entry's Id is cast back to TelemetryEvent to fetch that event's ids from
                // both tables, and those ids join this batch's Identifiers.
                var idsRelatedToEvent = parameters.Identifiers.GetIdsRelatedToEvent((TelemetryEvent)telemetry.Id);

                auxiliaryIdentifiers.AddIdentifier(idsRelatedToEvent);

                countMetaData += telemetry.Metadata.Count;
            }

            // The last batch is always added, even when the input was empty; CreateJson skips it
            // if it has no events.
            telemetryEventsSplit.Add(new KeyValuePair<List<TelemetryJson>, Identifiers>(auxiliaryTelemetryEvents, auxiliaryIdentifiers));

            return telemetryEventsSplit;
        }

        /// <summary>
        /// Device types other than Hub and Client get an empty list, so no JSON is built.
        /// </summary>
        private List<TelemetryEvent> GetEvents(SendParameters parameters)
        {
            switch (parameters.DeviceType)
            {
                case DeviceType.Hub:
                    return GetHubEvents(parameters);
                case DeviceType.Client:
                    return GetClientEvents(parameters);
            }

            return new List<TelemetryEvent>();
        }

        /// <summary>
        /// SubmitType can equal only one upload type, so at most one list is assigned; any other
        /// upload type returns null.
        /// </summary>
        private List<TelemetryEvent> GetHubEvents(SendParameters parameters)
        {
            List<TelemetryEvent> events = null;
            if (IsDataReadyToSendMonthly(parameters))
            {
                events = new List<TelemetryEvent>
                {
                    TelemetryEvent.Hardware,
                    TelemetryEvent.Resolution,
                    TelemetryEvent.TouchEnabled,
                    TelemetryEvent.Display,
                    TelemetryEvent.Os,
                    TelemetryEvent.Cpu,
                    TelemetryEvent.Amt,
                    TelemetryEvent.Language,
                    TelemetryEvent.Plugins
                };
            }

            if (IsDataReadyToSendPerSession(parameters))
            {
                events = new List<TelemetryEvent>
                {
                    TelemetryEvent.Rft,
                    TelemetryEvent.AV,
                    TelemetryEvent.Meeting,
                    TelemetryEvent.Pin,
                    TelemetryEvent.FileShared,
                    TelemetryEvent.Lock,
                    TelemetryEvent.Moderation,
                    TelemetryEvent.RemoteViews,
                    TelemetryEvent.Annotations,
                    TelemetryEvent.SimultaneousSharing,
                    TelemetryEvent.TouchBack,
                    TelemetryEvent.MaxCPU,
                    TelemetryEvent.MinCPU,
                    TelemetryEvent.AvgCPU,
                    TelemetryEvent.MaxMemory,
                    TelemetryEvent.MinMemory,
                    TelemetryEvent.AvgMemory,
                    TelemetryEvent.MaxDataSend,
                    TelemetryEvent.MinDataSend,
                    TelemetryEvent.AvgDataSend,
                    TelemetryEvent.MaxDataReceived,
                    TelemetryEvent.MinDataReceived,
                    TelemetryEvent.AvgDataReceived,
                    TelemetryEvent.DropPackets,
                    TelemetryEvent.Version,
                    TelemetryEvent.UserConnected,
                    TelemetryEvent.PluginDefined,
                    TelemetryEvent.Preview,
                    TelemetryEvent.ForceStart,
                    TelemetryEvent.ForceStop
                };
            }

            return events;
        }

        /// <summary>
        /// Client version of GetHubEvents with shorter monthly and per-session lists; other upload
        /// types likewise return null.
        /// </summary>
        private List<TelemetryEvent> GetClientEvents(SendParameters parameters)
        {
            List<TelemetryEvent> events = null;
            if (IsDataReadyToSendMonthly(parameters))
            {
                events = new List<TelemetryEvent>
                {
                    TelemetryEvent.Os,
                    TelemetryEvent.Cpu,
                    TelemetryEvent.Language
                };
            }

            if (IsDataReadyToSendPerSession(parameters))
            {
                events = new List<TelemetryEvent>
                {
                    TelemetryEvent.ScreenPresent,
                    TelemetryEvent.AppPresent,
                    TelemetryEvent.Rft,
                    TelemetryEvent.AV,
                    TelemetryEvent.ExtendedDisplay,
                    TelemetryEvent.Link,
                    TelemetryEvent.Version,
                    TelemetryEvent.PluginDefined,
                    TelemetryEvent.PeerToPeer,
                };
            }

            return events;
        }

        /// <summary>
        /// Adds the entry for one event only if the retrieval returned one and the number of events
        /// recorded in either table grew during the call. The counts are of event keys, so ids
        /// added under an event that is already present do not count as a change.
        /// </summary>
        private void TryAddJsonEventToList(TelemetryEvent telemetryEvent, ref List<TelemetryJson> list, ref SendParameters parameters)
        {
            TelemetryJson entry = null;
            var numberOfIdsBeforeRetrieve = parameters.Identifiers.GetCountOfList(SqLiteTables.Telemetry);
            var numberOfMetadataBeforeRetrieve = parameters.Identifiers.GetCountOfList(SqLiteTables.Metadata);

            // Events with no case here leave entry null and are skipped.
            switch (telemetryEvent)
            {
                case TelemetryEvent.Hardware:
                    entry = _sqLitePlugin.RetrieveHardwareCollection(ref parameters);
                    break;
                case TelemetryEvent.Resolution:
                    entry = _sqLitePlugin.RetrieveResolutionCollection(ref parameters);
                    break;
                case TelemetryEvent.TouchEnabled:
                    entry = _sqLitePlugin.RetrieveTouchEnabledCollection(ref parameters);
                    break;
                case TelemetryEvent.Display:
                    entry = _sqLitePlugin.RetrieveDisplayCollection(ref parameters);
                    break;
                case TelemetryEvent.Os:
                    entry = _sqLitePlugin.RetrieveOsCollection(ref parameters);
                    break;
                case TelemetryEvent.Cpu:
                    entry = _sqLitePlugin.RetrieveCpuCollection(ref parameters);
                    break;
                case TelemetryEvent.Amt:
                    entry = _sqLitePlugin.RetrieveAmtCollection(ref parameters);
                    break;
                case TelemetryEvent.Language:
                    entry = _sqLitePlugin.RetrieveLanguageCollection(ref parameters);
                    break;
                case TelemetryEvent.ScreenPresent:
                    entry = _sqLitePlugin.RetrievePresentScreenSummation(ref parameters);
                    break;
                case TelemetryEvent.AppPresent:
                    entry = _sqLitePlugin.RetrievePresentAnAppSummation(ref parameters);
                    break;
                case TelemetryEvent.Rft:
                    entry = _sqLitePlugin.RetrieveRftSummation(ref parameters);
                    break;
                case TelemetryEvent.AV:
                    entry = _sqLitePlugin.RetrieveAvSummation(ref parameters);
                    break;
                case TelemetryEvent.ExtendedDisplay:
                    entry = _sqLitePlugin.RetrieveExtendedDisplaySummation(ref parameters);
                    break;
                case TelemetryEvent.Meeting:
                    entry = _sqLitePlugin.RetrieveMeetingSummation(ref parameters);
                    break;
                case TelemetryEvent.Pin:
                    entry = _sqLitePlugin.RetrievePinSummation(ref parameters);
                    break;
                case TelemetryEvent.Link:
                    entry = _sqLitePlugin.RetrieveLinkSummation(ref parameters);
                    break;
                case TelemetryEvent.FileShared:
                    entry = _sqLitePlugin.RetrieveFileSharedSummation(ref parameters);
                    break;
                case TelemetryEvent.Lock:
                    entry = _sqLitePlugin.RetrieveLockSummation(ref parameters);
                    break;
                case TelemetryEvent.Moderation:
                    entry = _sqLitePlugin.RetrieveModerationSummation(ref parameters);
                    break;
                case TelemetryEvent.RemoteViews:
                    entry = _sqLitePlugin.RetrieveRemoteViewsSummation(ref parameters);
                    break;
                case TelemetryEvent.Annotations:
                    entry = _sqLitePlugin.RetrieveAnnotationsSummation(ref parameters);
                    break;
                case TelemetryEvent.SimultaneousSharing:
                    entry = _sqLitePlugin.RetrieveSimultaneousSharingSummation(ref parameters);
                    break;
                case TelemetryEvent.TouchBack:
                    entry = _sqLitePlugin.RetrieveTouchBackSummation(ref parameters);
                    break;
                case TelemetryEvent.MaxCPU:
                    entry = _sqLitePlugin.RetrieveProcessorMaxUsage(ref parameters);
                    break;
                case TelemetryEvent.MinCPU:
                    entry = _sqLitePlugin.RetrieveProcessorMinUsage(ref parameters);
                    break;
                case TelemetryEvent.AvgCPU:
                    entry = _sqLitePlugin.RetrieveProcessorAvgUsage(ref parameters);
                    break;
                case TelemetryEvent.MaxMemory:
                    entry = _sqLitePlugin.RetrieveMemoryMaxUsage(ref parameters);
                    break;
                case TelemetryEvent.MinMemory:
                    entry = _sqLitePlugin.RetrieveMemoryMinUsage(ref parameters);
                    break;
                case TelemetryEvent.AvgMemory:
                    entry = _sqLitePlugin.RetrieveMemoryAvgUsage(ref parameters);
                    break;
                case TelemetryEvent.MaxDataSend:
                    entry = _sqLitePlugin.RetrieveMaxDataSend(ref parameters);
                    break;
                case TelemetryEvent.MinDataSend:
                    entry = _sqLitePlugin.RetrieveMinDataSend(ref parameters);
                    break;
                case TelemetryEvent.AvgDataSend:
                    entry = _sqLitePlugin.RetrieveAvgDataSend(ref parameters);
                    break;
                case TelemetryEvent.MaxDataReceived:
                    entry = _sqLitePlugin.RetrieveMaxDataReceived(ref parameters);
                    break;
                case TelemetryEvent.MinDataReceived:
                    entry = _sqLitePlugin.RetrieveMinDataReceived(ref parameters);
                    break;
                case TelemetryEvent.AvgDataReceived:
                    entry = _sqLitePlugin.RetrieveAvgDataReceived(ref parameters);
                    break;
                case TelemetryEvent.DropPackets:
                    entry = _sqLitePlugin.RetrieveDropPackets(ref parameters);
                    break;
                case TelemetryEvent.Version:
                    entry = _sqLitePlugin.RetrieveVersionSummation(ref parameters);
                    break;
                case TelemetryEvent.Plugins:
                    entry = _sqLitePlugin.RetrievePluginsUsedSummation(ref parameters);
                    break;
                case TelemetryEvent.UserConnected:
                    entry = _sqLitePlugin.RetrieveUserConnectedSummation(ref parameters);
                    break;
                case TelemetryEvent.PluginDefined:
                    entry = _sqLitePlugin.RetrievePluginDefinedSummation(ref parameters);
                    break;
                case TelemetryEvent.PeerToPeer:
                    entry = _sqLitePlugin.RetrievePeerToPeerSummation(ref parameters);
                    break;
                case TelemetryEvent.Preview:
                    entry = _sqLitePlugin.RetrievePreviewSummation(ref parameters);
                    break;
                case TelemetryEvent.ForceStart:
                    entry = _sqLitePlugin.RetrieveForceStartPresentingSummation(ref parameters);
                    break;
                case TelemetryEvent.ForceStop:
                    entry = _sqLitePlugin.RetrieveForceStopPresentingSummation(ref parameters);
                    break;
            }

            if (entry == null) return;

            // If neither table gained an event key, the entry is dropped even though it is
            // non-null.
            if (numberOfIdsBeforeRetrieve == parameters.Identifiers.GetCountOfList(SqLiteTables.Telemetry) &&
                numberOfMetadataBeforeRetrieve == parameters.Identifiers.GetCountOfList(SqLiteTables.Metadata))
            {
                return;
            }

            // Keeps the first 250 items: with 300 items, RemoveRange(250, 50) drops the last 50.
            if (entry.Metadata.Count > MetadataLimit)
            {
                entry.Metadata.RemoveRange(MetadataLimit, entry.Metadata.Count - MetadataLimit);
            }

            list.Add(entry);
        }

        /// <summary>
        /// Selects the monthly event list in GetHubEvents and GetClientEvents.
        /// </summary>
        private bool IsDataReadyToSendMonthly(SendParameters parameters)
        {
            return parameters.SubmitType == UploadType.Monthly;
        }
        /// <summary>
        /// Selects the per-session event list.
        /// </summary>
        private bool IsDataReadyToSendPerSession(SendParameters parameters)
        {
            return parameters.SubmitType == UploadType.PerSession;
        }
    }
}
