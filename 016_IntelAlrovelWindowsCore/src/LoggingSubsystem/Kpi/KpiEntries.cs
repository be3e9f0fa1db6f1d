/*
 * Holds immutable KPI data: KpiOptions pairs a server string with an enabled flag, and KpiEntity
 * carries one KPI event whose fields KpiEntityRepositoryForSqlite passes to SQLite.
 */
using Intel.Alrovel.Common.Kpi;
using System;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Kpi
{
    public class KpiOptions
    {
        public string KpiServer { get; }

        public bool KpiEnabled { get; }

        public KpiOptions(string kpiServer, bool kpiEnabled)
        {
            KpiServer = kpiServer;
            KpiEnabled = kpiEnabled;
        }
    }

    public class KpiEntity : Entity
    {
        public KpiEvent EventId { get; }

        public KpiType EventType { get; }

        public DateTime TimeStamp { get; }

        public string Data { get; }

        public string DeviceId { get; }

        public Guid Guid { get; }

        public KpiEntity(KpiEvent eventId, KpiType eventType, DateTime timeStamp, string data, string deviceId, Guid guid)
        {
            EventId = eventId;
            EventType = eventType;
            TimeStamp = timeStamp;
            TimeStamp = timeStamp;
            // Data and DeviceId must be non-null; the other fields are value types and accept any
            // value, including Guid.Empty.
            Data = data ?? throw new ArgumentNullException(nameof(data));
            DeviceId = deviceId ?? throw new ArgumentNullException(nameof(deviceId));
            Guid = guid;
        }
    }
}
