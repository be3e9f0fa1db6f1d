/*
 * Records usage telemetry for a few modules and stores each event through the telemetry entity
 * repository. Each public method filters on a hard-coded module id, picks an event and a Single,
 * Start or Stop type, and hands off to LogEvent. LogEvent drops everything unless the user has
 * accepted the privacy statement. StartSession must run first, because it caches the session id
 * that every record carries and creates the client list that LogRemoteView reads. Presentation
 * start and stop are paired through fields: the Set methods choose the events, LogPresentingStart
 * records what it opened, and LogPresentingStop closes those same events.
 */
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Common.Telemetry;
using Intel.Alrovel.Windows.Core.LoggingSubsystem;
using Intel.Alrovel.Windows.Core.LoggingSubsystem.Telemetry;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry
{
    public class ModuleTelemetryManager : MarshalByRefObjectBase, IModuleTelemetry
    {
        private const int MaxNumberOfParameters = 10;

        /// <summary>
        /// _technology and _type hold the events the next LogPresentingStart will open; the
        /// _last…Started fields hold the events it did open, for LogPresentingStop to close.
        /// </summary>
        private TelemetryEvent _technology;
        private TelemetryEvent _type;
        private TelemetryEvent _lastTechnologyStarted;
        private TelemetryEvent _lastTypeStarted;
        /// <summary>
        /// Session for which SamePresentation was last logged; it starts as Guid.Empty.
        /// </summary>
        private Guid _lastSessionSaved;
        private Guid _currentSession;
        private List<Guid> _clientsViewing;
        private DateTime _lastTouchBackLog;
        private readonly IModuleLoggingManager _moduleLoggingManager;
        private readonly ICoreRuntimeContextAdapter _coreRuntimeContextAdapter;
        private readonly ITelemetryEntityRepository _telemetryEntityRepositoryForSqlite;

        /// <summary>
        /// Each dependency is required, and a null one throws ArgumentNullException. The touch-back
        /// throttle clock starts here, so touch-back calls within the first 100 ms after
        /// construction are dropped.
        /// </summary>
        public ModuleTelemetryManager(IModuleLoggingManager moduleLoggingManager, ICoreRuntimeContextAdapter coreRuntimeContextAdapter, ITelemetryEntityRepository telemetryEntityRepositoryForSqlite)
        {
            _moduleLoggingManager = moduleLoggingManager ?? throw new ArgumentNullException(nameof(moduleLoggingManager));
            _coreRuntimeContextAdapter = coreRuntimeContextAdapter ?? throw new ArgumentNullException(nameof(coreRuntimeContextAdapter));
            _lastTouchBackLog = DateTime.UtcNow;

            _telemetryEntityRepositoryForSqlite = telemetryEntityRepositoryForSqlite ?? throw new ArgumentNullException(nameof(telemetryEntityRepositoryForSqlite));
        }

        /// <summary>
        /// Starts the session.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        public void StartSession(object sender, EventArgs e)
        {
            // Replacing the list means each client is logged at most once per session by
            // LogRemoteView.
            _currentSession = _coreRuntimeContextAdapter.GetCurrentSessionId();
            _clientsViewing = new List<Guid>();
        }

        private Guid GetSessionId()
        {
            // Guid.Empty until StartSession has run.
            return _currentSession;
        }

        public void OnStartSession(object sender, Intel.Alrovel.Common.Core.UserInfo userInfo)
        {
            StartSession(sender, EventArgs.Empty);
        }

        public void EndSession(object sender, EventArgs e) { }

        public void OnEndSession(object sender, Intel.Alrovel.Common.Core.UserInfo userInfo)
        {
            EndSession(sender, EventArgs.Empty);
        }

        public void LogAnnotation(Guid moduleId)
        {
            // Only this one hard-coded module id produces annotation events; any other id returns
            // without logging.
            if (moduleId != new Guid("6E74DE91-1458-4793-9110-50DD087E6FCF"))
                return;
            LogEvent(TelemetryEvent.LogAnnotations, TelemetryType.Single, moduleId, DateTime.UtcNow, _coreRuntimeContextAdapter.GetUserId());
        }

        public void LogTouchBack(Guid moduleId)
        {
            if (moduleId != new Guid("6E74DE91-1458-4793-9110-50DD087E6FCF"))
                return;
            // Touch-back events are throttled to one per 100 ms. With the last one logged at 0 ms,
            // a call at 40 ms is dropped, and a call at 150 ms is logged and becomes the new
            // reference point.
            if (DateTime.UtcNow.Subtract(_lastTouchBackLog).TotalMilliseconds < 100)
                return;
            _lastTouchBackLog = DateTime.UtcNow;
            LogEvent(TelemetryEvent.TouchBackOn, TelemetryType.Single, moduleId, DateTime.UtcNow, _coreRuntimeContextAdapter.GetUserId());
        }
        public void LogPresentingStop(Guid moduleId)
        {
            if (moduleId != new Guid("6E74DE91-1458-4793-9110-50DD087E6FCF"))
            {
                return;
            }
            // Closes the events recorded by the last LogPresentingStart, the technology event
            // first and then the type event.
            LogEvent(_lastTechnologyStarted, TelemetryType.Stop, moduleId, DateTime.UtcNow, _coreRuntimeContextAdapter.GetUserId());
            LogEvent(_lastTypeStarted, TelemetryType.Stop, moduleId, DateTime.UtcNow, _coreRuntimeContextAdapter.GetUserId());
        }
        public void SetPresentingStartTechnology(TelemetryEvent technology)
        {
            _technology = technology;
        }

        public void SetPresentingStartType(TelemetryEvent type)
        {
            _type = type;
        }

        public void LogPresentingStart(Guid moduleId)
        {
            if (moduleId != new Guid("6E74DE91-1458-4793-9110-50DD087E6FCF"))
            {
                return;
            }
            LogEvent(_technology, TelemetryType.Start, moduleId, DateTime.UtcNow, _coreRuntimeContextAdapter.GetUserId());
            _lastTechnologyStarted = _technology;
            // On a Hub device only the technology event is opened. The type event is skipped, and
            // _lastTypeStarted keeps its earlier value, which LogPresentingStop will still stop.
            if (_coreRuntimeContextAdapter.GetDeviceType() == DeviceType.Hub)
            {
                return;
            }
            LogEvent(_type, TelemetryType.Start, moduleId, DateTime.UtcNow, _coreRuntimeContextAdapter.GetUserId());
            _lastTypeStarted = _type;
        }

        public void LogSimultaneousScreenSharing(Guid moduleId)
        {
            if (moduleId != new Guid("6E74DE91-1458-4793-9110-50DD087E6FCF"))
            {
                return;
            }
            // Logged once per session: the first call in a session records the event, and later
            // calls with the same session id do nothing. Because _lastSessionSaved starts at
            // Guid.Empty, calls made before StartSession log nothing.
            if (_lastSessionSaved != GetSessionId())
            {
                _lastSessionSaved = GetSessionId();
                LogEvent(TelemetryEvent.SamePresentation, TelemetryType.Single, moduleId, DateTime.UtcNow, _coreRuntimeContextAdapter.GetUserId());
            }
        }

        public void LogExtendedDisplayStart(Guid moduleId)
        {
            if (moduleId != new Guid("6E74DE91-1458-4793-9110-50DD087E6FCF"))
            {
                return;
            }
            LogEvent(TelemetryEvent.EndpointExtension, TelemetryType.Start, moduleId, DateTime.UtcNow, _coreRuntimeContextAdapter.GetUserId());
        }

        public void LogTelemetryEvent(Guid moduleId, List<KeyValuePair<string, string>> parameters)
        {
            try
            {
                // A null list, or one with more than ten parameters, is dropped silently without
                // logging an error.
                if (parameters == null)
                {
                    return;
                }

                if (parameters.Count > MaxNumberOfParameters)
                {
                    return;
                }

                List<Metadata> metadataAccumulator = new List<Metadata>();
                Dictionary<string, int> keyOccurrencesForIndexingAccumulator = new Dictionary<string, int>();

                foreach (var parameter in parameters)
                {
                    Metadata metadata = new Metadata();
                    metadata.Key = parameter.Key;
                    metadata.Value = parameter.Value;
                    int indexForKeyOccurrence = 0;
                    // Repeated entries get increasing indexes so they can be told apart. The first
                    // gets 0. Each later one, for which Contains finds an equal Metadata already
                    // collected, gets the next number for its key, so three equal parameters are
                    // indexed 0, 1 and 2. What counts as equal is decided by Metadata's own
                    // equality.
                    if (metadataAccumulator.Contains(metadata))
                    {
                        if (keyOccurrencesForIndexingAccumulator.TryGetValue(metadata.Key, out indexForKeyOccurrence))
                        {
                            ++indexForKeyOccurrence;
                            // Remove followed by Add replaces the stored count for the key.
                            keyOccurrencesForIndexingAccumulator.Remove(metadata.Key);
                            keyOccurrencesForIndexingAccumulator.Add(metadata.Key, indexForKeyOccurrence);
                        }
                        else
                        {
                            indexForKeyOccurrence = 1;
                            keyOccurrencesForIndexingAccumulator.Add(metadata.Key, indexForKeyOccurrence);
                        }
                    }

                    metadata.Index = indexForKeyOccurrence;
                    metadataAccumulator.Add(metadata);
                }

                LogEvent(TelemetryEvent.CollateralReport, TelemetryType.Single, moduleId, DateTime.UtcNow, _coreRuntimeContextAdapter.GetUserId(), metadataAccumulator);
            }
            catch (Exception e)
            {
                // Any exception while building or writing the event is logged against the module
                // instead of reaching the caller.
                _moduleLoggingManager.LogException(moduleId, GetType().Name, "At LogTelemetryEvent", e);
            }
        }

        public void LogFileShared(Guid moduleId, string fileName)
        {
            // Accepts a different hard-coded module id from the other methods.
            if (moduleId != new Guid("56E2E3A4-A649-42C5-A67E-D7B20C3F0A3E"))
            {
                return;
            }

            // Lowercasing with the invariant culture keeps the stored name independent of the
            // user's locale. A null fileName throws NullReferenceException here, and it is not
            // caught in this method.
            fileName = fileName.ToLower(CultureInfo.InvariantCulture);
            var metadataAccumulator = new List<Metadata>();
            Metadata metadata = new Metadata() { Key = "File shared", Value = fileName };
            metadataAccumulator.Add(metadata);
            LogEvent(TelemetryEvent.SharingDocument, TelemetryType.Single, moduleId, DateTime.UtcNow, _coreRuntimeContextAdapter.GetUserId(), metadataAccumulator);
        }

        /// <summary>
        /// Shared sink for every public method. A Stop updates the end time of the entity matched
        /// by event, user and current session. Any other type writes a new entity whose start and
        /// end times are both the given timestamp, with an empty metadata list when none is passed.
        /// </summary>
        private void LogEvent(TelemetryEvent telemetryEvent, TelemetryType telemetryType, Guid source, DateTime timestamp, Guid userId, List<Metadata> metadata = null)
        {
            if (!_coreRuntimeContextAdapter.DoesUserAcceptPrivacyStatement())
                return;

            Guid sessionId = GetSessionId();

            // Drops cached culture data so that culture-dependent values read afterwards reflect
            // the current system settings.
            CultureInfo.CurrentCulture.ClearCachedData();
            // Callers pass DateTime.UtcNow, whose Kind is Utc, so this leaves it unchanged; a
            // Local value would be converted.
            timestamp = timestamp.ToUniversalTime();
            if (telemetryType == TelemetryType.Stop)
            {
                DateTime timestampCopy = timestamp;
                _telemetryEntityRepositoryForSqlite.UpdateTelemetryEntityEndTimeStamp(telemetryEvent, userId, sessionId, timestampCopy);
            }
            else
            {
                DateTime timestampCopy = timestamp;
                DateTime timestampCopyTwo = timestamp;
                TelemetryEntity telemetryEntity = new TelemetryEntity(sessionId, userId, telemetryEvent, timestampCopy, timestampCopyTwo, source, _coreRuntimeContextAdapter.GetOrganizationId(), metadata ?? new List<Metadata>());
                _telemetryEntityRepositoryForSqlite.Write(telemetryEntity);
            }
        }

        public void LogRemoteView(Guid moduleId, Guid client)
        {
            if (moduleId != new Guid("964767AA-99E7-42ff-BD0B-B2A030EB5658"))
                return;
            // _clientsViewing is created by StartSession, so this method needs a session to have
            // started. A client already seen in the session is not logged again.
            if (_clientsViewing.Contains(client))
            {
                return;
            }
            _clientsViewing.Add(client);
            LogEvent(TelemetryEvent.RemoteViewing, TelemetryType.Single, moduleId, DateTime.UtcNow, _coreRuntimeContextAdapter.GetUserId());
        }
    }
}
