/*
 * Turns stored telemetry rows into TelemetryJson payloads, one payload per call, each shaped for a
 * particular event: per-key metadata runs, file-type counts, raw usage pairs, duration and count
 * summaries, per-client totals, plugin totals, moderation runs and connection counts. Most
 * converters first flatten entities through CreateIdMetadataDtos or CreateStartEndTelemetryDtos,
 * then aggregate, then fill the same envelope fields: timestamps, event id, session id and a fixed
 * source GUID. As each input row is consumed, its telemetry and/or metadata id is registered in
 * parameters.Identifiers under the event, so the caller's SendParameters collects every row folded
 * into the payload. Input order matters to the run-grouping converters, which only merge adjacent
 * rows with the same key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry;
using Intel.Alrovel.Common.Telemetry;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Telemetry
{
    /// <summary>
    /// Holds no fields, so calls do not affect one another; all output lives in the returned
    /// TelemetryJson and in the caller's SendParameters.Identifiers.
    /// </summary>
    public class TelemetryConverter
    {
        /// <summary>
        /// Groups adjacent metadata rows that share a key into runs, then expands each run into one
        /// Metadata per row. Every entry in a run carries the value of the run's first row and is
        /// indexed 0..n-1. Example: rows A=x, A=y, B=z give A/x/0, A/x/1, B/z/0, while rows A, B, A
        /// give three separate runs because only neighbours are merged. Both the metadata and
        /// telemetry ids of every row are recorded. The end timestamp is derived from Start rather
        /// than taken from parameters.End.
        /// </summary>
        public TelemetryJson ConvertMetadataCollection(List<TelemetryEntity> entityCollection, ref SendParameters parameters, TelemetryEvent telemetryEvent)
        {
            List<IdMetadataDto> idMetadataDtos = CreateIdMetadataDtos(entityCollection);
            TelemetryJson telemetryJson = new TelemetryJson();
            List<Metadata> metadataCollection = new List<Metadata>();
            int currentCounter = 0;
            string currentKey = "";
            string currentValue = "";

            //first metadata
            if (idMetadataDtos.Any())
            {
                // The first row seeds the run state so the loop can start at index 1 and compare
                // each row with the previous key. On empty input nothing is seeded, currentCounter
                // stays 0, and no Metadata is emitted.
                parameters.Identifiers.AddId(SqLiteTables.Metadata, telemetryEvent, idMetadataDtos[0].MetadataId);
                parameters.Identifiers.AddId(SqLiteTables.Telemetry, telemetryEvent, idMetadataDtos[0].TelemetryId);
                currentKey = idMetadataDtos[0].Key;
                currentValue = idMetadataDtos[0].Value;
                currentCounter++;
            }
            for(int i = 1; i < idMetadataDtos.Count; i++)
            {
                parameters.Identifiers.AddId(SqLiteTables.Metadata, telemetryEvent, idMetadataDtos[i].MetadataId);
                parameters.Identifiers.AddId(SqLiteTables.Telemetry, telemetryEvent, idMetadataDtos[i].TelemetryId);
                // A key change closes the current run. The run is flushed as currentCounter
                // entries, then the state switches to this row, which starts a fresh run of length
                // 1. string.Equals here is an ordinal, case-sensitive comparison.
                if (!currentKey.Equals(idMetadataDtos[i].Key))
                {
                    for(int j = 0; j < currentCounter; j++)
                    {
                        Metadata newMetadata = new Metadata
                        {
                            Key = currentKey,
                            Value = currentValue,
                            Index = j
                        };
                        metadataCollection.Add(newMetadata);
                    }
                    currentCounter = 1;
                    currentKey = idMetadataDtos[i].Key;
                    currentValue = idMetadataDtos[i].Value;
                }
                else
                {
                    // Same key as the previous row: the run grows, but this row's own value is not
                    // kept, because the whole run is emitted with its first value.
                    currentCounter++;
                }
            }
            // The last run is never closed inside the loop, so it is flushed here. The guard skips
            // the flush for empty input.
            if (currentCounter > 0)
            {
                for(int j = 0; j < currentCounter; j++)
                {
                    Metadata newMetadata = new Metadata
                    {
                        Key = currentKey,
                        Value = currentValue,
                        Index = j
                    };
                    metadataCollection.Add(newMetadata);
                }
            }
            telemetryJson.StartTimestamp = parameters.Start;
            // Start, in Unix ms, is read as a UTC instant and its calendar date at midnight is
            // taken, then 30 days are added. Date yields a DateTime of unspecified kind, so the
            // DateTimeOffset constructor applies the machine's local offset. The end is therefore
            // local midnight of that date plus 30 days, not UTC midnight.
            DateTimeOffset latestTime = DateTimeOffset.FromUnixTimeMilliseconds(parameters.Start);
            DateTime tomorrow = latestTime.Date.AddDays(30);
            latestTime = new DateTimeOffset(tomorrow);
            telemetryJson.EndTimestamp = latestTime.ToUnixTimeMilliseconds();
            // The session id is the empty GUID string here, whereas the other converters use
            // parameters.Session.
            telemetryJson.SessionId = Guid.Empty.ToString();
            telemetryJson.Id = (int)telemetryEvent;
            // The source is a fixed GUID, parsed and re-formatted so the string has the standard
            // lowercase hyphenated form.
            telemetryJson.Source = Guid.Parse("16273cb9-27c4-4db1-9ceb-dd981323b6a2").ToString();
            telemetryJson.Metadata = metadataCollection;
            return telemetryJson;
        }

        /// <summary>
        /// Counts shared files by extension. Each metadata value is treated as a file name and the
        /// text after its last dot becomes the key, so a.b.pdf counts under pdf and a name with no
        /// dot counts under the whole name. The output is one Metadata per extension with the count
        /// as Value and no index. Start and end come directly from parameters.
        /// </summary>
        public TelemetryJson ConvertFileSharedSummation(List<TelemetryEntity> entityCollection, ref SendParameters parameters)
        {
            List<IdMetadataDto> idMetadataDtos = CreateIdMetadataDtos(entityCollection);
            Dictionary<string, int> countOfSummaryDict = new Dictionary<string, int>();
            foreach (IdMetadataDto idMetadataDto in idMetadataDtos)
            {
                string fileToShare = idMetadataDto.Value;
                // Split on '.' followed by Last() gives the text after the final dot. A trailing
                // dot, as in "file.", yields an empty-string key.
                string fileToShareType = fileToShare.Split('.').Last();
                // An existing count is incremented by removing the entry and re-adding it with
                // count + 1; a new extension starts at 1.
                if (countOfSummaryDict.ContainsKey(fileToShareType))
                {
                    countOfSummaryDict.TryGetValue(fileToShareType, out int metadataValue);
                    metadataValue++;
                    countOfSummaryDict.Remove(fileToShareType);
                    countOfSummaryDict.Add(fileToShareType, metadataValue);
                }
                else
                {
                    countOfSummaryDict.Add(fileToShareType, 1);
                }
                // Ids are recorded for every row whatever its extension, so every row folded into
                // the counts is tracked.
                parameters.Identifiers.AddId(SqLiteTables.Metadata, TelemetryEvent.FileShareSummation, idMetadataDto.MetadataId);
                parameters.Identifiers.AddId(SqLiteTables.Telemetry, TelemetryEvent.FileShareSummation, idMetadataDto.TelemetryId);
            }


            TelemetryJson telemetryJson = new TelemetryJson();
            List<Metadata> metadataCollection = new List<Metadata>();
            // Each distinct extension becomes one entry, with the count looked up again by key.
            foreach (string key in countOfSummaryDict.Keys)
            {
                countOfSummaryDict.TryGetValue(key, out int value);
                Metadata singleMetadata = new Metadata
                {
                    Key = key,
                    Value = value
                };
                metadataCollection.Add(singleMetadata);
            }

            telemetryJson.StartTimestamp = parameters.Start;
            telemetryJson.EndTimestamp = parameters.End;
            telemetryJson.Id = (int)TelemetryEvent.FileShareSummation;
            telemetryJson.SessionId = parameters.Session.ToString();
            telemetryJson.Source = Guid.Parse("16273cb9-27c4-4db1-9ceb-dd981323b6a2").ToString();
            telemetryJson.Metadata = metadataCollection;
            return telemetryJson;
        }

        /// <summary>
        /// Copies each metadata row across unchanged, one Metadata per row in input order, with no
        /// grouping and no index. Only the key and the value's string form are kept. Both ids of
        /// every row are recorded, and Start, End and Session come from parameters.
        /// </summary>
        public TelemetryJson ConvertUsage(List<TelemetryEntity> entityCollection, ref SendParameters parameters, TelemetryEvent telemetryEvent)
        {
            List<IdMetadataDto> idMetadataDtos = CreateIdMetadataDtos(entityCollection);
            TelemetryJson telemetryJson = new TelemetryJson();
            List<Metadata> metadataCollection = new List<Metadata>();
            foreach (IdMetadataDto idMetadataDto in idMetadataDtos)
            {
                Metadata metadataParam = new Metadata { Key = idMetadataDto.Key, Value = idMetadataDto.Value};
                parameters.Identifiers.AddId(SqLiteTables.Metadata, telemetryEvent, idMetadataDto.MetadataId);
                parameters.Identifiers.AddId(SqLiteTables.Telemetry, telemetryEvent, idMetadataDto.TelemetryId);
                metadataCollection.Add(metadataParam);
            }
            telemetryJson.StartTimestamp = parameters.Start;
            telemetryJson.EndTimestamp = parameters.End;
            telemetryJson.Id = (int)telemetryEvent;
            telemetryJson.SessionId = parameters.Session.ToString();
            telemetryJson.Source = Guid.Parse("16273cb9-27c4-4db1-9ceb-dd981323b6a2").ToString();
            telemetryJson.Metadata = metadataCollection;
            return telemetryJson;
        }

        /// <summary>
        /// Summarises a set of timed entities into two entries, Duration and Count, spanning the
        /// payload from the earliest start to the latest end seen. Duration is the sum of each
        /// entity's own length truncated to whole seconds, so 1,500 ms and 2,700 ms give 1 + 2 = 3,
        /// not 4. Overlapping entities are each counted in full. Only telemetry ids are recorded.
        /// With no entities the result is Duration 0, Count 0 and both timestamps 0.
        /// </summary>
        public TelemetryJson ConvertSummation(List<TelemetryEntity> entityCollection, ref SendParameters parameters, TelemetryEvent telemetryEvent)
        {
            List<StartEndTelemetryDto> startEndTelemetryDtos = CreateStartEndTelemetryDtos(entityCollection);
            long fullDurationInSeconds = 0;
            int attemptCounter = 0;
            long minStartTimestamp = 0;
            long maxEndTimestamp = 0;

            //first
            if (startEndTelemetryDtos.Any())
            {
                attemptCounter++;
                parameters.Identifiers.AddId(SqLiteTables.Telemetry, telemetryEvent, startEndTelemetryDtos[0].Id);
                // The first entity seeds the minimum and maximum. If they stayed at 0, every later
                // start would be compared with 0 and the minimum would never move.
                minStartTimestamp = startEndTelemetryDtos[0].StartTimestamp;
                maxEndTimestamp = startEndTelemetryDtos[0].EndTimestamp;
                fullDurationInSeconds = (maxEndTimestamp - minStartTimestamp)/1000;
            }

            for (int i = 1; i < startEndTelemetryDtos.Count; i++)
            {
                attemptCounter++;
                parameters.Identifiers.AddId(SqLiteTables.Telemetry, telemetryEvent, startEndTelemetryDtos[i].Id);
                long currentStartTimestamp = startEndTelemetryDtos[i].StartTimestamp;
                long currentEndTimestamp = startEndTelemetryDtos[i].EndTimestamp;
                if (currentStartTimestamp < minStartTimestamp) minStartTimestamp = currentStartTimestamp;
                if (currentEndTimestamp > maxEndTimestamp) maxEndTimestamp = currentEndTimestamp;
                // Integer division truncates each entity's length before summing, so each record's
                // sub-second remainder is dropped.
                fullDurationInSeconds += (currentEndTimestamp - currentStartTimestamp)/1000;
            }

            TelemetryJson telemetryJson = new TelemetryJson();
            List<Metadata> metadataCollection = new List<Metadata>();
            Metadata metadataDuration = new Metadata { Key = "Duration", Value = fullDurationInSeconds };
            metadataCollection.Add(metadataDuration);
            Metadata metadataCount = new Metadata { Key = "Count", Value = attemptCounter };
            metadataCollection.Add(metadataCount);
            // Unlike the metadata-based converters, this payload window comes from the data
            // itself, not from parameters.Start and End.
            telemetryJson.StartTimestamp = minStartTimestamp;
            telemetryJson.EndTimestamp = maxEndTimestamp;
            telemetryJson.Id = (int)telemetryEvent;
            telemetryJson.SessionId = parameters.Session.ToString();
            telemetryJson.Source = Guid.Parse("16273cb9-27c4-4db1-9ceb-dd981323b6a2").ToString();
            telemetryJson.Metadata = metadataCollection;
            return telemetryJson;
        }

        /// <summary>
        /// Uses the same span and Duration logic as ConvertSummation, but emits no Count entry and
        /// fixes the event to PeerToPeerSummation. parameters is taken by value rather than by ref.
        /// The emptiness check tests entityCollection, which has exactly one timed record per
        /// entity, so it agrees with the list being indexed.
        /// </summary>
        public TelemetryJson ConvertPeerToPeerSummation(List<TelemetryEntity> entityCollection, SendParameters parameters)
        {
            List<StartEndTelemetryDto> startEndTelemetryDtos = CreateStartEndTelemetryDtos(entityCollection);
            long fullDurationInSeconds = 0;
            long minStartTimestamp = 0;
            long maxEndTimestamp = 0;

            //first
            if (entityCollection.Any())
            {
                parameters.Identifiers.AddId(SqLiteTables.Telemetry, TelemetryEvent.PeerToPeerSummation, startEndTelemetryDtos[0].Id);
                minStartTimestamp = startEndTelemetryDtos[0].StartTimestamp;
                maxEndTimestamp = startEndTelemetryDtos[0].EndTimestamp;
                fullDurationInSeconds = (maxEndTimestamp - minStartTimestamp)/1000;
            }

            for (int i = 1; i < startEndTelemetryDtos.Count; i++)
            {
                parameters.Identifiers.AddId(SqLiteTables.Telemetry, TelemetryEvent.PeerToPeerSummation, startEndTelemetryDtos[i].Id);
                long currentStartTimestamp = startEndTelemetryDtos[i].StartTimestamp;
                long currentEndTimestamp = startEndTelemetryDtos[i].EndTimestamp;
                if (currentStartTimestamp < minStartTimestamp) minStartTimestamp = currentStartTimestamp;
                if (currentEndTimestamp > maxEndTimestamp) maxEndTimestamp = currentEndTimestamp;
                fullDurationInSeconds += (currentEndTimestamp - currentStartTimestamp)/1000;
            }

            Metadata metadataDuration = new Metadata { Key = "Duration", Value = fullDurationInSeconds };
            List<Metadata> metadataCollection = new List<Metadata> { metadataDuration };

            TelemetryJson telemetryJson = new TelemetryJson()
            {
                StartTimestamp = minStartTimestamp,
                EndTimestamp = maxEndTimestamp,
                Id = (int)TelemetryEvent.PeerToPeerSummation,
                SessionId = parameters.Session.ToString(),
                Source = Guid.Parse("16273cb9-27c4-4db1-9ceb-dd981323b6a2").ToString(),
                Metadata = metadataCollection
            };
            return telemetryJson;
        }

        /// <summary>
        /// Totals connection time per client type, where the client type is the string form of each
        /// metadata value on an entity. Every metadata row is paired with its entity's start and
        /// end, so an entity with two metadata rows adds its duration and a count to both values.
        /// The output has three entries per client type, in order: Client type, Count, then
        /// Duration in seconds. Example: two records of type A lasting 60 s and 30 s give Client
        /// type A, Count 2, Duration 90.
        /// </summary>
        public TelemetryJson ConvertUserConnectedSummation(List<TelemetryEntity> entityCollection, SendParameters parameters)
        {
            List<StartEndTelemetryWithMetaDataDto> startEndTelemetryDtos = new List<StartEndTelemetryWithMetaDataDto>();
            foreach (TelemetryEntity entity in entityCollection)
            {
                foreach(Metadata metaData in entity.MetaDataCollection)
                {
                    // Timestamps are read as UTC and converted to Unix ms, as in
                    // CreateStartEndTelemetryDtos. The metadata id and value string are carried
                    // along so each row can be grouped and its id recorded.
                    startEndTelemetryDtos.Add(new StartEndTelemetryWithMetaDataDto(entity.Id, 
                                                                                   new DateTimeOffset(entity.StartTimeStamp,TimeSpan.Zero).ToUnixTimeMilliseconds() ,
                                                                                   new DateTimeOffset(entity.EndTimeStamp, TimeSpan.Zero).ToUnixTimeMilliseconds(),
                                                                                   metaData.Id,
                                                                                   metaData.Value.ToString()));
                }
            }

            Dictionary<string, KeyValuePair<long, int>> clientsDurationDictionary = new Dictionary<string, KeyValuePair<long, int>>();
            foreach (StartEndTelemetryWithMetaDataDto telemetryRecord in startEndTelemetryDtos)
            {
                long currentStartTimestamp = telemetryRecord.StartTimestamp;
                long currentEndTimestamp = telemetryRecord.EndTimestamp;
                // Each record's duration is truncated to whole seconds before it is added to the
                // client's running total.
                long currentDurationInSeconds = (currentEndTimestamp - currentStartTimestamp) / 1000;
                string osType = telemetryRecord.Os;
                parameters.Identifiers.AddId(SqLiteTables.Telemetry, TelemetryEvent.UserConnectedSummation, telemetryRecord.Id);
                parameters.Identifiers.AddId(SqLiteTables.Metadata, TelemetryEvent.UserConnectedSummation, telemetryRecord.MetaDataId);

                // The pair stores (total seconds, session count). KeyValuePair is immutable, so an
                // existing pair is replaced with a new one whose two fields are both advanced.
                if (clientsDurationDictionary.ContainsKey(osType))
                {
                    clientsDurationDictionary.TryGetValue(osType, out KeyValuePair<long,int> previousDurationCountPair);
                    currentDurationInSeconds += previousDurationCountPair.Key;
                    int currentCountOfSession = previousDurationCountPair.Value + 1;
                    KeyValuePair <long, int> newDurationCountPair = new KeyValuePair<long, int>(currentDurationInSeconds, currentCountOfSession);
                    clientsDurationDictionary.Remove(osType);
                    clientsDurationDictionary.Add(osType, newDurationCountPair);
                }
                else
                {
                    KeyValuePair <long, int> newDurationCountPair = new KeyValuePair<long, int>(currentDurationInSeconds, 1);
                    clientsDurationDictionary.Add(osType, newDurationCountPair);
                }
            }
            TelemetryJson telemetryJson = new TelemetryJson();
            List<Metadata> metadataCollection = new List<Metadata>();
            // Entries are emitted in groups of three, so each client's record is rebuilt from
            // consecutive positions. The Count and Duration keys repeat once per client type.
            foreach(string clientType in clientsDurationDictionary.Keys)
            {
                clientsDurationDictionary.TryGetValue(clientType, out KeyValuePair<long, int> durationCountPair);
                Metadata metadataOsType = new Metadata { Key = "Client type", Value = clientType };
                metadataCollection.Add(metadataOsType);
                metadataOsType = new Metadata { Key = "Count", Value = durationCountPair.Value };
                metadataCollection.Add(metadataOsType);
                metadataOsType = new Metadata { Key = "Duration", Value = durationCountPair.Key };
                metadataCollection.Add(metadataOsType);
            }
            telemetryJson.StartTimestamp = parameters.Start;
            telemetryJson.EndTimestamp = parameters.End;
            telemetryJson.Id = (int)TelemetryEvent.UserConnectedSummation;
            telemetryJson.SessionId = parameters.Session.ToString();
            telemetryJson.Source = Guid.Parse("16273cb9-27c4-4db1-9ceb-dd981323b6a2").ToString();
            telemetryJson.Metadata = metadataCollection;
            
            return telemetryJson;
        }
        
        /// <summary>
        /// Sums attempt counts per plugin name: the metadata key is the plugin name, and its value,
        /// converted with Convert.ToInt32, is the amount added. Example: rows P=2, Q=1, P=3 give P
        /// 5 and Q 1. Unlike the run-based converters, non-adjacent rows with the same name are
        /// merged. Totals are emitted as strings, and both ids of every row are recorded under
        /// PluginsUsed.
        /// </summary>
        public TelemetryJson ConvertPluginsUsed(List<TelemetryEntity> entityCollection, ref SendParameters parameters)
        {
            TelemetryEvent eventType = TelemetryEvent.PluginsUsed;
            List<IdMetadataDto> idMetadataDtos = CreateIdMetadataDtos(entityCollection);
            
            Dictionary<string, int> pluginUsageDictionary = new Dictionary<string, int>();
            foreach (IdMetadataDto idMetadataDto in idMetadataDtos)
            {
                parameters.Identifiers.AddId(SqLiteTables.Telemetry, eventType, idMetadataDto.TelemetryId);
                parameters.Identifiers.AddId(SqLiteTables.Metadata, eventType, idMetadataDto.MetadataId);
                string pluginName = idMetadataDto.Key;
                // Convert.ToInt32 returns 0 for a null string. Text that is not an integer throws
                // FormatException and ends the call after the ids of earlier rows have already
                // been recorded.
                int pluginAttempts = Convert.ToInt32 (idMetadataDto.Value);
                if (pluginUsageDictionary.ContainsKey(pluginName))
                {
                    pluginUsageDictionary.TryGetValue(pluginName, out int metadataValue);
                    metadataValue+= pluginAttempts;
                    pluginUsageDictionary.Remove(pluginName);
                    pluginUsageDictionary.Add(pluginName, metadataValue);
                }
                else
                {
                    pluginUsageDictionary.Add(pluginName, pluginAttempts);
                }
            }
          
            TelemetryJson telemetryJson = new TelemetryJson();
            List<Metadata> metadataCollection = new List<Metadata>();
            foreach (string key in pluginUsageDictionary.Keys)
            {
                pluginUsageDictionary.TryGetValue(key, out int value);
                Metadata singleMetadata = new Metadata
                {
                    Key = key,
                    Value = value.ToString()
                };
                metadataCollection.Add(singleMetadata);
            }

            telemetryJson.StartTimestamp = parameters.Start;
            telemetryJson.EndTimestamp = parameters.End;
            telemetryJson.Id = (int)eventType;
            telemetryJson.SessionId = parameters.Session.ToString();
            telemetryJson.Source = Guid.Parse("16273cb9-27c4-4db1-9ceb-dd981323b6a2").ToString();
            telemetryJson.Metadata = metadataCollection;
            return telemetryJson;
        }

        /// <summary>
        /// Builds the moderation payload from metadata rows rather than entities, giving each row a
        /// telemetry id of -1, so only metadata ids are recorded. Adjacent rows with the same key
        /// collapse into two entries: the key with the first row's value, followed by Count with
        /// the run length. Example: A=x, A=y, B=z give A/x, Count 2, B/z, Count 1.
        /// </summary>
        public TelemetryJson ConvertModeration(List<Metadata> entityCollection, ref SendParameters parameters)
        {
            TelemetryEvent eventType = TelemetryEvent.WasUserMuted;
            // The null-conditional ToString turns a null value into a null string instead of
            // throwing.
            List<IdMetadataDto> idMetadataDtos = entityCollection.Select(x => new IdMetadataDto(-1, x.Id, x.Key, 
                                                                                                x.Value?.ToString())).ToList();
            int currentCounter = 0;
            string currentKey = "";
            string currentValue = "";

            //first metadata
            if (idMetadataDtos.Any())
            {
                currentCounter++;
                // The first row has its metadata id recorded here; every later row, including
                // rows that extend a run, is recorded in the loop below.
                parameters.Identifiers.AddId(SqLiteTables.Metadata, TelemetryEvent.WasUserMuted, idMetadataDtos[0].MetadataId);
                currentKey = idMetadataDtos[0].Key;
                currentValue = idMetadataDtos[0].Value;
            }

            TelemetryJson telemetryJson = new TelemetryJson();
            List<Metadata> metadataCollection = new List<Metadata>();
            for (int i = 1; i < idMetadataDtos.Count; i++)
            {
                IdMetadataDto currentId = idMetadataDtos[i];
                // A key change closes the previous run with its key/value entry and then its Count
                // entry. The current row then starts a new run of length 1.
                if (!currentKey.Equals(currentId.Key))
                {
                    Metadata singleMetadata = new Metadata
                    {
                        Key = currentKey,
                        Value = currentValue
                    };
                    metadataCollection.Add(singleMetadata);
                    singleMetadata = new Metadata
                    {
                        Key = "Count",
                        Value = currentCounter,
                    };
                    metadataCollection.Add(singleMetadata);
                    currentKey = currentId.Key;
                    currentValue = currentId.Value;
                    parameters.Identifiers.AddId(SqLiteTables.Metadata, TelemetryEvent.WasUserMuted, currentId.MetadataId);
                    currentCounter = 1;
                }
                else
                {
                    currentCounter++;
                    parameters.Identifiers.AddId(SqLiteTables.Metadata, TelemetryEvent.WasUserMuted, currentId.MetadataId);
                }
            }

            // Flushes the final run, which the loop never closes. This is skipped when the input
            // is empty.
            if (currentCounter > 0)
            {
                Metadata singleMetadata = new Metadata
                {
                    Key = currentKey,
                    Value = currentValue
                };
                metadataCollection.Add(singleMetadata);
                singleMetadata = new Metadata
                {
                    Key = "Count",
                    Value = currentCounter
                };
                metadataCollection.Add(singleMetadata);
            }

            telemetryJson.StartTimestamp = parameters.Start;
            telemetryJson.EndTimestamp = parameters.End;
            telemetryJson.Id = (int)eventType;
            telemetryJson.SessionId = parameters.Session.ToString();
            telemetryJson.Source = Guid.Parse("16273cb9-27c4-4db1-9ceb-dd981323b6a2").ToString();
            telemetryJson.Metadata = metadataCollection;
            return telemetryJson;
        }

        /// <summary>
        /// Counts timed entities and spans the payload from the earliest start to the latest end;
        /// no duration is computed. Example: entities covering 10–20 s and 5–15 s give Count 2, a
        /// start of 5 s and an end of 20 s, both expressed in Unix ms. With no entities, Count is 0
        /// and both timestamps are 0.
        /// </summary>
        public TelemetryJson ConvertConnection(List<TelemetryEntity> entityCollection, ref SendParameters parameters, TelemetryEvent telemetryEvent)
        {
            List<StartEndTelemetryDto> startEndTelemetryDtos = CreateStartEndTelemetryDtos(entityCollection);
            int attemptCounter = 0;
            long minStartTimestamp = 0;
            long maxEndTimestamp = 0;

            //first
            if (startEndTelemetryDtos.Any())
            {
                attemptCounter++;
                parameters.Identifiers.AddId(SqLiteTables.Telemetry, telemetryEvent, startEndTelemetryDtos[0].Id);
                minStartTimestamp = startEndTelemetryDtos[0].StartTimestamp;
                maxEndTimestamp = startEndTelemetryDtos[0].EndTimestamp;
            }

            for (int i = 1; i < startEndTelemetryDtos.Count; i++)
            {
                attemptCounter++;
                parameters.Identifiers.AddId(SqLiteTables.Telemetry, telemetryEvent, startEndTelemetryDtos[i].Id);
                long currentStartTimestamp = startEndTelemetryDtos[i].StartTimestamp;
                long currentEndTimestamp = startEndTelemetryDtos[i].EndTimestamp;
                if (currentStartTimestamp < minStartTimestamp) minStartTimestamp = currentStartTimestamp;
                if (currentEndTimestamp > maxEndTimestamp) maxEndTimestamp = currentEndTimestamp;
            }

            TelemetryJson telemetryJson = new TelemetryJson();
            List<Metadata> metadataCollection = new List<Metadata>();
            Metadata metadataCount = new Metadata { Key = "Count", Value = attemptCounter };
            metadataCollection.Add(metadataCount);
            telemetryJson.StartTimestamp = minStartTimestamp;
            telemetryJson.EndTimestamp = maxEndTimestamp;
            telemetryJson.Id = (int)telemetryEvent;
            telemetryJson.SessionId = parameters.Session.ToString();
            telemetryJson.Source = Guid.Parse("16273cb9-27c4-4db1-9ceb-dd981323b6a2").ToString();
            telemetryJson.Metadata = metadataCollection;
            return telemetryJson;
        }

        /// <summary>
        /// Flattens entities into one IdMetadataDto per metadata row, in entity order and then in
        /// each entity's metadata order; the run-grouping converters depend on this order. Each row
        /// carries its entity id as telemetry id, so an entity with several metadata rows repeats
        /// that id. An entity with no metadata contributes nothing.
        /// </summary>
        private List<IdMetadataDto> CreateIdMetadataDtos(List<TelemetryEntity> entityCollection)
        {
            List<IdMetadataDto> idMetadataDtos = new List<IdMetadataDto>();
            foreach(var telemetryEntity in entityCollection)
            {
                var newIds = telemetryEntity.MetaDataCollection.Select(metadata =>
                    new IdMetadataDto(telemetryEntity.Id, metadata.Id, metadata.Key, metadata.Value?.ToString()));
                idMetadataDtos.AddRange(newIds);
            }
            return idMetadataDtos;
        }

        /// <summary>
        /// Produces one timed record per entity, in input order, with start and end as Unix
        /// milliseconds. The zero offset makes the DateTimeOffset constructor treat each DateTime
        /// as UTC. A DateTime of Local kind on a machine with a non-zero offset makes the
        /// constructor throw ArgumentException.
        /// </summary>
        private List<StartEndTelemetryDto> CreateStartEndTelemetryDtos(List<TelemetryEntity> entityCollection)
        {
            List<StartEndTelemetryDto> startEndTelemetryDtos = new List<StartEndTelemetryDto>();
            foreach (var entity in entityCollection)
            {
                startEndTelemetryDtos.Add
                    (new StartEndTelemetryDto(entity.Id, 
                                              new DateTimeOffset(entity.StartTimeStamp,TimeSpan.Zero).ToUnixTimeMilliseconds(), 
                                              new DateTimeOffset(entity.EndTimeStamp, TimeSpan.Zero).ToUnixTimeMilliseconds()));
            }
            return startEndTelemetryDtos;
        }
    }
}
