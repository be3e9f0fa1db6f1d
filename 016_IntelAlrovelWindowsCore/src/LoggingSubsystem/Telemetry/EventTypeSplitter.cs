using Intel.Alrovel.Common.Telemetry;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Telemetry
{
    /// <summary>
    /// Used to split and filter telemetry events from a collection by event type and other filters
    /// </summary>
    public class EventTypeSplitter : IEventTypeSplitter
    {
        private readonly ICoreRuntimeContextAdapter _coreRuntimeContextAdapter;

        /// <summary>
        /// Initializes a new instance of the EventTypeSplitter class.
        /// </summary>
        /// <param name="coreRuntimeContextAdapter">The runtime context adapter.</param>
        /// <exception cref="ArgumentNullException"><paramref name="coreRuntimeContextAdapter"/> is <c>null</c>.</exception>
        public EventTypeSplitter(ICoreRuntimeContextAdapter coreRuntimeContextAdapter)
        {
            _coreRuntimeContextAdapter = coreRuntimeContextAdapter ?? throw new ArgumentNullException(nameof(coreRuntimeContextAdapter));
        }

        /// <summary>
        /// Filters the telemetry entities by the event type and session id.
        /// </summary>
        /// <param name="entities">The entities.</param>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="events">The events.</param>
        /// <returns>a list of telemetry entities</returns>
        public List<TelemetryEntity> GetEvents(List<TelemetryEntity> entities, Guid sessionId, params TelemetryEvent[] events)
        {
            // An empty events array matches nothing, so the result is empty rather than
            // unfiltered.
            var filteredEntities =
                entities
                    .Where(x => events.Any(e => e == x.TelemetryEvent) && x.SessionId == sessionId)
                    .ToList();

            return filteredEntities;
        }

        /// <summary>
        /// Gets the events based on the event type, session id and time stamps
        /// </summary>
        /// <param name="entities">The entities.</param>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="events">The events.</param>
        /// <returns>
        /// returns telemetry events based on whether the StartTimeStamp and EndTimeStamp are not equal
        /// </returns>
        public List<TelemetryEntity> GetPresentEvents(List<TelemetryEntity> entities, Guid sessionId, params TelemetryEvent[] events)
        {
            // Entities whose start and end are equal are left out, e.g. an event still open with
            // both stamps at the same instant.
            var filteredEntities =
                entities
                    .Where(x => events.Any(e => e == x.TelemetryEvent) && x.StartTimeStamp != x.EndTimeStamp && x.SessionId == sessionId)
                    .ToList();

            return filteredEntities;
        }

        /// <summary>
        /// Filters the telemetry entities by the event type and time stamps.
        /// </summary>
        /// <param name="entities">The entities.</param>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="events">The events.</param>
        /// <returns>
        /// a list of telemetry entities
        /// </returns>
        public List<TelemetryEntity> GetEventsByStartTimeStamp(List<TelemetryEntity> entities, Guid sessionId, DateTime startTime,
            DateTime endTime, params TelemetryEvent[] events)
        {
            // The session id is not used here; only event type and the window count. Start is
            // inclusive and end exclusive, so an entity ending exactly at endTime is excluded.
            var filteredEntities =
                entities
                    .Where(x => events.Any(e => e == x.TelemetryEvent)
                                    && x.StartTimeStamp >= startTime && x.EndTimeStamp < endTime)
                    .ToList();

            return filteredEntities;
        }

        /// <summary>
        /// Gets the last session ending.
        /// </summary>
        /// <param name="entities">The entities.</param>
        /// <param name="dateTime">The date time.</param>
        /// <returns>DateTime of the last session happening</returns>
        public DateTime GetLastSessionEnd(List<TelemetryEntity> entities, DateTime dateTime)
        {
            var startDateTime = dateTime;
            // Only SessionBegins entities that ended strictly before dateTime count; the latest of
            // those end stamps wins.
            var latestSession = entities
                .Where(x => x.EndTimeStamp < startDateTime && x.TelemetryEvent == TelemetryEvent.SessionBegins)
                .OrderByDescending(x => x.EndTimeStamp)
                .Select(x => x.EndTimeStamp)
                .FirstOrDefault();
            // With no match, FirstOrDefault yields default(DateTime), which is mapped to the Unix
            // epoch (1970-01-01) so callers get a usable lower bound.
            var result = latestSession == default(DateTime)
                         ? DateTimeOffset.FromUnixTimeMilliseconds(0).DateTime
                         : latestSession;

            return result;
        }

        /// <summary>
        /// Filters the entities between start and end time.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="allEntities">All entities.</param>
        /// <returns>a list of telemetry entities</returns>
        public List<TelemetryEntity> FilterEntitiesWithDateTime(DateTime startTime, DateTime endTime, IEnumerable<TelemetryEntity> allEntities)
        {
            // Same half-open window as GetEventsByStartTimeStamp: start inclusive, end exclusive.
            var result = allEntities.Where(entity => entity.StartTimeStamp >= startTime &&
                                                          entity.EndTimeStamp < endTime).ToList();
            return result;
        }

        /// <summary>
        /// Gets list of session from the telemetry entities
        /// </summary>
        /// <param name="entities">The entities.</param>
        /// <param name="deviceType">Type of the device.</param>
        /// <returns>
        /// List of sessions
        /// </returns>
        public List<Session> GetSessions(IEnumerable<TelemetryEntity> entities, DeviceType deviceType)
        {
            // A session is a SessionBegins entity of the current organisation, or one stored before
            // the organisation was known (empty OrgId). The organisation id is fetched once per entity.
            var sessions = entities
                .Where(x =>
                    x.TelemetryEvent == TelemetryEvent.SessionBegins &&
                    (x.OrgId == _coreRuntimeContextAdapter.GetOrganizationId() ||
                    x.OrgId == Guid.Empty))
                .Select(x => new Session
                {
                    SessionId = x.SessionId,
                    Start = x.StartTimeStamp,
                    End = x.EndTimeStamp,
                    DeviceType = deviceType,
                }).ToList();

            return sessions;
        }

        /// <summary>
        /// Gets the monthly session from the entities
        /// </summary>
        /// <param name="entities">The entities.</param>
        /// <param name="deviceType">Type of the device.</param>
        /// <returns>Monthly session</returns>
        public Session GetMonthlySession(IEnumerable<TelemetryEntity> entities, DeviceType deviceType)
        {
            // Returns null when no MonthlyCronSession entity exists; with several, only the first
            // in sequence order is used.
            var monthly = entities
                .Where(x => x.TelemetryEvent == TelemetryEvent.MonthlyCronSession)
                .Select(x => new Session
                {
                    SessionId = x.SessionId,
                    Start = x.StartTimeStamp,
                    End = x.EndTimeStamp,
                    DeviceType = deviceType,
                }).FirstOrDefault();

            return monthly;
        }
    }
}
