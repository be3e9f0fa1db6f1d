/*
 * Writes KPI entities into SQLite through the injected plugin, with one InsertInto call per
 * entity. When the shouldLog flag given at construction is false, writes are accepted and dropped.
 */
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry;
using System;
using System.Collections.Generic;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Kpi
{
    public class KpiEntityRepositoryForSqlite : IWriteOnlyRepository<KpiEntity>
    {
        private readonly ISqLitePluginForKpiManager _sqLitePluginForKpiManager;
        private readonly bool _shouldLog;

        public KpiEntityRepositoryForSqlite(ISqLitePluginForKpiManager sqLitePluginForKpiManager, bool shouldLog)
        {
            _sqLitePluginForKpiManager = sqLitePluginForKpiManager ?? throw new ArgumentNullException(nameof(sqLitePluginForKpiManager));
            _shouldLog = shouldLog;
        }

        public void Write(KpiEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            // A null entity still throws before this check, so argument validation does not depend
            // on the logging flag.
            if (!_shouldLog)
            {
                return;
            }

            _sqLitePluginForKpiManager.InsertInto(entity.EventId, entity.EventType, entity.TimeStamp, entity.DeviceId, entity.Guid, entity.Data);
        }

        public void Write(IEnumerable<KpiEntity> entities)
        {
            if (entities == null)
            {
                throw new ArgumentNullException(nameof(entities));
            }

            // Each entity goes through the single-item Write, so a null element throws partway and
            // the entities before it are already inserted.
            foreach (var e in entities)
            {
                Write(e);
            }
        }
    }
}
