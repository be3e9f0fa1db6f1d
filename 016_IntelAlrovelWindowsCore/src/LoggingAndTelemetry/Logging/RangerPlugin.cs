/*
 * Uploads pending log rows from the local SQLite Logging table to the Ranger service. CreateJson
 * selects rows still marked NotUploaded, with severity 1 or 2 and an OrgId that is null, empty or
 * the current organization. It groups them into JSON batches of at most 250 entries, each paired
 * with its row ids. SendLoggingDataToRanger sends the batches in order with the pairing token and
 * marks a batch's rows uploaded only when its send returns true. Rows of a failed batch stay
 * NotUploaded for a later run.
 */
using System;
using System.Collections.Generic;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry;
using Intel.Alrovel.Windows.Core.Utils;
using Newtonsoft.Json;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Logging
{
    public static class RangerPlugin
    {
        /// <summary>
        /// Set by SendLoggingDataToRanger before any send; SendJson reads it.
        /// </summary>
        private static IRangerService _windowsRangerService;

        public static void SendLoggingDataToRanger(IRangerService windowsRangerService)
        {
            // A null service skips the upload and leaves the previously stored service in place.
            if (windowsRangerService == null) return;
            _windowsRangerService = windowsRangerService;

            List<KeyValuePair<string, List<int>>> logJsonList = CreateJson();
            foreach (var pair in logJsonList)
            {
                if (pair.Value.Count == 0) return;
                if (SendJson(pair.Key))
                {
                    SqLitePlugin.Instance.UpdateRegistriesToUploaded(SqLiteTables.Logging, pair.Value);
                }
            }
        }

        private static bool SendJson(string json)
        {
            return _windowsRangerService.SendLoggingJson(json, LoggingManager.PairingToken);
        }

        private static List<KeyValuePair<string, List<int>>> CreateJson()
        {
            var sql = "SELECT rowid, * FROM " + SqLiteTables.Logging + 
                      " WHERE Status = @Status AND (OrgId IS NULL OR OrgId IN ('',@OrgId)) AND Severity IN (1,2)";
            var parameters = new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("@Status", ((int) UploadStatus.NotUploaded)),
                new KeyValuePair<string, object>("@OrgId", LoggingManager.OrganizationId)
            };

            var logJsons = new List<LogJson>();
            var logRowIds = new List<int>();
            var jsonsToRowIds = new List<KeyValuePair<string, List<int>>>();
            // rowid is selected explicitly so that the uploaded rows can be flagged afterwards.
            using (var selectCommand = SqLitePlugin.Instance.CreateSqlCommand(sql, parameters))
            using (var reader = selectCommand.ExecuteReader())
            while (reader.Read())
            {
                var timeStamp = ((DateTime) reader["Timestamp"]);
                // The Unix milliseconds depend on the value's Kind: a Utc value maps directly,
                // while a Local or Unspecified one is shifted by the local offset.
                DateTimeOffset dateTimeOffSet = new DateTimeOffset(timeStamp);
                long epoch = dateTimeOffSet.ToUnixTimeMilliseconds();

                logJsons.Add(
                    new LogJson
                    {
                        Event = "Log Entry",
                        Severity = Convert.ToInt32(reader["Severity"]),
                        Fqdn = Network.GetLocalhostFqdn(),
                        Source = (string) reader["Source"],
                        TimeStamp = epoch,
                        Message = (string) reader["Message"]
                    });
                logRowIds.Add(Convert.ToInt32(reader["rowid"]));
                // Closes a batch at 250 entries, so 600 rows give batches of 250, 250 and 100.
                if (logJsons.Count == 250)
                {
                    var loggingJson = new LogJosnObject {Logs = logJsons};
                    var json = (JsonConvert.SerializeObject(loggingJson));
                    jsonsToRowIds.Add(new KeyValuePair<string, List<int>>(json, logRowIds));
                    logJsons = new List<LogJson>();
                    logRowIds = new List<int>();
                }
            }
            // Emits the trailing partial batch if there is one; an exact multiple of 250 leaves
            // nothing over.
            if (logJsons.Count == 0) return jsonsToRowIds;
            {
                var loggingJson = new LogJosnObject {Logs = logJsons};
                var json = (JsonConvert.SerializeObject(loggingJson));
                jsonsToRowIds.Add(new KeyValuePair<string, List<int>>(json, logRowIds));
            }
            return jsonsToRowIds;
        }
    }
}
