using Intel.Alrovel.Common.Kpi;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Telemetry;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry;
using Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging;
using System;
using System.Collections.Generic;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry
{
    /// <summary>
    /// This interface is to expose insert for Logs Telemetry and Kpi for Ranger.
    /// </summary>
    public interface ISqLitePluginForRangerPluginForTelemetry
    {
        #region Insert into Logging table

        /// <summary>
        /// Insert a log into sqlite
        /// </summary>
        /// <param name="severity">Severity log</param>
        /// <param name="source">Where was created this log</param>
        /// <param name="message">Message for log</param>
        /// <param name="timestamp">When was this log generated</param>
        /// <param name="status">Upload status</param>
        /// <returns></returns>
        bool InsertInto(LogLevel severity, string source, string message, DateTime timestamp, UploadStatus status);

        /// <summary>
        /// Insert a LogEntry into the db
        /// </summary>
        /// <param name="entries">Log entry to be saved</param>
        /// <param name="status">Upload status</param>
        /// <returns></returns>
        bool InsertInto(IEnumerable<LogEntry> entries, UploadStatus status);

        #endregion

        #region Insert into Telemetry table

        /// <summary>
        /// Insert a telemetryEvent into the db
        /// </summary>
        /// <param name="sessionId">Session</param>
        /// <param name="eventToSave">Telemetry event</param>
        /// <param name="source">Which plugin is sending this event</param>
        /// <param name="timestamp">Timestamp</param>
        /// <param name="metadata">Metadata specification</param>
        /// <param name="status">Upload status</param>
        /// <param name="organizationId">OrganizationId</param>
        /// <returns></returns>
        bool InsertInto(Guid sessionId, TelemetryEvent eventToSave, Guid source, DateTime timestamp, List<Metadata> metadata, UploadStatus status, Guid userId, string organizationId);

        #endregion

        #region Insert into Kpi table

        /// <summary>
        /// Insert a kpi log into sqlite
        /// </summary>
        /// <param name="eventToSave">Kpi event</param>
        /// <param name="eventType">The [Hub/Client] type for the kpi log</param>
        /// <param name="timestamp">Timestamp log</param>
        /// <param name="deviceId">Device which generate the kpi log</param>
        /// <param name="guid">Module guid for kpi log</param>
        /// <param name="data">Data used for the module.</param>
        /// <returns></returns>
        bool InsertInto(KpiEvent eventToSave, KpiType eventType, DateTime timestamp, string deviceId, Guid guid, string data = "");
        
        /// <summary>
        /// Insert a Log into SqLite but with the modules id for filtering.
        /// </summary>
        /// <param name="severity"></param>
        /// <param name="source"></param>
        /// <param name="message"></param>
        /// <param name="timestamp"></param>
        /// <param name="status"></param>
        /// <param name="module"></param>
        /// <returns></returns>
        bool InsertIntoModule(LogLevel severity, string source, string message, DateTime timestamp, UploadStatus status, Guid module);

        #endregion

        #region Update
        /// <summary>
        /// Update metric selected in Telemetry Event
        /// </summary>
        /// <param name="sessionId">Session</param>
        /// <param name="timestamp">TimeStamp log</param>
        /// <param name="userId">User Id</param>
        /// <param name="telemetryEvent">Telemetry event to check</param>
        /// <returns></returns>
        bool UpdateMetric(Guid sessionId, DateTime timestamp, Guid userId, TelemetryEvent telemetryEvent);

        #endregion

        #region Operations on registries
        /// <summary>
        /// Records the identifiers used when tagging telemetry and KPI rows; implementations decide
        /// which registry values are written.
        /// </summary>
        void UpdateRegistries(Identifiers ids);
        #endregion

        #region Parameters to send
        /// <summary>
        /// Each Retrieve method below summarises stored telemetry for the window described by the
        /// parameters. The parameters are passed by ref, so an implementation may update them, and
        /// the caller should reuse the returned copy for later calls in the same upload.
        /// </summary>
        TelemetryJson RetrievePresentScreenSummation(ref SendParameters parameters);
        /// <summary>
        /// Same contract as the other summation methods, applied to the "present an app" metric.
        /// </summary>
        TelemetryJson RetrievePresentAnAppSummation(ref SendParameters parameters);
        TelemetryJson RetrieveRftSummation(ref SendParameters parameters);
        TelemetryJson RetrieveAvSummation(ref SendParameters parameters);
        TelemetryJson RetrievePeerToPeerSummation(ref SendParameters parameters);
        TelemetryJson RetrieveExtendedDisplaySummation(ref SendParameters parameters);
        TelemetryJson RetrieveMeetingSummation(ref SendParameters parameters);
        TelemetryJson RetrievePinSummation(ref SendParameters parameters);
        TelemetryJson RetrieveLinkSummation(ref SendParameters parameters);
        TelemetryJson RetrieveLockSummation(ref SendParameters parameters);
        TelemetryJson RetrieveModerationSummation(ref SendParameters parameters);
        TelemetryJson RetrievePreviewSummation(ref SendParameters parameters);
        TelemetryJson RetrieveForceStartPresentingSummation(ref SendParameters parameters);
        TelemetryJson RetrieveForceStopPresentingSummation(ref SendParameters parameters);
        /// <summary>
        /// The processor, memory and data-transfer methods come in max, min and average triples
        /// over the same window, so a report normally asks for all three together.
        /// </summary>
        TelemetryJson RetrieveProcessorMaxUsage(ref SendParameters parameters);
        TelemetryJson RetrieveProcessorMinUsage(ref SendParameters parameters);
        TelemetryJson RetrieveProcessorAvgUsage(ref SendParameters parameters);
        TelemetryJson RetrieveMemoryMaxUsage(ref SendParameters parameters);
        TelemetryJson RetrieveMemoryMinUsage(ref SendParameters parameters);
        TelemetryJson RetrieveMemoryAvgUsage(ref SendParameters parameters);
        TelemetryJson RetrieveMaxDataSend(ref SendParameters parameters);
        TelemetryJson RetrieveMinDataSend(ref SendParameters parameters);
        TelemetryJson RetrieveAvgDataSend(ref SendParameters parameters);
        TelemetryJson RetrieveMaxDataReceived(ref SendParameters parameters);
        TelemetryJson RetrieveMinDataReceived(ref SendParameters parameters);
        TelemetryJson RetrieveAvgDataReceived(ref SendParameters parameters);
        /// <summary>
        /// Dropped-packet totals for the window held in the parameters.
        /// </summary>
        TelemetryJson RetrieveDropPackets(ref SendParameters parameters);
        TelemetryJson RetrieveVersionSummation(ref SendParameters parameters);
        TelemetryJson RetrieveFileSharedSummation(ref SendParameters parameters);
        /// <summary>
        /// The Collection methods report descriptive values such as hardware, resolution, OS, CPU
        /// and language, not counted events.
        /// </summary>
        TelemetryJson RetrieveHardwareCollection(ref SendParameters parameters);
        TelemetryJson RetrieveResolutionCollection(ref SendParameters parameters);
        TelemetryJson RetrieveTouchEnabledCollection(ref SendParameters parameters);
        TelemetryJson RetrieveDisplayCollection(ref SendParameters parameters);
        TelemetryJson RetrieveOsCollection(ref SendParameters parameters);
        TelemetryJson RetrieveCpuCollection(ref SendParameters parameters);
        TelemetryJson RetrieveAmtCollection(ref SendParameters parameters);
        TelemetryJson RetrieveLanguageCollection(ref SendParameters parameters);
        /// <summary>
        /// Summation of events that plugins define themselves, as opposed to the core metrics
        /// above.
        /// </summary>
        TelemetryJson RetrievePluginDefinedSummation(ref SendParameters parameters);
        TelemetryJson RetrieveUserConnectedSummation(ref SendParameters parameters);
        TelemetryJson RetrievePluginsUsedSummation(ref SendParameters parameters);
        TelemetryJson RetrieveRemoteViewsSummation(ref SendParameters parameters);
        TelemetryJson RetrieveAnnotationsSummation(ref SendParameters parameters);
        TelemetryJson RetrieveTouchBackSummation(ref SendParameters parameters);
        TelemetryJson RetrieveSimultaneousSharingSummation(ref SendParameters parameters);

        /// <summary>
        /// Clears stored data. Call it only after every summation needed for an upload has been
        /// retrieved, because later retrievals would find nothing.
        /// </summary>
        void CleanDatabase();

        #endregion
        /// <summary>
        /// Returns one parameter set per session to upload for this device type. The list may be
        /// empty when no session has data.
        /// </summary>
        List<SendParameters> RetrieveSessionParameters(DeviceType deviceType);
        /// <summary>
        /// Returns a single parameter set that covers the monthly upload window for this device
        /// type.
        /// </summary>
        SendParameters RetrieveMonthlyParameters(DeviceType deviceType);
    }
}
