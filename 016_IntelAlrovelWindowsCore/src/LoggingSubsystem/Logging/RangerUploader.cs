/*
 * Uploads cached log entries to a Ranger service as JSON, in batches of 250. A batch whose send
 * fails is written back to the cache, minus entries older than 30 days.
 */
using Intel.Alrovel.Windows.Core.Utils;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using System;
using System.Linq;
using Intel.Alrovel.Utilities.Helper;
using Newtonsoft.Json;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    public class RangerUploader : IRangerUploader
    {
        private const int BatchSize = 250;
        private const uint ExpiredDays = 30;
        private readonly INetwork _network;
        private readonly IRepository<LogEntryEntity> _rangerCacheRepo;
        private readonly IExpirationHelper _expirationHelper;

        public RangerUploader(INetwork network, IRepository<LogEntryEntity> rangerCacheRepo, IExpirationHelper expirationHelper)
        {
            _network = network ?? throw new ArgumentNullException(nameof(network));
            _rangerCacheRepo = rangerCacheRepo ?? throw new ArgumentNullException(nameof(rangerCacheRepo));
            _expirationHelper = expirationHelper ?? throw new ArgumentNullException(nameof(expirationHelper));
        }

        public void UploadLogs(IRangerService rangerService)
        {
            var safeRangerService = rangerService ?? throw new ArgumentNullException(nameof(rangerService));

            // Materialized once so that batching slices a fixed snapshot.
            var entityArray = _rangerCacheRepo.GetEntities().ToArray();
            var index = 0;
            while (index < entityArray.Length)
            {
                // Example: 600 entries give batches starting at index 0, 250 and 500, and the last
                // batch holds 100. ToHashSet drops entries that compare equal within a batch.
                var entityHashSet = entityArray.Skip(index).Take(BatchSize).ToHashSet();
                var jsonToUpload = JsonConvert.SerializeObject(new LogJsonObject
                {
                    Logs = entityHashSet.Select(EntityToLogJson).ToList()
                });

                try
                {
                    safeRangerService.SendLoggingJson(jsonToUpload);
                }
                catch
                {
                    // Any send failure is caught. Only entries within 30 days are written back for
                    // a later attempt, so older ones are discarded.
                    var validEntityList = entityHashSet.Where(x => !_expirationHelper.IsOlderThan(x.TimeStamp, ExpiredDays)).ToArray();
                    _rangerCacheRepo.Write(validEntityList);
                }

                index = index + BatchSize;
            }
        }

        private LogJson EntityToLogJson(LogEntryEntity entity)
        {
            // DateTimeOffset built from a DateTime follows its Kind: zero offset for Utc values,
            // the local offset otherwise.
            var offset = new DateTimeOffset(entity.TimeStamp);
            var timestamp = offset.ToUnixTimeMilliseconds();

            // The FQDN is looked up once for each entry.
            return new LogJson
            {
                Event = "Log Entry",
                Severity = (int)entity.Severity,
                Source = entity.Source,
                Message = entity.Message,
                TimeStamp = timestamp,
                Fqdn = _network.GetLocalhostFqdn()
            };
        }
    }
}
