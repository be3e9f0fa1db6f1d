using System;
using System.Collections.Generic;
using Intel.Alrovel.Common.Telemetry;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Telemetry
{
    /// <summary>
    /// Filters telemetry by event type, session and time, and builds sessions from it. Time windows
    /// include their start and exclude their end.
    /// </summary>
    public interface IEventTypeSplitter
    {
        /// <summary>
        /// Filters the telemetry entities by the event type and session id.
        /// </summary>
        /// <param name="entities">The entities.</param>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="events">The events.</param>
        /// <returns>a list of telemetry entities</returns>
        List<TelemetryEntity> GetEvents(List<TelemetryEntity> entities, Guid sessionId, params TelemetryEvent[] events);

        /// <summary>Filters the telemetry entities by the event type and session id.</summary>
        /// <param name="entities">The entities.</param>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="events">The events.</param>
        /// <returns>returns telemetry events based on whether the StartTimeStamp and EndTimeStamp are not equal</returns>
        List<TelemetryEntity> GetPresentEvents(List<TelemetryEntity> entities, Guid sessionId, params TelemetryEvent[] events);


        /// <summary>
        /// Filters the telemetry entities by the event type and time stamps.
        /// </summary>
        /// <param name="entities">The entities.</param>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="events">The events.</param>
        /// <returns>a list of telemetry entities</returns>
        List<TelemetryEntity> GetEventsByStartTimeStamp(List<TelemetryEntity> entities, Guid sessionId, DateTime startTime, DateTime endTime, params TelemetryEvent[] events);

        /// <summary>
        /// Gets the last session ending.
        /// </summary>
        /// <param name="entities">The telemetry entities.</param>
        /// <param name="dateTime">The current time</param>
        /// <returns>DateTime of the last session ending</returns>
        DateTime GetLastSessionEnd(List<TelemetryEntity> entities, DateTime dateTime);

        /// <summary>
        /// Filters the entities between start and end time.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="allEntities">All entities.</param>
        /// <returns>a list of telemetry entities</returns>
        List<TelemetryEntity> FilterEntitiesWithDateTime(DateTime startTime, DateTime endTime,
            IEnumerable<TelemetryEntity> allEntities);

        /// <summary>
        /// Gets list of session from the telemetry entities
        /// </summary>
        /// <param name="entities">The entities.</param>
        /// <param name="deviceType">Type of the device.</param>
        /// <returns>
        /// List of sessions
        /// </returns>
        List<Session> GetSessions(IEnumerable<TelemetryEntity> entities, DeviceType deviceType);

        /// <summary>
        /// Gets the monthly session from the entities
        /// </summary>
        /// <param name="entities">The entities.</param>
        /// <param name="deviceType">Type of the device.</param>
        /// <returns>Monthly session</returns>
        Session GetMonthlySession(IEnumerable<TelemetryEntity> entities, DeviceType deviceType);
    }
}
