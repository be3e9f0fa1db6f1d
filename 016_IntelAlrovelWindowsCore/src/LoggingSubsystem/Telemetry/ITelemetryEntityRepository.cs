using Intel.Alrovel.Common.Telemetry;
using System;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Telemetry
{
    /// <summary>
    /// Interface to get list of Telemetries without EndTimeStamp
    /// </summary>
    public interface ITelemetryEntityRepository : IWriteOnlyRepository<TelemetryEntity>
    {
        /// <summary>
        /// Update TelemetryEntity for set end_timestamp
        /// </summary>
        /// <param name="telemetryEvent">TelemetryEvent to check</param>
        /// <param name="userId">User Id</param>
        /// <param name="sessionId">Session Id</param>
        /// <param name="endTimestamp">Datetime to set end_timestamp</param>
        /// <returns>True if the end_timestamp is set, otherwise false</returns>
        bool UpdateTelemetryEntityEndTimeStamp(TelemetryEvent telemetryEvent, Guid userId, Guid sessionId, DateTime endTimestamp);
    }
}
