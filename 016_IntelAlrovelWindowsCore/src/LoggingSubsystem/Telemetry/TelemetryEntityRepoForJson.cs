/*
 * Holds started telemetry entities in an in-memory list until their end time is known, then writes
 * them to the wrapped repository. UpdateTelemetryEntityEndTimeStamp builds copies of matching
 * entries with the given end time, removes the originals from the list and writes the copies. The
 * list is cleared when the client connection is lost or the hub session ends, depending on which
 * constructor built the instance, and entries cleared that way are never written. Plain Write
 * calls bypass the list and go straight to the repository.
 */
using System;
using System.Collections.Generic;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Telemetry;
using Intel.Alrovel.Windows.Core.Connection.Client;
using Intel.Alrovel.Windows.Core.Connection.Hub;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Telemetry
{
    public class TelemetryEntityRepoForJson : ITelemetryEntityRepository
    {
        private readonly IWriteOnlyRepository<TelemetryEntity> _telemetryEntityRepo;
        /// <summary>
        /// Guards every read and change of _cache, since adds, updates and clears can come from
        /// different threads.
        /// </summary>
        private readonly object _cacheLock = new object();
        private readonly List<TelemetryEntity> _cache = new List<TelemetryEntity>();

        /// <summary>
        ///  Creates a TelemetryEntityRepo using a ClientConnectionManager.
        /// </summary>
        /// <exception cref="ArgumentNullException" />
        public TelemetryEntityRepoForJson(IWriteOnlyRepository<TelemetryEntity> telemetryEntityRepo, IClientConnectionManager connectionManager)
        {
            if (connectionManager == null)
            {
                throw new ArgumentNullException(nameof(connectionManager));
            }

            // This instance clears on ConnectionLost only; the hub constructor subscribes to
            // EndSession instead.
            connectionManager.ConnectionLost += ConnectionManager_ConnectionLost;
            _telemetryEntityRepo = telemetryEntityRepo ?? throw new ArgumentNullException(nameof(telemetryEntityRepo));
        }

        /// <summary>
        ///  Creates a TelemetryEntityRepo using a HubConnectionManager.
        /// </summary>
        /// <exception cref="ArgumentNullException" />
        public TelemetryEntityRepoForJson(IWriteOnlyRepository<TelemetryEntity> telemetryEntityRepo, IHubConnectionManager connectionManager)
        {
            if (connectionManager == null)
            {
                throw new ArgumentNullException(nameof(connectionManager));
            }

            connectionManager.EndSession += ConnectionManager_EndSession;

            _telemetryEntityRepo = telemetryEntityRepo ?? throw new ArgumentNullException(nameof(telemetryEntityRepo));
        }

        public void WriteTelemetryEntityWithStartTimeStamp(TelemetryEntity telemetryEntity)
        {
            if (telemetryEntity == null)
            {
                throw new ArgumentNullException(nameof(telemetryEntity));
            }

            lock (_cacheLock)
            {
                // Not written yet; it is written only after a matching end-time update.
                _cache.Add(telemetryEntity);
            }
        }

        public bool UpdateTelemetryEntityEndTimeStamp(TelemetryEvent telemetryEvent, Guid userId, Guid sessionId, DateTime endTimestamp)
        {
            var updated = new List<TelemetryEntity>();

            lock (_cacheLock)
            {
                // UserId, SessionId and event type must all match; every match is updated, not
                // just the first.
                var matchingEntities = _cache.FindAll(x => x.UserId == userId && x.SessionId == sessionId && x.TelemetryEvent == telemetryEvent);
                foreach (var matchingEntity in matchingEntities)
                {
                    // Same Id and every field of the original, with only the end time replaced.
                    var updatedEntity = new TelemetryEntity(matchingEntity.Id, matchingEntity.SessionId, matchingEntity.UserId, matchingEntity.TelemetryEvent, matchingEntity.StartTimeStamp, endTimestamp, matchingEntity.Source, matchingEntity.OrgId, matchingEntity.MetaDataCollection);
                    updated.Add(updatedEntity);
                    // Removing inside the loop is allowed because FindAll returned a separate
                    // list, not a view of _cache.
                    _cache.Remove(matchingEntity);
                }
            }
            // Written outside the lock so the write does not block other cache callers; with no
            // matches an empty sequence is passed and false is returned.
            Write(updated);
            return updated.Count > 0;
        }

        public void Write(TelemetryEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            _telemetryEntityRepo.Write(entity);
        }

        public void Write(IEnumerable<TelemetryEntity> entities)
        {
            if (entities == null)
            {
                throw new ArgumentNullException(nameof(entities));
            }

            _telemetryEntityRepo.Write(entities);
        }

        /// <summary>
        /// Clears the cache.
        /// </summary>
        private void ClearCache()
        {
            lock (_cacheLock)
            {
                // Drops entries still waiting for an end time; they are never written.
                _cache.Clear();
            }
        }

        private void ConnectionManager_ConnectionLost(object sender, UserInfo e)
        {
            ClearCache();
        }

        private void ConnectionManager_EndSession(object sender, EventArgs e)
        {
            ClearCache();
        }
    }
}
