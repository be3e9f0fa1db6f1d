/*
 * Stores telemetry records through a SQLite telemetry manager and defines the immutable
 * TelemetryEntity they are built from. Write inserts a row and, when the end time differs from the
 * start, follows with an end-time update keyed by event, user and session; the batch overload
 * repeats this per record.
 */
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry;
using Intel.Alrovel.Common.Telemetry;
using System;
using System.Collections.Generic;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Telemetry
{
    public class TelemetryEntityRepositoryForSqlite : ITelemetryEntityRepository
    {
        private readonly ISqLitePluginForTelemetryManager _sqLitePluginForTelemetryManager;
        public TelemetryEntityRepositoryForSqlite(ISqLitePluginForTelemetryManager sqLitePluginForModuleTelemetryManager)
        {
            _sqLitePluginForTelemetryManager = sqLitePluginForModuleTelemetryManager ?? throw new ArgumentNullException("sqLitePluginForModuleTelemetryManager");
        }

        public void Write(TelemetryEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }
            // An empty org GUID is stored as an empty string, any other as its standard text form.
            string orgId = entity.OrgId == Guid.Empty ? string.Empty : entity.OrgId.ToString();            
            UploadStatus uploadStatus = UploadStatus.NotUploaded;
            // The row is inserted open (end = start); an entity that already has its end time,
            // such as a session marker, is closed at once, others later through
            // UpdateTelemetryEntityEndTimeStamp. New rows always start as NotUploaded.
            _sqLitePluginForTelemetryManager.InsertInto(
                entity.SessionId,
                entity.TelemetryEvent,
                entity.Source,
                entity.StartTimeStamp,
                entity.MetaDataCollection,
                uploadStatus,
                entity.UserId,
                orgId);
            if (entity.EndTimeStamp != entity.StartTimeStamp)
            {
                UpdateTelemetryEntityEndTimeStamp(entity.TelemetryEvent, entity.UserId, entity.SessionId, entity.EndTimeStamp);
            }
        }

        /// <summary>
        /// Writes one record at a time with no rollback here, so a null element throws only after
        /// the records before it were written.
        /// </summary>
        public void Write(IEnumerable<TelemetryEntity> entities)
        {
            if (entities == null)
            {
                throw new ArgumentNullException("entities");
            }

            foreach (TelemetryEntity entity in entities)
            {
                this.Write(entity);
            }
        }

        /// <summary>
        /// Forwards session, end time, user and event to UpdateMetric and returns its result; which
        /// rows it matches is decided there.
        /// </summary>
        public bool UpdateTelemetryEntityEndTimeStamp(TelemetryEvent telemetryEvent, Guid userId, Guid sessionId,
            DateTime endTimestamp)
        {
            return _sqLitePluginForTelemetryManager.UpdateMetric(sessionId, endTimestamp, userId, telemetryEvent);
        }
    }
    /// <summary>
    /// Immutable telemetry record; Id holds the stored row id, which the converters copy into their
    /// identifier lists.
    /// </summary>
    public class TelemetryEntity : Entity
    {
        public int Id { get; }
        public Guid SessionId { get; }
        public Guid UserId { get; }
        public TelemetryEvent TelemetryEvent { get; }
        public DateTime StartTimeStamp { get; }
        public DateTime EndTimeStamp { get; }
        public Guid Source { get; }
        public Guid OrgId { get; }
        public List<Metadata> MetaDataCollection { get; }

        /// <summary>
        /// For records not yet stored: Id is set to -1.
        /// </summary>
        public TelemetryEntity(
            Guid sessionId,
            Guid userId,
            TelemetryEvent telemetryEvent,
            DateTime startTimeStamp,
            DateTime endTimeStamp,
            Guid source,
            Guid orgId,
            List<Metadata> metaDataCollection)
            : this(-1, sessionId, userId, telemetryEvent, startTimeStamp, endTimeStamp, source, orgId, metaDataCollection)
        {
        }

        public TelemetryEntity(
            int id,
            Guid sessionId,
            Guid userId,
            TelemetryEvent telemetryEvent,
            DateTime startTimeStamp,
            DateTime endTimeStamp,
            Guid source,
            Guid orgId,
            List<Metadata> metaDataCollection)
        {
            this.SessionId = sessionId;
            this.UserId = userId;
            this.TelemetryEvent = telemetryEvent;
            this.StartTimeStamp = startTimeStamp;
            this.EndTimeStamp = endTimeStamp;
            this.Source = source;
            this.OrgId = orgId;
            // Metadata is required, since the converters iterate this list without null checks.
            this.MetaDataCollection = metaDataCollection ?? throw new ArgumentNullException("metaDataCollection");
            this.Id = id;
        }

        /// <summary>
        /// Creates a record with no user, no source and an empty metadata list; Id is never
        /// assigned, so it stays 0 rather than -1.
        /// </summary>
        public TelemetryEntity(Guid sessionId,
            TelemetryEvent telemetryEvent,
            DateTime startTimeStamp,
            DateTime endTimeStamp,
            Guid orgId)
        {
            this.SessionId = sessionId;
            this.UserId = Guid.Empty;
            this.TelemetryEvent = telemetryEvent;
            this.StartTimeStamp = startTimeStamp;
            this.EndTimeStamp = endTimeStamp;
            this.Source = Guid.Empty;
            this.OrgId = orgId;
            this.MetaDataCollection = new List<Metadata>();
        }
    }
}
