/*
 * Keeps, for each SQLite table, the row ids gathered for each telemetry event, so a sender can
 * pass the ids that belong to one batch to UpdateRegistries. Only the Telemetry and Metadata
 * tables are seeded, and AddId and AddIdentifier skip any table outside the map.
 * GetIdsRelatedToEvent copies out one event's ids, and callers merge such copies into another
 * instance with AddIdentifier.
 */
using Intel.Alrovel.Common.Telemetry;
using System.Collections.Generic;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry
{
    public class Identifiers
    {
        /// <summary>
        /// The outer key is the table, the inner key the event, and the value the ids; if a
        /// replacement map lacks a table, calls for that table do nothing or return zero.
        /// </summary>
        public Dictionary<SqLiteTables, Dictionary<TelemetryEvent, List<int>>> RegistriesIds { get; set; }

        public Identifiers()
        {
            RegistriesIds = new Dictionary<SqLiteTables, Dictionary<TelemetryEvent, List<int>>>()
            {
                { SqLiteTables.Telemetry,new Dictionary<TelemetryEvent, List<int>>()},
                { SqLiteTables.Metadata,new Dictionary<TelemetryEvent, List<int>>()}
            };
        }

        /// <summary>
        /// A table that is not in the map is ignored, and so is an id already listed for that table
        /// and event: adding 5 twice leaves [5].
        /// </summary>
        public void AddId(SqLiteTables table, TelemetryEvent telemetryEvent, int id)
        {
            if (!RegistriesIds.TryGetValue(table, out Dictionary<TelemetryEvent, List<int>> dictionary)) return;

            if (dictionary.TryGetValue(telemetryEvent, out List<int> ids))
            {
                if (ids.Contains(id)) return;
                ids.Add(id);
                // Removing and re-adding puts the same list back under the same key, because
                // ids.Add already changed that list in place.
                dictionary.Remove(telemetryEvent);
                dictionary.Add(telemetryEvent, ids);
            }
            else
            {
                var list = new List<int> { id };
                dictionary.Add(telemetryEvent, list);
            }

            RegistriesIds.Remove(table);
            RegistriesIds.Add(table, dictionary);
        }

        /// <summary>
        /// Counts the events that have an entry for the table, not the ids: two ids under Os and
        /// one under Cpu give 2. An unknown table gives 0.
        /// </summary>
        public int GetCountOfList(SqLiteTables table)
        {
            return RegistriesIds.TryGetValue(table, out Dictionary<TelemetryEvent, List<int>> dictionary)
                ? dictionary.Count
                : 0;
        }

        public bool IsEmpty()
        {
            return GetCountOfList(SqLiteTables.Telemetry) == 0 && GetCountOfList(SqLiteTables.Metadata) == 0;
        }

        /// <summary>
        /// Returns a new instance holding only this event's ids, copied one by one through AddId,
        /// so the result owns its lists; tables without the event stay empty.
        /// </summary>
        public Identifiers GetIdsRelatedToEvent(TelemetryEvent telemetryEvent)
        {
            var identifiers = new Identifiers();

            foreach (var outerKey in RegistriesIds.Keys)
            {
                RegistriesIds.TryGetValue(outerKey, out Dictionary<TelemetryEvent, List<int>> innerDictionary);

                if (innerDictionary == null) continue;

                if (!innerDictionary.ContainsKey(telemetryEvent)) continue;

                innerDictionary.TryGetValue(telemetryEvent, out List<int> values);

                if (values == null) continue;

                foreach (var value in values)
                {
                    identifiers.AddId(outerKey, telemetryEvent, value);
                }
            }

            return identifiers;
        }

        /// <summary>
        /// Merges only the tables present in both instances.
        /// </summary>
        public void AddIdentifier(Identifiers identifiersToAdd)
        {
            foreach (var key in identifiersToAdd.RegistriesIds.Keys)
            {
                if (!identifiersToAdd.RegistriesIds.TryGetValue(key, out Dictionary<TelemetryEvent, List<int>> innerDictionary)) continue;

                if (!RegistriesIds.TryGetValue(key, out Dictionary<TelemetryEvent, List<int>> myInnerDictionary)) continue;

                AddIdentifierIfNotAlreadyThere(innerDictionary, myInnerDictionary);
            }
        }

        /// <summary>
        /// For an event already present, the incoming ids are appended as they are, without AddId's
        /// duplicate check; otherwise the incoming list object itself is stored, so both instances
        /// then share that list.
        /// </summary>
        private void AddIdentifierIfNotAlreadyThere(Dictionary<TelemetryEvent, List<int>> dictionary, Dictionary<TelemetryEvent, List<int>> myDictionary)
        {
            foreach (var innerKey in dictionary.Keys)
            {
                if (!dictionary.TryGetValue(innerKey, out List<int> values)) continue;

                if (myDictionary.ContainsKey(innerKey))
                {
                    if (myDictionary.TryGetValue(innerKey, out List<int> myValues))
                    {
                        myValues.AddRange(values);
                    }
                }
                else
                {
                    myDictionary.Add(innerKey, values);
                }
            }
        }
    }
}
