/*
 * Gathers stored telemetry for a hub or client, packs it into JSON batches for the Ranger service,
 * sends them and passes on the identifiers of what was accepted. SendTelemetryDataToRanger first
 * stores the service and the runtime context in static fields, which the helpers read instead of
 * taking them as arguments. CreateJson then picks an event list by device type and upload type,
 * asks SqLitePlugin for each active event's data and groups the results with SplitList into
 * batches of at most 250 metadata entries. While data is read, the identifiers in the parameters
 * fill up, and each batch keeps the identifiers of its own events. After the sends, identifiers of
 * accepted batches go to UpdateRegistries and the database is cleaned.
 */
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Intel.Alrovel.Common.Telemetry;
using Intel.Alrovel.Windows.Core.Context;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry
{
	/// <summary>
	///     Sends telemetry data to the Ranger module.
	/// </summary>
	public static class RangerPlugin
	{
		/// <summary>
		/// Replaced at the start of each SendTelemetryDataToRanger call and read by SendJson, so it
		/// must be assigned before any send.
		/// </summary>
		private static IRangerService _windowsRangerService;
		/// <summary>
		/// TryAddJsonEventToList reads its TelemetryManager to skip inactive events, so CreateJson
		/// must not run before this is assigned.
		/// </summary>
		private static CoreRuntimeContext _coreRuntimeContext;

		/// <summary>
		///     Creates and sends telemetry information to the Ranger client or hub.
		/// </summary>
		/// <param name="windowsRangerService">
		///     The ranger instance either for hub or client
		/// </param>
		/// <param name="coreRuntimeContext">
		///     The core runtime context is used for checking if the event is active.
		/// </param>
		/// <param name="parameters">
		///     In addition of the device type and whether the data is ready to be sent, this also contains
		///     the identifiers that will be used for the current sending.
		/// </param>
		public static void SendTelemetryDataToRanger(IRangerService windowsRangerService,
			CoreRuntimeContext coreRuntimeContext, SendParameters parameters)
		{
			// Both fields are set before CreateJson because the helpers read them rather than
			// receiving them as arguments.
			_windowsRangerService = windowsRangerService;
			_coreRuntimeContext = coreRuntimeContext;

			// The retrievers take parameters by ref and add the identifiers of the rows they read
			// to parameters.Identifiers, so the emptiness check below only means something after
			// this call.
			var jsons = CreateJson(ref parameters);
			// With no identifiers gathered there is nothing to mark, so the method returns before
			// UpdateRegistries and CleanDatabase run.
			if (parameters.Identifiers.IsEmpty())
			{
				return;
			}

			// if no information to report, clean the data and exit.
			if (jsons.Count == 0)
			{
				// Identifiers were collected but no batch was built, so all of them are passed on
				// at once; the loop below then has nothing to iterate and CleanDatabase still
				// runs.
				SqLitePlugin.Instance.UpdateRegistries(parameters.Identifiers);
			}

			foreach (var json in jsons.Keys)
			{
				// Each key is one serialized batch; the result is whatever the Ranger service
				// reports for it.
				bool status = SendJson(json);

				// Only accepted batches have their identifiers passed to UpdateRegistries; the
				// identifiers of a batch whose send returned false are not passed on.
				if (status)
				{
					// The key comes from the same dictionary being iterated, so the lookup finds
					// that batch's identifiers.
					jsons.TryGetValue(json, out Identifiers identifiers);
					SqLitePlugin.Instance.UpdateRegistries(identifiers);
				}
			}
			// Runs after every batch has been tried, whatever each send returned.
			SqLitePlugin.Instance.CleanDatabase();
		}

		private static bool SendJson(string json)
		{
			// The pairing token is read from TelemetryManager at each send, not stored with the
			// batch.
			return _windowsRangerService.SendTelemetryJson(json, TelemetryManager.PairingToken);
		}

		/// <summary>
		/// Returns a map from serialized batch to the identifiers of that batch's events, or an
		/// empty map when no active event yielded data.
		/// </summary>
		private static Dictionary<string, Identifiers> CreateJson(ref SendParameters parameters)
		{
			// Which events are asked for depends on both DeviceType and SubmitType.
			var events = GetEvents(parameters);
			var telemetryEvts = new List<TelemetryJson>();

			// create the root object requested by ranger
			foreach (var telemetryEvent in events)
			{
				// Passed by ref so the identifiers the retrievers add to parameters reach the
				// caller.
				TryAddJsonEventToList(telemetryEvent, ref telemetryEvts, ref parameters);
			}

			// SplitList always returns at least one pair, possibly with an empty event list.
			var splittedTelemetry = SplitList(telemetryEvts, ref parameters);

			var dictionary = new Dictionary<string, Identifiers>();

			foreach (var keyValuePair in splittedTelemetry)
			{
				// The final batch SplitList appends is empty when no event was collected, and such
				// batches are not serialized.
				if (keyValuePair.Key.Count == 0)
				{
					continue;
				}

				var telemetryJsonRoot = new TelemetryJsonRoot
				{
					DeviceType = parameters.DeviceType,
					Events = keyValuePair.Key.ToArray()
				};

				// Every batch is wrapped with the same DeviceType from the parameters.
				var json = JsonConvert.SerializeObject(telemetryJsonRoot);
				// The JSON text is the key, so the caller later finds each batch's identifiers by
				// the exact string it sent.
				dictionary.Add(json, keyValuePair.Value);
			}

			return dictionary;
		}

		/// <summary>
		/// Because Ranger can only receive up to 250 metadatas we split the entire list so that each call includes no more than that limit
		/// </summary>
		/// <param name="parameters"> used to read the ids that will be send together with the data, to ensure they are not all sent one single call</param>
		private static List<KeyValuePair<List<TelemetryJson>, Identifiers>> SplitList(List<TelemetryJson> telemetryEvents, ref SendParameters parameters)
		{
			// Greedy packing in the original order: an event joins the current batch unless its
			// metadata would push the running total over 250. With metadata counts 100, 120 and 50
			// the totals are 100, then 220, then 270, which exceeds 250, so the first batch holds
			// the first two events and the third starts a new batch at 50.
			var splittedTelemetryEvents = new List<KeyValuePair<List<TelemetryJson>, Identifiers>>();
			var batchTelemetryEvents = new List<TelemetryJson>();
			var batchIdentifiers = new Identifiers();
			// Running total of metadata entries in the current batch, not of events.
			var countOfEventsIntoThisBatch = 0;

			const int maxMetadataAmountOnASingleSend = 250;
			foreach (var telemetryEvent in telemetryEvents)
			{
				// The test is "greater than", so a batch may hold exactly 250 entries; because
				// TryAddJsonEventToList trims each event to 250, a single event always fits in an
				// empty batch.
				if ((countOfEventsIntoThisBatch + telemetryEvent.Metadata.Count) > maxMetadataAmountOnASingleSend)
				{
					splittedTelemetryEvents.Add(new KeyValuePair<List<TelemetryJson>, Identifiers>(batchTelemetryEvents, batchIdentifiers));

					// prepare for next batch
					batchTelemetryEvents = new List<TelemetryJson>();
					batchIdentifiers = new Identifiers();
					countOfEventsIntoThisBatch = 0;
				}

				batchTelemetryEvents.Add(telemetryEvent);

				// Only the identifiers tied to this event's type go into the batch, so an accepted
				// send passes on just the rows that batch carried.
				var identifiers = parameters.Identifiers.GetIdsRelatedToEvent((TelemetryEvent)telemetryEvent.Id);
				batchIdentifiers.AddIdentifier(identifiers);

				countOfEventsIntoThisBatch += telemetryEvent.Metadata.Count;
			}

			// Added even when the loop added nothing, which yields one empty batch for an empty
			// input.
			splittedTelemetryEvents.Add(new KeyValuePair<List<TelemetryJson>, Identifiers>(batchTelemetryEvents, batchIdentifiers));
			return splittedTelemetryEvents;
		}

		private static List<TelemetryEvent> GetEvents(SendParameters parameters)
		{
			// Any other DeviceType yields an empty list, so nothing is built or sent.
			switch (parameters.DeviceType)
			{
				case DeviceType.Hub:
					return GetHubEvents(parameters);
				case DeviceType.Client:
					return GetClientEvents(parameters);
			}
			return new List<TelemetryEvent>();
		}

		private static List<TelemetryEvent> GetHubEvents(SendParameters parameters)
		{
			List<TelemetryEvent> lstTelemetryEvents = null;
			// SubmitType holds a single UploadType, so at most one of the two checks holds and
			// that check decides the list.
			if (IsDataReadyToSendMonthly(parameters))
			{
				lstTelemetryEvents = new List<TelemetryEvent>
				{
					TelemetryEvent.HardwareCollection,
					TelemetryEvent.ResolutionCollection,
					TelemetryEvent.TouchEnabledOnOff,
					TelemetryEvent.DisplayCollection,
					TelemetryEvent.OsCollection,
					TelemetryEvent.CpuCollection,
					TelemetryEvent.AmtCollection,
					TelemetryEvent.LanguageLocale,
					TelemetryEvent.PluginsUsedSummation
				};
			}
			if (IsDataReadyToSendPerSession(parameters))
			{
				lstTelemetryEvents = new List<TelemetryEvent>
				{
					TelemetryEvent.RftSummation,
					TelemetryEvent.AcceptanceVerificationSummation,
					TelemetryEvent.MeetingSummation,
					TelemetryEvent.PinProtectedSummation,
					TelemetryEvent.NumberofFilesShared,
					TelemetryEvent.SessionLockAndUnlock,
					TelemetryEvent.ModerationUseSummation,
					TelemetryEvent.RemoteViewsSummation,
					TelemetryEvent.AnnotationsSummation,
					TelemetryEvent.SimultaneousSharingSession,
					TelemetryEvent.ClosedCaptioningSummation,
					TelemetryEvent.KpiProcessorMaxUsage,
					TelemetryEvent.KpiProcessorMinUsage,
					TelemetryEvent.KpiProcessorAverageUsage,
					TelemetryEvent.KpiMemoryMaxUsage,
					TelemetryEvent.KpiMemoryMinimumUsage,
					TelemetryEvent.KpiMemoryAverageUsage,
					TelemetryEvent.ConnectionsDataSendMax,
					TelemetryEvent.ConnectionsDataSendMin,
					TelemetryEvent.ConnectionsDataSendAverage,
					TelemetryEvent.ConnectionsDataReceivedMax,
					TelemetryEvent.ConnectionsDataReceivedMin,
					TelemetryEvent.ConnectionsDataReceivedAverage,
					TelemetryEvent.ConnectionsDataLostMax,
					TelemetryEvent.VersionUsageSummation,
					TelemetryEvent.ClientCountConnected,
					TelemetryEvent.PluginDefinedUsageSummation,
					TelemetryEvent.PreviewSummation,
					TelemetryEvent.StartPresentSummation,
					TelemetryEvent.StopPresentSummation
				};
			}
			return lstTelemetryEvents;
		}

		private static List<TelemetryEvent> GetClientEvents(SendParameters parameters)
		{
			// Same selection as GetHubEvents, with the client's own monthly and per-session lists.
			List<TelemetryEvent> lstTelemetryEvents = null;
			if (IsDataReadyToSendMonthly(parameters))
			{
				lstTelemetryEvents = new List<TelemetryEvent>
				{
					TelemetryEvent.OsCollection,
					TelemetryEvent.CpuCollection,
					TelemetryEvent.LanguageLocale
				};
			}
			if (IsDataReadyToSendPerSession(parameters))
			{
				lstTelemetryEvents = new List<TelemetryEvent>
				{
					TelemetryEvent.PresentScreenSummation,
					TelemetryEvent.PresentAppSummation,
					TelemetryEvent.RftSummation,
					TelemetryEvent.AcceptanceVerificationSummation,
					TelemetryEvent.SecondaryConnectedSummation,
					TelemetryEvent.LinkProtectedSummation,
					TelemetryEvent.VersionUsageSummation,
					TelemetryEvent.PluginDefinedUsageSummation,
					TelemetryEvent.PeerToPeerSummation
				};
			}
			return lstTelemetryEvents;
		}

		private static void TryAddJsonEventToList(TelemetryEvent telemetryEvent, ref List<TelemetryJson> list,
			ref SendParameters parameters)
		{

			// Events the telemetry manager reports as inactive are skipped before any database
			// read.
			if (!_coreRuntimeContext.TelemetryManager.EventIsActive(telemetryEvent))
			{
				return;
			}

			TelemetryJson telemetryJson = null;
			// The sizes of the Telemetry and Metadata identifier lists before retrieval are
			// compared afterwards to tell whether the retriever found any rows.
			var initialTelemetryCount = parameters.Identifiers.GetCountOfList(SqLiteTables.Telemetry);
			var initialMetadataCount = parameters.Identifiers.GetCountOfList(SqLiteTables.Metadata);
			// Each event type maps to one SqLitePlugin retriever; a type not listed here leaves
			// telemetryJson null and adds nothing.
			switch (telemetryEvent)
			{
				// Start of the hub events monthly section
				case TelemetryEvent.HardwareCollection:
					telemetryJson = SqLitePlugin.Instance.RetrieveHardwareCollection(ref parameters);
					break;

				case TelemetryEvent.ResolutionCollection:
					telemetryJson = SqLitePlugin.Instance.RetrieveResolutionCollection(ref parameters);
					break;

				case TelemetryEvent.TouchEnabledOnOff:
					telemetryJson = SqLitePlugin.Instance.RetrieveTouchEnabledCollection(ref parameters);
					break;

				case TelemetryEvent.DisplayCollection:
					telemetryJson = SqLitePlugin.Instance.RetrieveDisplayCollection(ref parameters);
					break;

				case TelemetryEvent.OsCollection:
					telemetryJson = SqLitePlugin.Instance.RetrieveOsCollection(ref parameters);
					break;

				case TelemetryEvent.CpuCollection:
					telemetryJson = SqLitePlugin.Instance.RetrieveCpuCollection(ref parameters);
					break;

				case TelemetryEvent.AmtCollection:
					telemetryJson = SqLitePlugin.Instance.RetrieveAmtCollection(ref parameters);
					break;

				case TelemetryEvent.LanguageLocale:
					telemetryJson = SqLitePlugin.Instance.RetrieveLanguageCollection(ref parameters);
					break;

				// Start of the session
				case TelemetryEvent.PresentScreenSummation:
					telemetryJson = SqLitePlugin.Instance.RetrievePresentScreenSummation(ref parameters);
					break;

				case TelemetryEvent.PresentAppSummation:
					telemetryJson = SqLitePlugin.Instance.RetrievePresentAnAppSummation(ref parameters);
					break;

				case TelemetryEvent.RftSummation:
					telemetryJson = SqLitePlugin.Instance.RetrieveRftSummation(ref parameters);
					break;

				case TelemetryEvent.AcceptanceVerificationSummation:
					telemetryJson = SqLitePlugin.Instance.RetrieveAvSummation(ref parameters);
					break;

				case TelemetryEvent.SecondaryConnectedSummation:
					telemetryJson = SqLitePlugin.Instance.RetrieveExtendedDisplaySummation(ref parameters);
					break;

				case TelemetryEvent.MeetingSummation:
					telemetryJson = SqLitePlugin.Instance.RetrieveMeetingSummation(ref parameters);
					break;

				case TelemetryEvent.PinProtectedSummation:
					telemetryJson = SqLitePlugin.Instance.RetrievePinSummation(ref parameters);
					break;

				case TelemetryEvent.LinkProtectedSummation:
					telemetryJson = SqLitePlugin.Instance.RetrieveLinkSummation(ref parameters);
					break;

				case TelemetryEvent.NumberofFilesShared:
					telemetryJson = SqLitePlugin.Instance.RetrieveFileSharedSummation(ref parameters);
					break;

				case TelemetryEvent.SessionLockAndUnlock:
					telemetryJson = SqLitePlugin.Instance.RetrieveLockSummation(ref parameters);
					break;

				case TelemetryEvent.ModerationUseSummation:
					telemetryJson = SqLitePlugin.Instance.RetrieveModerationSummation(ref parameters);
					break;

				case TelemetryEvent.RemoteViewsSummation:
					telemetryJson = SqLitePlugin.Instance.RetrieveRemoteViewsSummation(ref parameters);
					break;

				case TelemetryEvent.AnnotationsSummation:
					telemetryJson = SqLitePlugin.Instance.RetrieveAnnotationsSummation(ref parameters);
					break;

				case TelemetryEvent.SimultaneousSharingSession:
					telemetryJson = SqLitePlugin.Instance.RetrieveSimultaneousSharingSummation(ref parameters);
					break;

				case TelemetryEvent.ClosedCaptioningSummation:
					telemetryJson = SqLitePlugin.Instance.RetrieveTouchBackSummation(ref parameters);
					break;

				case TelemetryEvent.KpiProcessorMaxUsage:
					telemetryJson = SqLitePlugin.Instance.RetrieveProcessorMaxUsage(ref parameters);
					break;

				case TelemetryEvent.KpiProcessorMinUsage:
					telemetryJson = SqLitePlugin.Instance.RetrieveProcessorMinUsage(ref parameters);
					break;

				case TelemetryEvent.KpiProcessorAverageUsage:
					telemetryJson = SqLitePlugin.Instance.RetrieveProcessorAvgUsage(ref parameters);
					break;

				case TelemetryEvent.KpiMemoryMaxUsage:
					telemetryJson = SqLitePlugin.Instance.RetrieveMemoryMaxUsage(ref parameters);
					break;

				case TelemetryEvent.KpiMemoryMinimumUsage:
					telemetryJson = SqLitePlugin.Instance.RetrieveMemoryMinUsage(ref parameters);
					break;

				case TelemetryEvent.KpiMemoryAverageUsage:
					telemetryJson = SqLitePlugin.Instance.RetrieveMemoryAvgUsage(ref parameters);
					break;

				case TelemetryEvent.ConnectionsDataSendMax:
					telemetryJson = SqLitePlugin.Instance.RetrieveMaxDataSend(ref parameters);
					break;

				case TelemetryEvent.ConnectionsDataSendMin:
					telemetryJson = SqLitePlugin.Instance.RetrieveMinDataSend(ref parameters);
					break;

				case TelemetryEvent.ConnectionsDataSendAverage:
					telemetryJson = SqLitePlugin.Instance.RetrieveAvgDataSend(ref parameters);
					break;

				case TelemetryEvent.ConnectionsDataReceivedMax:
					telemetryJson = SqLitePlugin.Instance.RetrieveMaxDataReceived(ref parameters);
					break;

				case TelemetryEvent.ConnectionsDataReceivedMin:
					telemetryJson = SqLitePlugin.Instance.RetrieveMinDataReceived(ref parameters);
					break;

				case TelemetryEvent.ConnectionsDataReceivedAverage:
					telemetryJson = SqLitePlugin.Instance.RetrieveAvgDataReceived(ref parameters);
					break;

				case TelemetryEvent.ConnectionsDataLostMax:
					telemetryJson = SqLitePlugin.Instance.RetrieveDropPackets(ref parameters);
					break;

				case TelemetryEvent.VersionUsageSummation:
					telemetryJson = SqLitePlugin.Instance.RetrieveVersionSummation(ref parameters);
					break;

				case TelemetryEvent.PluginsUsedSummation:
					telemetryJson = SqLitePlugin.Instance.RetrievePluginsUsedSummation(ref parameters);
					break;

				case TelemetryEvent.ClientCountConnected:
					telemetryJson = SqLitePlugin.Instance.RetrieveUserConnectedSummation(ref parameters);
					break;

				case TelemetryEvent.PluginDefinedUsageSummation:
					telemetryJson = SqLitePlugin.Instance.RetrievePluginDefinedSummation(ref parameters);
					break;

				case TelemetryEvent.PeerToPeerSummation:
					telemetryJson = SqLitePlugin.Instance.RetrievePeerToPeerSummation(ref parameters);
					break;

				case TelemetryEvent.PreviewSummation:
					telemetryJson = SqLitePlugin.Instance.RetrievePreviewSummation(ref parameters);
					break;

				case TelemetryEvent.StartPresentSummation:
					telemetryJson = SqLitePlugin.Instance.RetrieveForceStartPresentingSummation(ref parameters);
					break;

				case TelemetryEvent.StopPresentSummation:
					telemetryJson = SqLitePlugin.Instance.RetrieveForceStopPresentingSummation(ref parameters);
					break;
			}
			if (telemetryJson == null)
			{
				return;
			}

			// A non-null result that added no identifiers to either list carries nothing new, so
			// it is dropped.
			if (initialTelemetryCount == parameters.Identifiers.GetCountOfList(SqLiteTables.Telemetry)
			    && initialMetadataCount == parameters.Identifiers.GetCountOfList(SqLiteTables.Metadata))
			{
				// Nothing to report on this event
				return;
			}

			// Metadata cannot have more than 250 members, so the Metadata list is limited to that maximum value
			// This should not happen, but is here as side effect prevention
			const int maxMetadataAmountOnASingleSend = 250;
			// For example 260 entries lose the last 10, leaving indexes 0 to 249.
			if (telemetryJson.Metadata.Count > maxMetadataAmountOnASingleSend)
			{
				telemetryJson.Metadata.RemoveRange(
					maxMetadataAmountOnASingleSend,
					telemetryJson.Metadata.Count - maxMetadataAmountOnASingleSend);
			}
			// Events are kept in retrieval order, and SplitList keeps that order when batching.
			list.Add(telemetryJson);
		}

		private static bool IsDataReadyToSendMonthly(SendParameters parameters)
		{
			return parameters.SubmitType == UploadType.Monthly;
		}

		private static bool IsDataReadyToSendPerSession(SendParameters parameters)
		{
			return parameters.SubmitType == UploadType.PerSession;
		}
	}
}
