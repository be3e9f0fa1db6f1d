using System;
using System.Collections.Generic;
using Intel.Alrovel.Common.Telemetry;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry
{
    /// <summary>
    /// This interface is to expose insert just for TelemetryManager
    /// </summary>
    public interface ISqLitePluginForTelemetryManager
    {
        #region Insert into Telemetry

        /// <summary>
        /// Insert a telemetryEvent into the db
        /// </summary>
        /// <param name="sessionId">Session</param>
        /// <param name="eventToSave">Telemetry event</param>
        /// <param name="source">Which plugin is sending this event</param>
        /// <param name="timestamp"></param>
        /// <param name="metadata">Metadata specification</param>
        /// <param name="status">Upload status</param>
        /// <param name="organizationId">OrganizationId</param>
        /// <returns></returns>
        bool InsertInto(Guid sessionId, TelemetryEvent eventToSave, Guid source, DateTime timestamp, List<Metadata> metadata, UploadStatus status, Guid userId, string organizationId);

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
    }
}
