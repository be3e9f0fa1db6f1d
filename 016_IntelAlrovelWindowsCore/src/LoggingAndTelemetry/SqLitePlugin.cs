/*
 * Stores this process's log entries, telemetry events with their metadata, and KPI events in one
 * SQLite file in the temp folder, and reads them back as summaries for upload. Construction opens
 * the file or creates it with its tables, then adds any missing columns, so later statements can
 * name Module, OrgId, DeviceId and Guid. Apart from the schema statements, every statement goes
 * through CreateSqlCommandWrapper, which writes the parameter values into the SQL text as literals
 * and runs it on the one shared connection. Telemetry rows are written with equal start and end
 * times, and UpdateMetric later sets the end. The Retrieve methods select rows by status, event,
 * session and time window and hand them to TelemetryConverter; UpdateRegistries and
 * UpdateRegistriesToUploaded mark rows uploaded by rowid, and CleanDatabase deletes rows by status
 * and age.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Intel.Alrovel.Common.Telemetry;
using Intel.Alrovel.Utilities.Wrappers;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry;
using System.Text;
using System.Text.RegularExpressions;
using Intel.Alrovel.Common.Kpi;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.LoggingSubsystem;
using Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging;
using Intel.Alrovel.Windows.Core.LoggingSubsystem.Telemetry;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry
{
    /// <summary>
    /// SqLitePlugin class
    /// </summary>
    public class SqLitePlugin : ISqLitePluginForLoggingRangerPlugin, ISqLitePluginForFilePlugin, ISqLitePluginForTelemetryManager, ISqLitePluginForRangerPluginForTelemetry, ISqLitePluginForModuleLoggingManager, ISqLitePluginForKpiManager
    {
        /// <summary>
        /// The sqlite connection wrapper
        /// </summary>
        private readonly ISqliteConnectionWrapper _sqliteConnectionWrapper;
        /// <summary>
        /// The sqlite connection wrapper provider
        /// </summary>
        private readonly ISqliteConnectionWrapperProvider _sqliteConnectionWrapperProvider;
        /// <summary>
        /// The system io wrapper
        /// </summary>
        private readonly ISystemIoWrapper _systemIoWrapper;
        /// <summary>
        /// The SQLite database file name
        /// </summary>
        private readonly string _sqLiteDatabaseFileName;
        /// <summary>
        /// The core runtime context
        /// </summary>
        private readonly ICoreRuntimeContextAdapter _coreRuntimeContextAdapter;

        /// <summary>
        /// The check database synchronize
        /// </summary>
        private static readonly object CheckDatabaseSync = new object();

        /// <summary>
        /// The telemetry converter
        /// </summary>
        private readonly TelemetryConverter _telemetryConverter;

        /// <summary>
        /// The busy time out in seconds
        /// </summary>
        private const int BusyTimeOutOnSecs = 1;

        /// <summary>
        /// Guards the lazy creation of _instance, so concurrent first reads of Instance build only
        /// one plugin and therefore open only one connection to the file.
        /// </summary>
        private static readonly object InstanceSync = new object();
        private static SqLitePlugin _instance;

        /// <summary>
        /// The database of this process, in the temp folder; hub and client keep separate files.
        /// </summary>
        public static string DatabaseFileName => $"Alrovel{ApplicationIdentifier.GetApplicationType()}.db";

        /// <summary>
        /// The store that this process's logging, telemetry and KPI managers share.
        /// </summary>
        public static SqLitePlugin Instance
        {
            get
            {
                lock (InstanceSync)
                {
                    // The first call builds the plugin against the real file system, the SQLite
                    // provider and the current application's runtime context. Opening or creating
                    // the file and running the column check all happen inside this lock. Every
                    // later call returns the same object, so logging, telemetry and KPI writers in
                    // the process share one connection.
                    return _instance ?? (_instance = new SqLitePlugin(new SystemIoWrapper(), new SqliteConnectionWrapperProvider(),
                               DatabaseFileName, CoreRuntimeContextAdapterProvider.ForCurrentApplication()));
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqLitePlugin" /> class.
        /// </summary>
        /// <param name="systemIoWrapper">The system io wrapper.</param>
        /// <param name="sqliteConnectionWrapperProvider">The sqlite connection wrapper provider.</param>
        /// <param name="sqLiteSqLiteDatabaseFileName">Name of the database file.</param>
        /// <param name="coreRuntimeContextAdapter">The core runtime context adapter</param>
        /// <exception cref="System.ArgumentNullException">systemIoWrapper
        /// or
        /// sqliteConnectionWrapperProvider</exception>
        public SqLitePlugin(ISystemIoWrapper systemIoWrapper, ISqliteConnectionWrapperProvider sqliteConnectionWrapperProvider, string sqLiteSqLiteDatabaseFileName, ICoreRuntimeContextAdapter coreRuntimeContextAdapter)
        {
            _systemIoWrapper = systemIoWrapper ?? throw new ArgumentNullException(nameof(systemIoWrapper));
            _sqliteConnectionWrapperProvider = sqliteConnectionWrapperProvider ?? throw new ArgumentNullException(nameof(sqliteConnectionWrapperProvider));
            // The file name is stored without a null check. A null name makes Path.Combine throw a
            // few lines below, so the constructor still fails before any connection exists.
            _sqLiteDatabaseFileName = sqLiteSqLiteDatabaseFileName;
            _coreRuntimeContextAdapter = coreRuntimeContextAdapter ?? throw new ArgumentNullException(nameof(coreRuntimeContextAdapter));

            // The path is the temp folder joined with the file name. CreateDatabase and
            // OpenDatabase rebuild the same path from the fields, so both fields must already be
            // set here.
            var filePath = System.IO.Path.Combine(_systemIoWrapper.PathGetTempPath(), sqLiteSqLiteDatabaseFileName);
            // A missing file gets a freshly created schema, and an existing file is only opened.
            // The field has to be assigned before CheckDataBase, because every command that check
            // runs goes through this connection.
            _sqliteConnectionWrapper = _systemIoWrapper.FileExists(filePath) ? OpenDatabase() : CreateDatabase();
            // Runs for both new and existing files. The CREATE TABLE statements have no Module,
            // OrgId, DeviceId or Guid columns, so even a fresh file gets them here, appended after
            // the created columns. The column indexes that the readers use depend on this order.
            CheckDataBase();
            
            // Only the Retrieve methods use the converter, so creating it after the schema check
            // has no effect on construction.
            _telemetryConverter = new TelemetryConverter();
        }

        /// <summary>
        /// Creates the database.
        /// </summary>
        /// <returns></returns>
        private ISqliteConnectionWrapper CreateDatabase()
        {
            var filePath = System.IO.Path.Combine(_systemIoWrapper.PathGetTempPath(), _sqLiteDatabaseFileName);
            // The provider creates the empty file first, and the connection below then opens that
            // file.
            _sqliteConnectionWrapperProvider.CreateFile(filePath);
            var sqliteConnection = _sqliteConnectionWrapperProvider.CreateSqliteConnectionWrapper($"Data Source={filePath};Version=3;");
            // Unlike OpenDatabase, this open does not take CheckDatabaseSync.
            sqliteConnection.Open();

            // Logging has no declared key, so its rows are addressed through SQLite's implicit
            // rowid, which UpdateRegistriesToUploaded and GetLogEntryEntities use. After
            // CheckDataBase, the column order is Severity, Source, Message, TimeStamp, Status,
            // UploadTimeStamp, Module, OrgId.
            var createLogTableCommand = @"CREATE TABLE Logging (Severity INTEGER NOT NULL, Source TEXT NOT NULL, Message TEXT NOT NULL, TimeStamp DATETIME NOT NULL, Status INTEGER NOT NULL, UploadTimeStamp INTEGER  );" + "CREATE INDEX logging_idx_01 ON Logging ( TimeStamp );";
            var command = sqliteConnection.CreateSqliteCommandWrapper(createLogTableCommand);
            command.ExecuteNonQuery();

            // In SQLite, Id INTEGER PRIMARY KEY is an alias of rowid. The ids that
            // RetrieveSessionParameters reads from Id therefore match the RowId IN lists built by
            // UpdateRegistries. OrgId is added later as the tenth column, at index 9.
            var createTelemetryTableCommand = @"CREATE TABLE Telemetry (     Id INTEGER PRIMARY KEY,      SessionId TEXT NOT NULL,     UserId TEXT,     EventId INTEGER NOT NULL,     StartTimestamp INTEGER NOT NULL,     EndTimestamp INTEGER,     Source TEXT NOT NULL,     Status INTEGER NOT NULL,     UploadTimeStamp INTEGER )" + ";" + @"CREATE INDEX telemetry_idx_01 ON Telemetry(SessionId, UserId)" + ";" + @"CREATE INDEX telemetry_idx_02 ON Telemetry(StartTimestamp, EndTimestamp);";
            command = sqliteConnection.CreateSqliteCommandWrapper(createTelemetryTableCommand);
            command.ExecuteNonQuery();

            // Metadata rows are tied to their Telemetry row only by SessionId, UserId and EventId,
            // not by Telemetry's Id. Column positions are 0 Id, 1 SessionId, 2 UserId, 3 EventId,
            // 4 Key, 5 Value. RetrieveModerationSummation reads them directly, and the joins read
            // them shifted by ten, after Telemetry's ten columns.
            var createMetadataTableCommand = @"CREATE TABLE Metadata (      Id INTEGER PRIMARY KEY,       SessionId TEXT NOT NULL,      UserId TEXT,      EventId INTEGER,      Key TEXT NOT NULL,      Value TEXT NOT NULL,      CollectionDate INTEGER NOT NULL,      Status INTEGER NOT NULL,      UploadTimeStamp INTEGER )" + ";" + @"CREATE INDEX metadata_idx_01 ON Metadata(SessionId, UserId, EventId); " + @"CREATE INDEX metadata_idx_02 ON Metadata(CollectionDate); ";
            command = sqliteConnection.CreateSqliteCommandWrapper(createMetadataTableCommand);
            command.ExecuteNonQuery();

            // DeviceId and Guid are appended after Data by CheckDataBase. EventId and EventType
            // are declared INTEGER, but InsertInto stores enum names in them. SQLite keeps
            // non-numeric text as text in such columns, which is why GetLatestAppLaunchStart can
            // compare them with names.
            var createKpiTableCommand = @"CREATE TABLE Kpi (      EventId INTEGER,      EventType INTEGER,      TimeStamp INTEGER,      FriendlyTimeStamp DATETIME,      Data TEXT);";
            command = sqliteConnection.CreateSqliteCommandWrapper(createKpiTableCommand);
            command.ExecuteNonQuery();

            // The returned open connection becomes the single connection every later command in
            // this class runs on.
            return sqliteConnection;
        }

        /// <summary>
        /// Opens the database.
        /// </summary>
        /// <returns></returns>
        private ISqliteConnectionWrapper OpenDatabase()
        {
            var filePath = System.IO.Path.Combine(_systemIoWrapper.PathGetTempPath(), _sqLiteDatabaseFileName);

            var sqliteConnectionWrapper = _sqliteConnectionWrapperProvider.CreateSqliteConnectionWrapper($"Data Source={filePath};Version=3;");
            // The lock object is static, so opens are serialized across every instance in the
            // process, not only within this one.
            lock (CheckDatabaseSync)
            {
                sqliteConnectionWrapper.Open();
            }
            return sqliteConnectionWrapper;
        }

        /// <summary>
        /// Checks the data base.
        /// </summary>
        private void CheckDataBase()
        {
            // LIMIT 1 keeps the query cheap. Only the result's column names matter here, and the
            // reader describes its columns through FieldCount and GetName even when the table has
            // no rows.
            var selectLoggingSummationStatement = @"SELECT *
     FROM Logging
    LIMIT 1";
            var parameters = new List<KeyValuePair<string, object>>();
            try
            {
                var command = CreateSqlCommandWrapper(selectLoggingSummationStatement, parameters);
                command.CommandTimeout = 1;
                var dataReader = command.ExecuteReaderWrapper();
                var columnNameList = new List<string>();
                for (var i = 0; i < dataReader.FieldCount; i++)
                {
                    // Names are lowered with the invariant culture, so the checks below match
                    // however the column was spelled. For example, "OrgId" becomes "orgid".
                    columnNameList.Add(dataReader.GetName(i).ToLower(CultureInfo.InvariantCulture));
                }
                if (!columnNameList.Contains("module"))
                {
                    // Each missing column gets its own ALTER, and each helper catches its own
                    // failure. A failing Module addition therefore does not stop the OrgId check
                    // that follows.
                    AddModuleToLogging();
                }
                if (!columnNameList.Contains("orgid"))
                {
                    AddOrgIdToLogging();
                }
            }
            catch (Exception exception)
            {
                // Any error for one table is only written to the console. The Kpi and Telemetry
                // checks below still run, and construction still completes.
                Console.WriteLine(exception);
            }
            selectLoggingSummationStatement = @"SELECT *
     FROM Kpi
    LIMIT 1";
            parameters = new List<KeyValuePair<string, object>>();
            try
            {
                var command = CreateSqlCommandWrapper(selectLoggingSummationStatement, parameters);
                command.CommandTimeout = 1;
                var dataReader = command.ExecuteReaderWrapper();
                var columnNameList = new List<string>();
                for (var i = 0; i < dataReader.FieldCount; i++)
                {
                    columnNameList.Add(dataReader.GetName(i).ToLower(CultureInfo.InvariantCulture));
                }
                // The order of these two calls fixes the column order on a fresh file: DeviceId
                // comes before Guid, after Data.
                if (!columnNameList.Contains("deviceid"))
                {
                    AddDeviceId();
                }
                if (!columnNameList.Contains("guid"))
                {
                    AddGuid();
                }
            }
            catch (Exception exception)
            {
                // A failed Kpi check is only logged. KPI inserts that name DeviceId or Guid would
                // then fail on their own and return false.
                Console.WriteLine(exception);
            }

            selectLoggingSummationStatement = @"SELECT *
     FROM Telemetry
    LIMIT 1";
            parameters = new List<KeyValuePair<string, object>>();
            try
            {
                var command = CreateSqlCommandWrapper(selectLoggingSummationStatement, parameters);
                command.CommandTimeout = 1;
                var dataReader = command.ExecuteReaderWrapper();
                var columnNameList = new List<string>();
                for (var i = 0; i < dataReader.FieldCount; i++)
                {
                    columnNameList.Add(dataReader.GetName(i).ToLower(CultureInfo.InvariantCulture));
                }
                // Telemetry gains OrgId as its tenth column, index 9. The readers below take OrgId
                // by name and place Metadata columns from index 10 in joins; adding another
                // Telemetry column ahead of a join would shift those indexes.
                if (!columnNameList.Contains("orgid"))
                {
                    AddOrgIdToTelemetry();
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
        }

        /// <summary>
        /// Adds Module column to Logging table
        /// </summary>
        private void AddModuleToLogging()
        {
            try
            {
                // ALTER TABLE ADD appends the column after all existing ones and gives existing
                // rows NULL. GetLogEntryEntities reads those NULL Module values as Guid.Empty.
                var insertIntoCommandBase ="ALTER TABLE Logging ADD Module TEXT ";
                var command = _sqliteConnectionWrapper.CreateSqliteCommandWrapper(insertIntoCommandBase);
                command.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
        }

        /// <summary>
        /// Adds Device Id column to Kpi table
        /// </summary>
        private void AddDeviceId()
        {
            try
            {
                // The column is added only when CheckDataBase found it missing. Running the
                // statement when the column already exists fails on the duplicate name, and the
                // catch below logs that failure.
                var insertIntoCommandBase = "ALTER TABLE Kpi ADD DeviceId TEXT ";
                var command = _sqliteConnectionWrapper.CreateSqliteCommandWrapper(insertIntoCommandBase);
                command.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
        }

        private void AddGuid()
        {
            try
            {
                // Appended after DeviceId. Rows inserted before this column existed have NULL
                // Guid, and they group together in GetLatestAppLaunchStart.
                var insertIntoCommandBase = "ALTER TABLE Kpi ADD Guid TEXT ";
                var command = _sqliteConnectionWrapper.CreateSqliteCommandWrapper(insertIntoCommandBase);
                command.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
        }

        /// <summary>
        /// Adds OrgId column to Logging table
        /// </summary>
        private void AddOrgIdToLogging()
        {
            try
            {
                // Existing rows get NULL OrgId. The read filters in GetLogEntryEntities accept
                // NULL together with '' and the current organization, so older rows are still
                // selected.
                var insertIntoCommandBase = "ALTER TABLE Logging ADD OrgId TEXT ";
                var command = _sqliteConnectionWrapper.CreateSqliteCommandWrapper(insertIntoCommandBase);
                command.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
        }

        /// <summary>
        /// Adds OrgId column to Telemetry table
        /// </summary>
        private void AddOrgIdToTelemetry()
        {
            try
            {
                // Telemetry gets OrgId at index 9, which keeps Metadata's columns starting at
                // index 10 in the t.*, m.* joins.
                var insertIntoCommandBase = "ALTER TABLE Telemetry ADD OrgId TEXT ";
                var command = _sqliteConnectionWrapper.CreateSqliteCommandWrapper(insertIntoCommandBase);
                command.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
        }

        /// <summary>
        /// Inserts the into.
        /// </summary>
        /// <param name="severity">The severity.</param>
        /// <param name="source">The source.</param>
        /// <param name="message">The message.</param>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="status">The status.</param>
        /// <returns></returns>
        public bool InsertInto(Common.Logging.LogLevel severity, string source, string message, DateTime timestamp, UploadStatus status)
        {
            // Module is not listed, so rows from this overload have NULL Module, which is read
            // back as Guid.Empty. UploadTimeStamp stays NULL until the row is marked uploaded.
            const string insertIntoCommandBase = "INSERT INTO Logging (Severity, Source, Message, TimeStamp, Status, UploadTimeStamp, OrgId) VALUES (@Severity, @Source, @Message, @Timestamp, @Status, NULL, @OrgId)";
            var organizationId = _coreRuntimeContextAdapter.GetOrganizationId();
            // An empty organization Guid is stored as an empty string, not as the all-zero text.
            // The read filters treat '' and NULL as belonging to any organization.
            var organizationIdString = organizationId == Guid.Empty ? string.Empty : organizationId.ToString();
            // The values are written into the SQL text by CreateFinalCommand. Severity and status
            // become integers, and the timestamp becomes 'yyyy-MM-dd HH:mm:ss' with no fractional
            // seconds, so entries inside the same second keep the same stored time.
            var parametersList = new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("@Severity", (int)severity),
                new KeyValuePair<string, object>("@Source", source),
                new KeyValuePair<string, object>("@Message", message),
                new KeyValuePair<string, object>("@Timestamp", timestamp),
                new KeyValuePair<string, object>("@Status", (int)status),
                new KeyValuePair<string, object>("@OrgId", organizationIdString)
            };
            try
            {
                var command = CreateSqlCommandWrapper(insertIntoCommandBase, parametersList);
                command.CommandTimeout = 1;
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // Every failure is logged and reported as false, so callers never see an exception
                // from this insert.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Inserts the into.
        /// </summary>
        /// <param name="entries">The entries.</param>
        /// <param name="status">The status.</param>
        /// <returns></returns>
        public bool InsertInto(IEnumerable<LogEntry> entries, UploadStatus status)
        {
            // Stays false unless every insert and the commit succeed.
            bool result = false;
            // The whole batch runs in one transaction. Either all entries are committed, or the
            // first failing insert rolls back everything written so far. An empty sequence commits
            // nothing and returns true.
            using (var transaction = _sqliteConnectionWrapper.BeginTransactionWrapper())
            {
                const string insertIntoCommandBase = "INSERT INTO Logging (Severity, Source, Message, TimeStamp, Status, UploadTimeStamp, Module, OrgId) VALUES (@Severity, @Source, @Message, @Timestamp, @Status, NULL, @Module, @OrgId)";
                // The organization is read once, so every entry in the batch shares the same OrgId
                // even if it changes while the loop runs.
                var organizationId = _coreRuntimeContextAdapter.GetOrganizationId();
                var organizationIdString = organizationId == Guid.Empty ? string.Empty : organizationId.ToString();
                try
                {
                    foreach (var entry in entries)
                    {
                        var parametersList = new List<KeyValuePair<string, object>>()
                        {
                            new KeyValuePair<string, object>("@Severity", (int)entry.Severity),
                            new KeyValuePair<string, object>("@Source", entry.Source),
                            new KeyValuePair<string, object>("@Message", entry.Message),
                            new KeyValuePair<string, object>("@Timestamp", entry.Timestamp),
                            new KeyValuePair<string, object>("@Status", (int)status),
                            new KeyValuePair<string, object>("@Module", entry.ModuleId.ToString()),
                            new KeyValuePair<string, object>("@OrgId", organizationIdString)
                        };
                        
                        var command = CreateSqlCommandWrapper(insertIntoCommandBase, parametersList);
                        command.CommandTimeout = 1;
                        // Each entry runs as a separate statement inside the transaction, with its
                        // own values written into the SQL text.
                        command.ExecuteNonQuery();
                    }
                    transaction.Commit();

                    result = true;
                }
                catch (Exception)
                {
                    // The exception is swallowed without logging, unlike the single-row inserts.
                    // The only signal of failure is the false result.
                    transaction.Rollback();
                }
                return result;
            }
        }

        public void ClearLoggingTable()
        {
            // Removes every Logging row, whatever its status or age, in one unconditional DELETE.
            Delete(SqLiteTables.Logging);
        }

        /// <summary>
        /// Inserts the into.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="eventToSave">The event to save.</param>
        /// <param name="source">The source.</param>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="metadata">The metadata.</param>
        /// <param name="status">The status.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="organizationId">The organization identifier.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">metadata</exception>
        public bool InsertInto(Guid sessionId, TelemetryEvent eventToSave, Guid source, DateTime timestamp, List<Common.Telemetry.Metadata> metadata, UploadStatus status, Guid userId, string organizationId)
        {
            // Null metadata throws. An empty list is allowed, and then only the Telemetry row is
            // written.
            if (null == metadata)
            {
                throw new ArgumentNullException(nameof(metadata));
            }
            const string insertIntoCommandBase = "INSERT INTO Telemetry (SessionId, UserId, EventId, StartTimestamp, EndTimestamp, Source, Status, UploadTimestamp, OrgId ) VALUES (@SessionId, @UserId, @EventId, @StartTimestamp, @EndTimestamp, @Source, @Status, NULL, @OrgId)";
            var timestampValue = new DateTimeOffset(timestamp);
            // new DateTimeOffset uses a Utc timestamp as is, and treats Local or Unspecified
            // values as local time. The Unix milliseconds therefore name the same instant either
            // way.
            var timestampInt = timestampValue.ToUnixTimeMilliseconds();
            var parametersList = new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("@SessionId", sessionId.ToString()),
                new KeyValuePair<string, object>("@UserId", userId.ToString()),
                new KeyValuePair<string, object>("@EventId", (int)eventToSave),
                new KeyValuePair<string, object>("@StartTimestamp", timestampInt),
                new KeyValuePair<string, object>("@EndTimestamp", timestampInt),
                new KeyValuePair<string, object>("@Source", source.ToString()),
                new KeyValuePair<string, object>("@Status", (int)status),
                new KeyValuePair<string, object>("@OrgId", organizationId)
            };
            // Metadata rows are written before the Telemetry row, each as its own statement with
            // no transaction. If one fails, the method returns false and leaves the earlier
            // metadata rows in place without a Telemetry row.
            foreach (var meta in metadata)
            {
                const string insertMetadataCommandBase = "INSERT INTO Metadata (SessionId,UserId,EventId,Key,Value,Status,CollectionDate)  VALUES (@SessionId, @UserId, @EventId, @Key, @Value,@Status,@CollectionDate)";
                // CollectionDate is the current UTC time of each metadata row, not the event
                // timestamp. The metadata queries compare it with the window start, and
                // RetrieveFileSharedSummation also requires it to fall inside the event's own
                // span.
                var createdDate = DateTimeOffset.UtcNow;
                var timestampCreated = createdDate.ToUnixTimeMilliseconds();
                var metadataParametersList = new List<KeyValuePair<string, object>>()
                {
                    new KeyValuePair<string, object>("@SessionId", sessionId.ToString()),
                    new KeyValuePair<string, object>("@UserId", userId.ToString()),
                    new KeyValuePair<string, object>("@EventId", (int)eventToSave),
                    new KeyValuePair<string, object>("@Key", meta.Key),
                    new KeyValuePair<string, object>("@Value", meta.Value),
                    new KeyValuePair<string, object>("@Status", (int)status),
                    new KeyValuePair<string, object>("@CollectionDate", timestampCreated)
                };
                try
                {
                    var command = CreateSqlCommandWrapper(insertMetadataCommandBase, metadataParametersList);
                    command.CommandTimeout = 1;
                    command.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    return false;
                }
            }
            try
            {
                // The Telemetry row is inserted only after all of its metadata rows have been
                // written.
                var command = CreateSqlCommandWrapper(insertIntoCommandBase, parametersList);
                command.CommandTimeout = 1;
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Inserts the into.
        /// </summary>
        /// <param name="eventToSave">The event to save.</param>
        /// <param name="eventType">Type of the kpi.</param>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="deviceId">The DeviceId.</param>
        /// <param name="guid">The Guid.</param>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public bool InsertInto(KpiEvent eventToSave, KpiType eventType, DateTime timestamp, string deviceId, Guid guid, string data = "")
        {
            // Null or blank device ids become an empty string. CreateFinalCommand substitutes a
            // value only when it is a string, and a null reference does not match that test.
            deviceId = String.IsNullOrWhiteSpace(deviceId) ? "" : deviceId;
            const string insertIntoCommandBase = "INSERT INTO Kpi (EventId, EventType, Timestamp, FriendlyTimestamp, DeviceId, Data, Guid ) VALUES (@EventId, @EventType, @Timestamp, @FriendlyTimestamp, @DeviceId, @Data, @Guid)";
            var timestampValue = new DateTimeOffset(timestamp);
            // Timestamp holds the instant as Unix milliseconds, while FriendlyTimestamp below
            // holds the same time as formatted text.
            var timestampInt = timestampValue.ToUnixTimeMilliseconds();
            var parametersList = new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("@EventId", eventToSave.ToString()),
                new KeyValuePair<string, object>("@EventType", eventType.ToString()),
                new KeyValuePair<string, object>("@Timestamp", timestampInt),
                new KeyValuePair<string, object>("@DeviceId", deviceId), 
                new KeyValuePair<string, object>("@FriendlyTimestamp", timestamp.ToString("dd/MM/yyyy HH:mm:ss.ffff")),
                new KeyValuePair<string, object>("@Data", data), 
                new KeyValuePair<string, object>("@Guid", guid.Equals(Guid.Empty) ? "" : guid.ToString())
            };
            try
            {
                var command = CreateSqlCommandWrapper(insertIntoCommandBase, parametersList);
                command.CommandTimeout = 1;
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Inserts the into module.
        /// </summary>
        /// <param name="severity">The severity.</param>
        /// <param name="source">The source.</param>
        /// <param name="message">The message.</param>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="status">The status.</param>
        /// <param name="module">The module.</param>
        /// <returns></returns>
        public bool InsertIntoModule(Common.Logging.LogLevel severity, string source, string message, DateTime timestamp, UploadStatus status, Guid module)
        {
            // Identical to the single-entry logging insert, except that it also writes the Module
            // column from the given Guid.
            const string insertIntoCommandBase = "INSERT INTO Logging (Severity, Source, Message, TimeStamp, Status, UploadTimeStamp, Module, OrgId) VALUES (@Severity, @Source, @Message, @Timestamp, @Status, NULL, @Module, @OrgId)";
            var organizationId = _coreRuntimeContextAdapter.GetOrganizationId();
            var organizationIdString = organizationId == Guid.Empty ? string.Empty : organizationId.ToString();
            var parametersList = new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("@Severity", (int)severity),
                new KeyValuePair<string, object>("@Source", source),
                new KeyValuePair<string, object>("@Message", message),
                new KeyValuePair<string, object>("@Timestamp", timestamp),
                new KeyValuePair<string, object>("@Status", (int)status),
                new KeyValuePair<string, object>("@Module", module.ToString()),
                new KeyValuePair<string, object>("@OrgId", organizationIdString)
            };
            try
            {
                var command = CreateSqlCommandWrapper(insertIntoCommandBase, parametersList);
                command.CommandTimeout = 1;
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
            // The result reports only whether the statement ran; failures are logged to the
            // console and reported as false.
            return true;
        }

        /// <summary>
        /// Updates the metric.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="telemetryEvent">The telemetry event.</param>
        /// <returns></returns>
        public bool UpdateMetric(Guid sessionId, DateTime timestamp, Guid userId, TelemetryEvent telemetryEvent)
        {
            // The UPDATE matches every row with this session, user and event. If that event was
            // recorded twice for the same session and user, both rows get this end time. If no row
            // matches, nothing changes and the result is still true.
            const string updateMetricCommandBase = "UPDATE Telemetry SET EndTimestamp = @EndTimestamp WHERE SessionId = @SessionId AND UserId = @UserId AND EventId = @EventId";
            var timestampValue = new DateTimeOffset(timestamp);
            // The end time is converted the same way as the start in InsertInto, so the two values
            // can be compared directly.
            var timestampInt = timestampValue.ToUnixTimeMilliseconds();
            var parametersList = new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("@EndTimestamp", timestampInt),
                new KeyValuePair<string, object>("@SessionId", sessionId.ToString()),
                new KeyValuePair<string, object>("@UserId", userId.ToString()),
                new KeyValuePair<string, object>("@EventId", (int)telemetryEvent)
            };
            try
            {
                var command = CreateSqlCommandWrapper(updateMetricCommandBase, parametersList);
                command.CommandTimeout = 1;
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates the SQL command wrapper.
        /// </summary>
        /// <param name="baseString">The base string.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public ISqliteCommandWrapper CreateSqlCommandWrapper(string baseString, List<KeyValuePair<string, object>> parameters)
        {
            // Schema statements aside, every query and change in this class reaches the connection
            // this way. Values are written into the SQL text first, and the finished string is
            // then turned into a command.
            var command = CreateFinalCommand(baseString, parameters);
            return _sqliteConnectionWrapper.CreateSqliteCommandWrapper(command);
        }

        /// <summary>
        /// Creates the final command.
        /// </summary>
        /// <param name="baseString">The base string.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        private static string CreateFinalCommand(string baseString, List<KeyValuePair<string, object>> parameters)
        {
            // Maps each placeholder to its literal text. Lookups are ordinal and case sensitive,
            // so "@status" would not match a "@Status" key. The regex below is case sensitive as
            // well.
            var literals = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (var parameter in parameters)
            {
                // Empty keys are ignored. For a duplicate key, the first value wins and later ones
                // are dropped.
                if (string.IsNullOrEmpty(parameter.Key) || literals.ContainsKey(parameter.Key))
                {
                    continue;
                }
                var variable = parameter.Value;
                // Only int, long, string and DateTime values are converted. Any other value,
                // including null, is not added, so its placeholder stays in the SQL as written.
                // Callers cast enums to int first because a boxed enum does not pass the int test.
                if (variable is int)
                {
                    var intValue = (int)variable;
                    // The invariant culture keeps culture-specific signs and digit shapes out of
                    // the SQL.
                    literals[parameter.Key] = intValue.ToString(CultureInfo.InvariantCulture);
                }
                else if (variable is long)
                {
                    var longValue = (long)variable;
                    literals[parameter.Key] = longValue.ToString(CultureInfo.InvariantCulture);
                }
                else if (variable is string)
                {
                    var stringValue = variable as string;
                    // Doubling each single quote keeps a quote inside the value from ending the
                    // literal early. For example, it's becomes 'it''s'.
                    stringValue = stringValue?.Replace("'", "''");
                    literals[parameter.Key] = "'" + stringValue + "'";
                }
                else if (variable is DateTime)
                {
                    var dateTimeValue = (DateTime)variable;
                    // The DateTime is written to whole seconds with no offset, in the same text
                    // form that Delete builds for its Logging cutoff.
                    literals[parameter.Key] = "'" + dateTimeValue.ToString("yyyy-MM-dd HH:mm:ss") + "'";
                }
            }
            // With nothing to substitute, the statement is returned unchanged, as for the column
            // checks and the whole-table delete.
            if (literals.Count == 0)
            {
                return baseString;
            }
            // All placeholders are substituted in a single pass so that inserted values are never scanned again.
            var pattern = string.Join("|", literals.Keys.OrderByDescending(k => k.Length).Select(Regex.Escape));
            // Each match is looked up by its exact text. For example, with @Status=1, "WHERE
            // Status = @Status" becomes "WHERE Status = 1".
            return Regex.Replace(baseString, pattern, match => literals[match.Value]);
        }

        /// <summary>
        /// Updates the registries to uploaded.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="ids">The ids.</param>
        public void UpdateRegistriesToUploaded(SqLiteTables table, List<int> ids)
        {
            // Only SqLiteTables.Logging is mapped to a table name here.
            var tableStr = "";
            switch (table)
            {
                case SqLiteTables.Logging:
                    tableStr = "Logging";
                    break;
            }
            var sb = new StringBuilder();
            var separator = "";
            // The ids are joined with commas, so [3, 7, 9] becomes "3,7,9". An empty list gives
            // "IN ()", which SQLite accepts and which matches no rows.
            foreach (var id in ids)
            {
                sb.Append(separator + id);
                separator = ",";
            }
            // RowId refers to Logging's implicit rowid. The statement is a plain string that
            // CreateFinalCommand fills with the status and upload time.
            var updateStatement = "UPDATE " + tableStr + " SET Status = @Status, UploadTimeStamp = @UploadTimeStamp WHERE RowId IN (" + sb + ")";
            // The upload time is taken as UTC and stored as Unix milliseconds, which CleanDatabase
            // later compares with its seven-day cutoff for uploaded rows.
            var uploadDateTimeOffset = new DateTimeOffset(DateTime.UtcNow);
            var parametersUploaded = new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("@Status", (int)UploadStatus.Uploaded),
                new KeyValuePair<string, object>("@UploadTimeStamp", uploadDateTimeOffset.ToUnixTimeMilliseconds())
            };
            try
            {
                var updateTelemetrySessionCommand = CreateSqlCommandWrapper(updateStatement, parametersUploaded);
                updateTelemetrySessionCommand.CommandTimeout = 1;
                updateTelemetrySessionCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // On failure the rows keep their status, so GetLogEntryEntities, which selects
                // only not-uploaded rows, returns them again on its next call.
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Updates the registries.
        /// </summary>
        /// <param name="ids">The ids.</param>
        public void UpdateRegistries(Telemetry.Identifiers ids)
        {
            // The enum member's name is used as the SQL table name, so the SqLiteTables names must
            // match the created tables Logging, Telemetry and Metadata.
            foreach (SqLiteTables table in ids.RegistriesIds.Keys)
            {
                Dictionary<TelemetryEvent, List<int>> registryIds;
                ids.RegistriesIds.TryGetValue(table, out registryIds);
                // A table with a null entry is skipped, and so is an event with a null list in the
                // inner loop.
                if (null == registryIds)
                {
                    continue;
                }
                foreach (TelemetryEvent telemetryEvent in registryIds.Keys)
                {
                    List<int> registries;
                    registryIds.TryGetValue(telemetryEvent, out registries);
                    if (null == registries)
                    {
                        continue;
                    }
                    // One UPDATE runs per table and event, each with its own upload time. A
                    // failing statement is logged, and the remaining tables and events are still
                    // updated.
                    var uploadDateTimeOffset = new DateTimeOffset(DateTime.UtcNow);
                    // For Telemetry, RowId equals the Id column because Id is an INTEGER PRIMARY
                    // KEY, so the ids gathered from Id select the right rows.
                    var updateStatement = "UPDATE " + table.ToString() + " SET Status = @Status, UploadTimeStamp = @UploadTimeStamp WHERE RowId IN (" + GetInStatement(registries) + ")";
                    var parametersUploaded = new List<KeyValuePair<string, object>>()
                    {
                        new KeyValuePair<string, object>("@Status", (int)UploadStatus.Uploaded),
                        new KeyValuePair<string, object>("@UploadTimeStamp", uploadDateTimeOffset.ToUnixTimeMilliseconds())
                    };
                    try
                    {
                        var updateTelemetrySessionCommand = CreateSqlCommandWrapper(updateStatement, parametersUploaded);
                        updateTelemetrySessionCommand.CommandTimeout = 1;
                        updateTelemetrySessionCommand.ExecuteNonQuery();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the in statement.
        /// </summary>
        /// <param name="ids">The ids.</param>
        /// <returns></returns>
        private string GetInStatement(List<int> ids)
        {
            // Uses the same comma join as UpdateRegistriesToUploaded. For example, [12] gives
            // "12", and an empty list gives an empty string.
            var result = new StringBuilder();
            var separator = "";
            foreach (var id in ids)
            {
                result.Append(separator + id);
                separator = ",";
            }
            return result.ToString();
        }

        /// <summary>
        /// Retrieves the present screen summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrievePresentScreenSummation(ref SendParameters parameters)
        {
            // Like most Retrieve methods, this delegates to a shared helper with a fixed event.
            // The helper chooses the query, and TelemetryConverter shapes the result.
            return RetrieveSummation(ref parameters, TelemetryEvent.PresentingScreen);
        }

        /// <summary>
        /// Retrieves the present an application summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrievePresentAnAppSummation(ref SendParameters parameters)
        {
            return RetrieveSummation(ref parameters, TelemetryEvent.PresentingAnApp);
        }

        /// <summary>
        /// Retrieves the rft summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveRftSummation(ref SendParameters parameters)
        {
            return RetrieveSummation(ref parameters, TelemetryEvent.RequestToPresent);
        }

        /// <summary>
        /// Retrieves the av summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveAvSummation(ref SendParameters parameters)
        {
            return RetrieveSummation(ref parameters, TelemetryEvent.AdHocVoting);
        }

        /// <summary>
        /// Retrieves the summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="telemetryEvent">The telemetry event.</param>
        /// <returns></returns>
        private TelemetryJson RetrieveSummation(ref SendParameters parameters, TelemetryEvent telemetryEvent)
        {
            // Selects status-1 rows of one event and session that are no longer open (start
            // differs from end). The row must start at or after Start and end strictly before End.
            // For example, Start=1000 and End=2000 keep a row spanning 1200–1800 but drop one
            // spanning 1200–2000.
            const string selectSummationSqliteStatement = @"SELECT * FROM Telemetry 
 WHERE Status = 1
   AND StartTimestamp <> EndTimestamp
   AND StartTimestamp >= @StartTimestamp
   AND EndTimestamp < @EndTimestamp
   AND EventId = @EventId 
   AND SessionId = @SessionId
 ORDER BY StartTimestamp";
            // Any read error gives an empty list, so the converter is always called with a list.
            var telemetryEntities = GetAllTelemetryEntities(parameters, telemetryEvent, selectSummationSqliteStatement);
            // The parameters are passed by ref, so any change the converter makes to them reaches
            // the caller.
            return _telemetryConverter.ConvertSummation(telemetryEntities, ref parameters, telemetryEvent);
        }

        /// <summary>
        /// Gets all telemetry entities.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="telemetryEvent">The telemetry event.</param>
        /// <param name="sqliteStatement">The sqlite statement.</param>
        /// <param name="startTime">The start time.</param>
        /// <returns></returns>
        private List<TelemetryEntity> GetAllTelemetryEntities(SendParameters parameters, TelemetryEvent telemetryEvent, string sqliteStatement, long? startTime = null)
        {
            var entities = new List<TelemetryEntity>();
            // startTime lets RetrieveConnectionEventSummation move the lower bound back. Otherwise
            // the window starts at parameters.Start.
            var start = startTime ?? parameters.Start;
            var end = parameters.End;
            // Longs are written as numbers. The session id is written as quoted text in
            // Guid.ToString()'s default form, the same form the inserts store, so the text
            // comparison matches.
            var sqliteParameters = new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("@StartTimestamp", start),
                new KeyValuePair<string, object>("@EndTimestamp", end),
                new KeyValuePair<string, object>("@EventId", (int)telemetryEvent),
                new KeyValuePair<string, object>("@SessionId", parameters.Session.ToString())
            };

            try
            {
                var command = CreateSqlCommandWrapper(sqliteStatement, sqliteParameters);
                command.CommandTimeout = 1;
                var dataReader = command.ExecuteReaderWrapper();
                while (dataReader.Read())
                {
                    // Column indexes follow Telemetry's physical order: 0 Id, 1 SessionId, 2
                    // UserId, 3 EventId, 4 StartTimestamp, 5 EndTimestamp, 6 Source; OrgId, at
                    // 9, is read by name. Status and UploadTimeStamp at 7 and 8 are not read.
                    var startTimestamp = DateTimeOffset.FromUnixTimeMilliseconds(dataReader.GetInt64(4));
                    // FromUnixTimeMilliseconds gives offset zero, so the DateTime carries the UTC
                    // clock time with Kind Unspecified.
                    var converterStartTimestamp = startTimestamp.DateTime;
                    var endTimestamp = DateTimeOffset.FromUnixTimeMilliseconds(dataReader.GetInt64(5));
                    var converterEndTimestamp = endTimestamp.DateTime;
                    // An empty or NULL OrgId is read as Guid.Empty.
                    Guid.TryParse(dataReader["OrgId"]?.ToString(), out var organizationId);
                    // Each row becomes an entity with an empty metadata list. Metadata is attached
                    // only by the join readers.
                    entities.Add(new TelemetryEntity(dataReader.GetInt32(0), dataReader.GetGuid(1), dataReader.GetGuid(2), (TelemetryEvent)dataReader.GetInt32(3), converterStartTimestamp, converterEndTimestamp, dataReader.GetGuid(6), organizationId, new List<Common.Telemetry.Metadata>()));
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                // An error partway through discards the rows already read, and an empty list is
                // returned.
                return new List<TelemetryEntity>();
            }
            return entities;
        }

        /// <summary>
        /// Retrieves the peer to peer summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrievePeerToPeerSummation(ref SendParameters parameters)
        {
            // Runs the same query as RetrieveSummation for PeerConnection, but with its own
            // reader. It differs in how it handles failure and in passing the parameters to the
            // converter by value.
            var start = parameters.Start;
            var end = parameters.End;
            const string selectSummationSqliteStatement = @"SELECT * FROM Telemetry 
 WHERE Status = 1
   AND StartTimestamp <> EndTimestamp
   AND StartTimestamp >= @StartTimestamp
   AND EndTimestamp < @EndTimestamp
   AND EventId = @EventId 
   AND SessionId = @SessionId
 ORDER BY StartTimestamp";
            var parametersSummation = new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("@StartTimestamp", start),
                new KeyValuePair<string, object>("@EndTimestamp", end),
                new KeyValuePair<string, object>("@EventId", (int)TelemetryEvent.PeerConnection),
                new KeyValuePair<string, object>("@SessionId", parameters.Session.ToString())
            };
            var entities = new List<TelemetryEntity>();

            try
            {
                var command = CreateSqlCommandWrapper(selectSummationSqliteStatement, parametersSummation);
                command.CommandTimeout = 1;
                var dataReader = command.ExecuteReaderWrapper();
                while (dataReader.Read())
                {
                    var startTimestamp = DateTimeOffset.FromUnixTimeMilliseconds(dataReader.GetInt64(4));
                    var converterStartTimestamp = startTimestamp.DateTime;
                    var endTimestamp = DateTimeOffset.FromUnixTimeMilliseconds(dataReader.GetInt64(5));
                    var converterEndTimestamp = endTimestamp.DateTime;
                    // An empty or NULL OrgId is read as Guid.Empty.
                    Guid.TryParse(dataReader["OrgId"]?.ToString(), out var organizationId);
                    entities.Add(new TelemetryEntity(dataReader.GetInt32(0), dataReader.GetGuid(1), dataReader.GetGuid(2), (TelemetryEvent)dataReader.GetInt32(3), converterStartTimestamp, converterEndTimestamp, dataReader.GetGuid(6), organizationId, new List<Common.Telemetry.Metadata>()));
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                // On failure it returns null without calling the converter, unlike the shared
                // helpers, which convert an empty list.
                return null;
            }

            // The parameters go by value here, so the converter cannot change the caller's copy
            // through this call.
            return _telemetryConverter.ConvertPeerToPeerSummation(entities, parameters);
        }

        /// <summary>
        /// Retrieves the extended display summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveExtendedDisplaySummation(ref SendParameters parameters)
        {
            return RetrieveConnectionSummation(ref parameters, TelemetryEvent.ExtendedDisplay);
        }

        /// <summary>
        /// Retrieves the meeting summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveMeetingSummation(ref SendParameters parameters)
        {
            // Meeting and PIN connections use RetrieveConnectionEventSummation, which ignores the
            // session and reaches back to the last peer connection's end. Extended display and
            // link use RetrieveConnectionSummation, which stays within the session.
            return RetrieveConnectionEventSummation(ref parameters, TelemetryEvent.MeetingConnection);
        }

        /// <summary>
        /// Retrieves the pin summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrievePinSummation(ref SendParameters parameters)
        {
            return RetrieveConnectionEventSummation(ref parameters, TelemetryEvent.PinConnection);
        }

        /// <summary>
        /// Retrieves the link summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveLinkSummation(ref SendParameters parameters)
        {
            return RetrieveConnectionSummation(ref parameters, TelemetryEvent.Connection);
        }

        /// <summary>
        /// Retrieves the connection event summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="telemetryEvent">The telemetry event.</param>
        /// <returns></returns>
        private TelemetryJson RetrieveConnectionEventSummation(ref SendParameters parameters, TelemetryEvent telemetryEvent)
        {
            // The lower bound becomes the end of the latest PeerConnection row that ended before
            // the window start. For example, Start=5000 with a peer connection ending at 4200
            // selects rows starting at or after 4200. If none exists, the bound is 0 and all
            // earlier rows qualify.
            var minimumStart = GetLastSessionEnd(parameters.Start);
            // No session filter and no start-differs-from-end check, so rows still open and rows
            // from other sessions are included. The @SessionId value that GetAllTelemetryEntities
            // supplies has no placeholder here and has no effect.
            const string selectSummationSqliteStatement = @"SELECT * FROM Telemetry 
 WHERE Status = 1
   AND StartTimestamp >= @StartTimestamp
   AND EndTimestamp < @EndTimestamp
   AND EventId = @EventId 
 ORDER BY StartTimestamp";
            var telemetryEntities = GetAllTelemetryEntities(parameters, telemetryEvent, selectSummationSqliteStatement, minimumStart);
            return _telemetryConverter.ConvertConnection(telemetryEntities, ref parameters, telemetryEvent);
        }

        /// <summary>
        /// Gets the last session end.
        /// </summary>
        /// <param name="start">The window start.</param>
        /// <returns></returns>
        private long GetLastSessionEnd(long start)
        {
            // Always looks at PeerConnection rows, whatever event the caller is summing.
            const string selectLastSessionEndStatement = @"SELECT EndTimestamp 
  FROM Telemetry
 WHERE EndTimestamp < @EndTimestamp 
   AND EventId = @EventId 
 ORDER BY EndTimestamp DESC LIMIT 1";
            // The comparison is strict, so a peer connection ending exactly at the window start is
            // not taken. Status is not checked, so uploaded rows count too.
            var sqliteParameters = new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("@EndTimestamp", start),
                new KeyValuePair<string, object>("@EventId", (int)TelemetryEvent.PeerConnection)
            };
            try
            {
                var command = CreateSqlCommandWrapper(selectLastSessionEndStatement, sqliteParameters);
                command.CommandTimeout = 1;
                var dataReader = command.ExecuteReaderWrapper();
                var result = 0L;
                // When no row matches, the result stays 0, which opens the window back to the Unix
                // epoch.
                if (dataReader.Read())
                    result = dataReader.GetInt64(0);

                return result;
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }

            // A read error also yields 0, the same as finding no row.
            return 0L;
        }

        /// <summary>
        /// Retrieves the connection summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="telemetryEvent">The telemetry event.</param>
        /// <returns></returns>
        private TelemetryJson RetrieveConnectionSummation(ref SendParameters parameters, TelemetryEvent telemetryEvent)
        {
            // Like RetrieveSummation, but without the start-differs-from-end test, so events never
            // closed by UpdateMetric are included.
            const string selectSummationSqliteStatement = @"SELECT * FROM Telemetry 
 WHERE Status = 1
   AND StartTimestamp >= @StartTimestamp
   AND EndTimestamp < @EndTimestamp
   AND EventId = @EventId 
   AND SessionId = @SessionId
 ORDER BY StartTimestamp";
            var telemetryEntities = GetAllTelemetryEntities(parameters, telemetryEvent, selectSummationSqliteStatement);
            return _telemetryConverter.ConvertConnection(telemetryEntities, ref parameters, telemetryEvent);
        }


        /// <summary>
        /// Retrieves the lock summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveLockSummation(ref SendParameters parameters)
        {
            return RetrieveSummation(ref parameters, TelemetryEvent.SessionLock);
        }

        /// <summary>
        /// Retrieves the moderation summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveModerationSummation(ref SendParameters parameters)
        {
            // Reads the session's metadata rows for ModerationOn, with no time window, ordered by
            // Key. Only columns 0 Id, 4 Key and 5 Value are read.
            const string selectSummationSqliteStatement = @"SELECT * FROM Metadata 
 WHERE Status = 1
   AND EventId = @EventId 
   AND SessionId = @SessionId
 ORDER BY Key";
            var sqliteParameters = new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("@EventId", (int)TelemetryEvent.ModerationOn),
                new KeyValuePair<string, object>("@SessionId", parameters.Session.ToString())
            };
            var metadatas = new List<Common.Telemetry.Metadata>();
            try
            {
                var command = CreateSqlCommandWrapper(selectSummationSqliteStatement, sqliteParameters);
                command.CommandTimeout = 1;
                var dataReader = command.ExecuteReaderWrapper();
                while (dataReader.Read())
                {
                    metadatas.Add(new Common.Telemetry.Metadata()
                    {
                        Id = dataReader.GetInt32(0),
                        Key = dataReader.GetString(4),
                        Value = dataReader.GetString(5)
                    });
                }
            }
            catch (Exception exception)
            {
                // Rows read before an error stay in the list, and the converter runs on that
                // partial list.
                Console.WriteLine(exception);
            }
            return _telemetryConverter.ConvertModeration(metadatas, ref parameters);
        }

        /// <summary>
        /// Retrieves the preview summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrievePreviewSummation(ref SendParameters parameters)
        {
            // Confirmation requests are summed within the session by the connection helper, so
            // events never closed by UpdateMetric are also included.
            return RetrieveConnectionSummation(ref parameters, TelemetryEvent.PresenterConfirmationRequested);
        }

        /// <summary>
        /// Retrieves the force start presenting summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveForceStartPresentingSummation(ref SendParameters parameters)
        {
            return RetrieveConnectionSummation(ref parameters, TelemetryEvent.ForceStartPresenting);
        }

        /// <summary>
        /// Retrieves the force stop presenting summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveForceStopPresentingSummation(ref SendParameters parameters)
        {
            return RetrieveConnectionSummation(ref parameters, TelemetryEvent.ForceStopPresenting);
        }

        /// <summary>
        /// Retrieves the processor maximum usage.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveProcessorMaxUsage(ref SendParameters parameters)
        {
            // The usage and data-send methods all go through RetrieveUsage, which differs from
            // RetrieveMetadataCollection only in the converter it calls.
            return RetrieveUsage(ref parameters, TelemetryEvent.CpuMaxUsage);
        }

        /// <summary>
        /// Retrieves the processor minimum usage.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveProcessorMinUsage(ref SendParameters parameters)
        {
            return RetrieveUsage(ref parameters, TelemetryEvent.CpuMinUsage);
        }

        /// <summary>
        /// Retrieves the processor average usage.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveProcessorAvgUsage(ref SendParameters parameters)
        {
            return RetrieveUsage(ref parameters, TelemetryEvent.CpuAverageUsage);
        }

        /// <summary>
        /// Retrieves the memory maximum usage.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveMemoryMaxUsage(ref SendParameters parameters)
        {
            return RetrieveUsage(ref parameters, TelemetryEvent.MemoryMaxUsage);
        }

        /// <summary>
        /// Retrieves the memory minimum usage.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveMemoryMinUsage(ref SendParameters parameters)
        {
            return RetrieveUsage(ref parameters, TelemetryEvent.MemoryMinUsage);
        }

        /// <summary>
        /// Retrieves the memory average usage.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveMemoryAvgUsage(ref SendParameters parameters)
        {
            return RetrieveUsage(ref parameters, TelemetryEvent.MemoryAverageUsage);
        }

        /// <summary>
        /// Retrieves the maximum data send.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveMaxDataSend(ref SendParameters parameters)
        {
            return RetrieveUsage(ref parameters, TelemetryEvent.DataSendMax);
        }

        /// <summary>
        /// Retrieves the minimum data send.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveMinDataSend(ref SendParameters parameters)
        {
            return RetrieveUsage(ref parameters, TelemetryEvent.DataSendMin);
        }

        /// <summary>
        /// Retrieves the average data send.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveAvgDataSend(ref SendParameters parameters)
        {
            return RetrieveUsage(ref parameters, TelemetryEvent.DataSendAverage);
        }

        /// <summary>
        /// Retrieves the maximum data received.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveMaxDataReceived(ref SendParameters parameters)
        {
            return RetrieveUsage(ref parameters, TelemetryEvent.DataReceiveMax);
        }

        /// <summary>
        /// Retrieves the minimum data received.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveMinDataReceived(ref SendParameters parameters)
        {
            return RetrieveUsage(ref parameters, TelemetryEvent.DataReceiveMin);
        }

        /// <summary>
        /// Retrieves the average data received.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveAvgDataReceived(ref SendParameters parameters)
        {
            return RetrieveUsage(ref parameters, TelemetryEvent.DataReceiveAverage);
        }

        /// <summary>
        /// Retrieves the drop packets.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveDropPackets(ref SendParameters parameters)
        {
            return RetrieveUsage(ref parameters, TelemetryEvent.IPV4DatagramsDiscarded);
        }

        /// <summary>
        /// Retrieves the version summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveVersionSummation(ref SendParameters parameters)
        {
            return RetrieveUsage(ref parameters, TelemetryEvent.ActiveProcesses);
        }

        /// <summary>
        /// Retrieves the file shared summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveFileSharedSummation(ref SendParameters parameters)
        {
            // Same join as RetrieveUsage, plus two conditions: each metadata row must be collected
            // within its event's span, inclusive at both ends, and after the window start. Only
            // the metadata row's status is checked.
            const string selectSummationSqliteStatement = @"SELECT t.*, m.*  
  FROM Metadata m, Telemetry t
 WHERE m.Status = 1
   AND t.SessionId = m.SessionId
   AND t.UserId = m.UserId
   AND t.EventId = m.EventId
   AND t.StartTimestamp >= @StartTimestamp
   AND t.EndTimestamp < @EndTimestamp
   AND t.EventId = @EventId 
   AND t.SessionId = @SessionId
   AND m.CollectionDate > @StartTimestamp
  AND t.StartTimestamp <= m.CollectionDate    
    AND t.EndTimestamp >= m.CollectionDate
ORDER BY m.Key";
            var sqliteParameters = new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("@StartTimestamp", parameters.Start),
                new KeyValuePair<string, object>("@EndTimestamp", parameters.End),
                new KeyValuePair<string, object>("@EventId", (int)TelemetryEvent.FileShared),
                new KeyValuePair<string, object>("@SessionId", parameters.Session.ToString())
            };
            var entities = new List<TelemetryEntity>();
            try
            {
                // An exception from the reader leaves the list empty, and the converter still
                // runs.
                entities.AddRange(GetAllTelemetryMetadataEntities(selectSummationSqliteStatement, sqliteParameters));
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }

            return _telemetryConverter.ConvertFileSharedSummation(entities, ref parameters);
        }

        /// <summary>
        /// Retrieves the usage.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="telemetryEvent">The telemetry event.</param>
        /// <returns></returns>
        private TelemetryJson RetrieveUsage(ref SendParameters parameters, TelemetryEvent telemetryEvent)
        {
            // Joins each Telemetry row of the event and session in the window with its metadata
            // rows collected after the window start. Only Metadata's Status is tested, not
            // Telemetry's.
            const string selectSummationSqliteStatement = @"SELECT t.*, m.*  
  FROM Metadata m, Telemetry t
 WHERE m.Status = 1
   AND t.SessionId = m.SessionId
   AND t.UserId = m.UserId
   AND t.EventId = m.EventId
   AND t.StartTimestamp >= @StartTimestamp
   AND t.EndTimestamp < @EndTimestamp
   AND t.EventId = @EventId 
   AND t.SessionId = @SessionId
   AND m.CollectionDate > @StartTimestamp
ORDER BY m.Key";
            var sqliteParameters = new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("@StartTimestamp", parameters.Start),
                new KeyValuePair<string, object>("@EndTimestamp", parameters.End),
                new KeyValuePair<string, object>("@EventId", (int)telemetryEvent),
                new KeyValuePair<string, object>("@SessionId", parameters.Session.ToString())
            };
            var entities = new List<TelemetryEntity>();
            try
            {
                entities.AddRange(GetAllTelemetryMetadataEntities(selectSummationSqliteStatement, sqliteParameters));
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
            // The event is passed along so one converter method can build the result for whichever
            // measure was requested.
            return _telemetryConverter.ConvertUsage(entities, ref parameters, telemetryEvent);
        }

        /// <summary>
        /// Retrieves the hardware collection.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveHardwareCollection(ref SendParameters parameters)
        {
            // The configuration methods differ only in the event passed to
            // RetrieveMetadataCollection.
            return RetrieveMetadataCollection(TelemetryEvent.ConfigurationHardware, ref parameters);
        }

        /// <summary>
        /// Retrieves the resolution collection.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveResolutionCollection(ref SendParameters parameters)
        {
            return RetrieveMetadataCollection(TelemetryEvent.ConfigurationResolution, ref parameters);
        }

        /// <summary>
        /// Retrieves the touch enabled collection.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveTouchEnabledCollection(ref SendParameters parameters)
        {
            return RetrieveMetadataCollection(TelemetryEvent.ConfigurationTouchEnabled, ref parameters);
        }

        /// <summary>
        /// Retrieves the display collection.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveDisplayCollection(ref SendParameters parameters)
        {
            return RetrieveMetadataCollection(TelemetryEvent.ConfigurationDisplay, ref parameters);
        }

        /// <summary>
        /// Retrieves the os collection.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveOsCollection(ref SendParameters parameters)
        {
            return RetrieveMetadataCollection(TelemetryEvent.ConfigurationOs, ref parameters);
        }

        /// <summary>
        /// Retrieves the cpu collection.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveCpuCollection(ref SendParameters parameters)
        {
            return RetrieveMetadataCollection(TelemetryEvent.ConfigurationCpu, ref parameters);
        }

        /// <summary>
        /// Retrieves the amt collection.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveAmtCollection(ref SendParameters parameters)
        {
            return RetrieveMetadataCollection(TelemetryEvent.ConfigurationAmt, ref parameters);
        }

        /// <summary>
        /// Retrieves the language collection.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveLanguageCollection(ref SendParameters parameters)
        {
           return RetrieveMetadataCollection(TelemetryEvent.ConfigurationLanguage, ref parameters);
        }

        /// <summary>
        /// Retrieves the plugin defined summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrievePluginDefinedSummation(ref SendParameters parameters)
        {
            return RetrieveMetadataCollection(TelemetryEvent.PluginDefinedEvent, ref parameters);
        }

        /// <summary>
        /// Retrieves the user connected summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveUserConnectedSummation(ref SendParameters parameters)
        {
            var start = parameters.Start;
            var end = parameters.End;
            // The join matches only session and user, not EventId. Each UserConnected row
            // therefore pairs with every Metadata row of the same session and user, whatever event
            // that metadata belongs to. The unqualified EndTimestamp resolves to Telemetry because
            // Metadata has no such column.
            const string selectSummationSqliteStatement = @"SELECT t.*, m.* 
 FROM Telemetry t, Metadata m
WHERE t.Status = 1
  AND t.SessionId = m.SessionId
  AND t.UserId = m.UserId
  AND t.StartTimestamp <> EndTimestamp
  AND t.StartTimestamp >= @StartTimestamp
  AND t.EndTimestamp < @EndTimestamp
  AND t.EventId = @EventId 
  AND t.SessionId = @SessionId
ORDER BY t.StartTimestamp";
            var parametersSummation = new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("@StartTimestamp", start),
                new KeyValuePair<string, object>("@EndTimestamp", end),
                new KeyValuePair<string, object>("@EventId", (int)TelemetryEvent.UserConnected),
                new KeyValuePair<string, object>("@SessionId", parameters.Session.ToString())
            };
            var entities = new List<TelemetryEntity>();
            try
            {
                entities.AddRange(GetAllTelemetryMetadataEntities(selectSummationSqliteStatement, parametersSummation));
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }

            // The parameters go by value, so the converter's changes do not reach the caller.
            return _telemetryConverter.ConvertUserConnectedSummation(entities, parameters);
        }

        /// <summary>
        /// Retrieves the plugins used summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrievePluginsUsedSummation(ref SendParameters parameters)
        {
            // The lower bound is built by moving parameters.Start back 30 days through a DateTime
            // and converting it back to Unix milliseconds.
            var convertedDateTimeStart = DateTimeOffset.FromUnixTimeMilliseconds(parameters.Start);
            var startLessRtcSync = convertedDateTimeStart.DateTime;
            startLessRtcSync = startLessRtcSync.AddDays(-30);
            convertedDateTimeStart = new DateTimeOffset(startLessRtcSync);
            var start = convertedDateTimeStart.ToUnixTimeMilliseconds();
            // The window ends at parameters.Start, not parameters.End, so it covers the period
            // before the upload window and spans all sessions.
            var end = parameters.Start;
            const string selectSummationSqliteStatement = @"SELECT t.*, m.*  
  FROM Telemetry t, Metadata m
 WHERE t.Status = 1
   AND t.EventId = m.EventId
   AND t.SessionId = m.SessionId
   AND t.UserId = m.UserId
   AND t.StartTimestamp >= @StartTimestamp
   AND t.EndTimestamp < @EndTimestamp
   AND t.EventId = @EventId
ORDER BY t.StartTimestamp";
            // There is no @SessionId entry because this query has no session placeholder.
            var parametersSummation = new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("@StartTimestamp", start),
                new KeyValuePair<string, object>("@EndTimestamp", end),
                new KeyValuePair<string, object>("@EventId", (int)TelemetryEvent.PluginInitStart),
            };
            var entities = new List<TelemetryEntity>();
            try
            {
                entities.AddRange(GetAllTelemetryMetadataEntities(selectSummationSqliteStatement, parametersSummation));
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }

            return _telemetryConverter.ConvertPluginsUsed(entities, ref parameters);
        }

        /// <summary>
        /// Gets all telemetry metadata entities.
        /// </summary>
        /// <param name="select">The select.</param>
        /// <param name="sqlParameters">The SQL parameters.</param>
        /// <returns></returns>
        private List<TelemetryEntity> GetAllTelemetryMetadataEntities(string select, List<KeyValuePair<string, object>> sqlParameters)
        {
            // There is no try block here. Exceptions reach the calling Retrieve method, which
            // catches them and discards anything read.
            var command = CreateSqlCommandWrapper(select, sqlParameters);
            command.CommandTimeout = 1;
            var dataReader = command.ExecuteReaderWrapper();
            // The rows are anonymous objects stored as dynamic, so the property reads in the
            // GroupBy below are resolved at run time.
            var entitiesList = new List<dynamic>();
            while (dataReader.Read())
            {
                var startTimestamp = DateTimeOffset.FromUnixTimeMilliseconds(dataReader.GetInt64(4));
                var converterStartTimestamp = startTimestamp.DateTime;
                var endTimestamp = DateTimeOffset.FromUnixTimeMilliseconds(dataReader.GetInt64(5));
                var converterEndTimestamp = endTimestamp.DateTime;
                // An empty or NULL OrgId is read as Guid.Empty.
                Guid.TryParse(dataReader["OrgId"]?.ToString(), out var organizationId);
                // Positions assume t.* comes before m.* in the SELECT, which every caller keeps
                // even when FROM lists Metadata first. Telemetry fills 0–9 and Metadata starts at
                // 10, giving 10 Id, 14 Key and 15 Value.
                var x = new
                {
                    TelemetryId = dataReader.GetInt32(0),
                    SessionId = dataReader.GetGuid(1),
                    UserId = dataReader.GetGuid(2),
                    TelemetryEvent = (TelemetryEvent)dataReader.GetInt32(3),
                    StartTimestamp = converterStartTimestamp,
                    EndTimestamp = converterEndTimestamp,
                    Source = dataReader.GetGuid(6), 
                    OrgId = organizationId,
                    MetadataKey = dataReader.GetString(14),
                    MetadataValue = dataReader.GetString(15),
                    MetadataId = dataReader.GetInt32(10)
                };
                entitiesList.Add(x);
            }
            // The join repeats a Telemetry row once for each matching metadata row, and grouping
            // on the Telemetry fields folds those copies back into one entity. For example,
            // Telemetry Id 5 with three metadata rows gives three reader rows and one entity with
            // three Metadata items. GroupBy keeps groups and items in reader order.
            var entities
                = entitiesList.GroupBy(k => new
                {
                    k.TelemetryId,
                    k.SessionId,
                    k.UserId,
                    k.TelemetryEvent,
                    k.StartTimestamp,
                    k.EndTimestamp,
                    k.Source,
                    k.OrgId
                })
                .Select(i => new TelemetryEntity(i.Key.TelemetryId, i.Key.SessionId, i.Key.UserId, i.Key.TelemetryEvent, i.Key.StartTimestamp, i.Key.EndTimestamp, i.Key.Source, i.Key.OrgId, i.Select(l => new Common.Telemetry.Metadata { Id = l.MetadataId, Key = l.MetadataKey, Value = l.MetadataValue
                   }).ToList()))
                                                 .ToList();
            return entities;
        }

        /// <summary>
        /// Retrieves the metadata collection.
        /// </summary>
        /// <param name="telemetryEvent">The telemetry event.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        private TelemetryJson RetrieveMetadataCollection(TelemetryEvent telemetryEvent, ref SendParameters parameters)
        {
            // Same query as RetrieveUsage. Metadata counts only if collected after the window
            // start and belonging to an event that lies inside the window.
            const string selectSummationSqliteStatement = @"SELECT t.*, m.*  
  FROM Metadata m, Telemetry t
 WHERE m.Status = 1
   AND t.SessionId = m.SessionId
   AND t.UserId = m.UserId
   AND t.EventId = m.EventId
   AND t.StartTimestamp >= @StartTimestamp
   AND t.EndTimestamp < @EndTimestamp
   AND t.EventId = @EventId 
   AND t.SessionId = @SessionId
   AND m.CollectionDate > @StartTimestamp
ORDER BY m.Key";
            var sqliteParameters = new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("@StartTimestamp", parameters.Start),
                new KeyValuePair<string, object>("@EndTimestamp", parameters.End),
                new KeyValuePair<string, object>("@EventId", (int)telemetryEvent),
                new KeyValuePair<string, object>("@SessionId", parameters.Session.ToString())
            };
            var entities = new List<TelemetryEntity>();
            try
            {
                entities.AddRange(GetAllTelemetryMetadataEntities(selectSummationSqliteStatement, sqliteParameters));
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
            return _telemetryConverter.ConvertMetadataCollection(entities, ref parameters, telemetryEvent);
        }

        /// <summary>
        /// Retrieves the remote views summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveRemoteViewsSummation(ref SendParameters parameters)
        {
            return RetrieveConnectionSummation(ref parameters, TelemetryEvent.DeviceView);
        }

        /// <summary>
        /// Retrieves the annotations summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveAnnotationsSummation(ref SendParameters parameters)
        {
            return RetrieveConnectionSummation(ref parameters, TelemetryEvent.DeviceAnnotation);
        }

        /// <summary>
        /// Retrieves the touch back summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveTouchBackSummation(ref SendParameters parameters)
        {
            return RetrieveConnectionSummation(ref parameters, TelemetryEvent.DeviceEmulation);
        }

        /// <summary>
        /// Retrieves the simultaneous sharing summation.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public TelemetryJson RetrieveSimultaneousSharingSummation(ref SendParameters parameters)
        {
            return RetrieveConnectionSummation(ref parameters, TelemetryEvent.DeviceSimultaneousSharing);
        }

        /// <summary>
        /// Keeps rows that were never uploaded for 31 days and uploaded rows for 7 days. Kpi rows
        /// are not touched. For example, an uploaded Telemetry row whose upload was 8 days ago is
        /// deleted, while a not-uploaded row started 20 days ago stays.
        /// </summary>
        public void CleanDatabase()
        {
            // Both cutoffs are taken from the UTC clock and expressed as Unix milliseconds. Delete
            // turns them into text for Logging.
            var retentionDateValueMax = new DateTimeOffset(DateTime.UtcNow.AddDays(-31));
            var retentionValueMax = retentionDateValueMax.ToUnixTimeMilliseconds();
            var retentionDateValueMin = new DateTimeOffset(DateTime.UtcNow.AddDays(-7));
            var retentionValueMin = retentionDateValueMin.ToUnixTimeMilliseconds();
            // Telemetry and Metadata are aged separately, each by its own column, so a metadata
            // row can outlive its Telemetry row or be removed before it.
            Delete(SqLiteTables.Telemetry, UploadStatus.NotUploaded, retentionValueMax);
            Delete(SqLiteTables.Metadata, UploadStatus.NotUploaded, retentionValueMax);
            Delete(SqLiteTables.Logging, UploadStatus.NotUploaded, retentionValueMax);
            Delete(SqLiteTables.Telemetry, UploadStatus.Uploaded, retentionValueMin);
            Delete(SqLiteTables.Metadata, UploadStatus.Uploaded, retentionValueMin);
            Delete(SqLiteTables.Logging, UploadStatus.Uploaded, retentionValueMin);
        }

        /// <summary>
        /// Retrieves the session parameters.
        /// </summary>
        /// <param name="deviceType">Type of the device.</param>
        /// <returns></returns>
        public List<SendParameters> RetrieveSessionParameters(DeviceType deviceType)
        {
            // Selects SessionStart rows with status 1 that belong to the current organization or
            // to none (NULL or ''), ordered by Id, which is insertion order.
            const string selectSummationSqliteStatement = @"SELECT t.Id, t.SessionId, t.StartTimestamp, t.EndTimestamp  
  FROM Telemetry t
 WHERE t.Status = 1
  AND t.EventId = @EventId 
  AND (t.OrgId IS NULL OR t.OrgId IN('',@OrgId))
ORDER BY t.Id";

            var organizationId = _coreRuntimeContextAdapter.GetOrganizationId();
            // The same mapping as the logging inserts, so the empty organization Guid becomes ''.
            var organizationIdString = organizationId == Guid.Empty ? string.Empty : organizationId.ToString();
            var sqliteParameters = new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("@EventId", (int)TelemetryEvent.SessionStart),
                new KeyValuePair<string, object>("@OrgId", organizationIdString)
            };

            var sessionList = new List<SendParameters>();

            try
            {
                var command = CreateSqlCommandWrapper(selectSummationSqliteStatement, sqliteParameters);
                command.CommandTimeout = 1;
                var dataReader = command.ExecuteReaderWrapper();
                while (dataReader.Read())
                {
                    // Each row's start and end become the upload window for that session. The
                    // Retrieve methods then use these values as @StartTimestamp and @EndTimestamp.
                    var sendParameters = new SendParameters
                    {
                        Session = dataReader.GetGuid(1),
                        Start = dataReader.GetInt64(2),
                        End = dataReader.GetInt64(3),
                        DeviceType = deviceType,
                        SubmitType = UploadType.PerSession,
                        Identifiers = new Identifiers()
                    };
                    // The row's Telemetry Id is recorded under SessionStart. UpdateRegistries
                    // takes Identifiers grouped by table and event and marks ids like this one
                    // uploaded.
                    sendParameters.Identifiers.AddId(SqLiteTables.Telemetry, TelemetryEvent.SessionStart, dataReader.GetInt32(0));
                    sessionList.Add(sendParameters);
                }
            }
            catch (Exception exception)
            {
                // Sessions read before an error are still returned, and the error is only logged.
                Console.WriteLine(exception);
            }
            return sessionList;
        }

        /// <summary>
        /// Retrieves the monthly parameters.
        /// </summary>
        /// <param name="deviceType">Type of the device.</param>
        /// <returns></returns>
        public SendParameters RetrieveMonthlyParameters(DeviceType deviceType)
        {
            // Newest start first, and only the first row is used, so older Monthly rows are
            // ignored.
            const string selectSummationSqliteStatement = @"SELECT t.Id, t.SessionId, t.StartTimestamp, t.EndTimestamp  
  FROM Telemetry t
 WHERE t.Status = 1
  AND t.EventId = @EventId 
ORDER BY t.StartTimestamp DESC";
            var sqliteParameters = new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("@EventId", (int)TelemetryEvent.Monthly)
            };
            try
            {
                var command = CreateSqlCommandWrapper(selectSummationSqliteStatement, sqliteParameters);
                command.CommandTimeout = 1;
                var dataReader = command.ExecuteReaderWrapper();
                if (dataReader.Read())
                {
                    var sendParameters = new SendParameters
                    {
                        Session = dataReader.GetGuid(1),
                        Start = dataReader.GetInt64(2),
                        End = dataReader.GetInt64(3),
                        DeviceType = deviceType,
                        SubmitType = UploadType.Monthly,
                        Identifiers = new Identifiers()
                    };
                    // The Monthly row's Id is recorded under its table and event, so it can be
                    // marked uploaded in the same way as a session row.
                    sendParameters.Identifiers.AddId(SqLiteTables.Telemetry, TelemetryEvent.Monthly, dataReader.GetInt32(0));
                    return sendParameters;
                }

            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
            // Null means either that no Monthly row with status 1 exists or that the read failed.
            return null;
        }

        /// <summary>
        /// Deletes the specified table.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="status">The status.</param>
        /// <param name="retentionTime">The retention time.</param>
        private void Delete(SqLiteTables table, UploadStatus status, long retentionTime)
        {
            // The column compared and the form of the cutoff are chosen by status and table.
            // Logging needs a text cutoff, and the other tables use Unix milliseconds.
            var retention = "";
            var column = "";
            switch (status)
            {
                case UploadStatus.NotUploaded:
                    switch (table)
                    {
                        case SqLiteTables.Logging:
                            // Logging times are stored as 'yyyy-MM-dd HH:mm:ss' text by
                            // CreateFinalCommand, and that format sorts in time order. The cutoff
                            // is rebuilt in the same format from the UTC clock time, so the
                            // comparison is between strings.
                            column = "Timestamp";
                            var retentionDate = DateTimeOffset.FromUnixTimeMilliseconds(retentionTime);
                            retention = retentionDate.DateTime.ToString("yyyy-MM-dd HH:mm:ss");
                            break;
                        case SqLiteTables.Telemetry:
                            // Rows not yet uploaded have no upload time, so Telemetry ages by
                            // StartTimestamp and Metadata by CollectionDate.
                            column = "StartTimestamp";
                            break;
                        case SqLiteTables.Metadata:
                            column = "CollectionDate";
                            break;
                    }
                    break;
                case UploadStatus.Uploaded:
                    switch (table)
                    {
                        case SqLiteTables.Logging:
                            column = "Timestamp";
                            var retentionDate = DateTimeOffset.FromUnixTimeMilliseconds(retentionTime);
                            retention = retentionDate.DateTime.ToString("yyyy-MM-dd HH:mm:ss");
                            break;
                        default:
                            // Uploaded Telemetry and Metadata rows age from the moment they were
                            // marked uploaded, not from when the event happened.
                            column = "UploadTimeStamp";
                            break;
                    }
                    break;
            }
            // The table name comes from the enum member name, and only the status and cutoff
            // values are substituted.
            var selectSummationSqliteStatement = "DELETE FROM " + table.ToString() + @"
      WHERE Status = @Status 
        AND " + column + @" < @RetentionTime ";
            var sqliteParameters = new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("@Status", (int)status),
            };
            if (table == SqLiteTables.Logging)
            {
                // The text cutoff is written as a quoted literal, and the long cutoff below as a
                // bare number, matching how each table stores its times.
                sqliteParameters.Add(new KeyValuePair<string, object>("@RetentionTime", retention));
            }
            else
            {
                sqliteParameters.Add(new KeyValuePair<string, object>("@RetentionTime", retentionTime));
            }
            try
            {
                var command = CreateSqlCommandWrapper(selectSummationSqliteStatement, sqliteParameters);
                command.CommandTimeout = 1;
                command.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
        }

        /// <summary>
        /// Deletes the specified table.
        /// </summary>
        /// <param name="table">The table.</param>
        private void Delete(SqLiteTables table)
        {
            // Deletes every row with no condition, so no placeholders are needed and the empty
            // list leaves the statement unchanged.
            var selectSummationSqliteStatement = "DELETE FROM " + table.ToString();
            var sqliteParameters = new List<KeyValuePair<string, object>>();
            try
            {
                var command = CreateSqlCommandWrapper(selectSummationSqliteStatement, sqliteParameters);
                command.CommandTimeout = 1;
                command.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
        }

        /// <summary>
        /// Gets the latest application launch start.
        /// </summary>
        /// <returns></returns>
        public Guid GetLatestAppLaunchStart()
        {
            // Groups the application-launch start rows by Guid and takes each group's latest time.
            // The group with the newest time comes first, and LIMIT 1 returns its Guid. Rows with
            // an empty or NULL Guid form groups of their own.
            const string selectSummationSqliteStatement = @"SELECT Guid, MAX(TimeStamp) Stamp
  FROM Kpi
 WHERE EventId = 'ApplicationLaunch'
  AND EventType = 'Start'
GROUP BY Guid
ORDER BY Stamp DESC
LIMIT 1";
            var sqliteParameters = new List<KeyValuePair<string, object>>();
            try
            {
                var command = CreateSqlCommandWrapper(selectSummationSqliteStatement, sqliteParameters);
                command.CommandTimeout = 1;
                var dataReader = command.ExecuteReaderWrapper();
                if (dataReader.Read())
                {
                    // The Guid of the most recent launch start is returned from the first and only
                    // row.
                    return dataReader.GetGuid(0);
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
            // Guid.Empty means no matching row was found or the read failed.
            return Guid.Empty;
        }

        /// <summary>
        /// Gets the log entry entities.
        /// </summary>
        /// <returns></returns>
        public List<LogEntryEntity> GetLogEntryEntities()
        {
            // Selects not-uploaded entries at severity 1 or 2 for the current organization or
            // none. Columns are read by name below, so their physical order does not matter here.
            const string commandToExecute = "SELECT rowid, * FROM Logging WHERE Status = @Status AND (OrgId IS NULL OR OrgId IN('',@OrgId)) AND Severity IN (1,2)";

            var organizationId = _coreRuntimeContextAdapter.GetOrganizationId();
            var organizationIdString = organizationId == Guid.Empty ? string.Empty : organizationId.ToString();
            var parametersList = new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("@Status", (int)UploadStatus.NotUploaded),
                new KeyValuePair<string, object>("@OrgId", organizationIdString)
            };
            // No timeout is set and there is no try block, so errors reach the caller instead of
            // being logged and swallowed.
            var commandWrapper = CreateSqlCommandWrapper(commandToExecute, parametersList);
            var dataReader = commandWrapper.ExecuteReaderWrapper();
            var resultList = new List<LogEntryEntity>();
            while (dataReader.Read())
            {
                // The timestamp is cast directly, so the reader must return a DateTime for this
                // column.
                var timestamp = (DateTime)dataReader["Timestamp"];
                var severity = Convert.ToInt32(dataReader["Severity"]);
                var source = dataReader["Source"] as string;
                var message = dataReader["Message"] as string;
                // A NULL Module, as the single-entry InsertInto leaves it, or unparsable text
                // gives Guid.Empty.
                Guid.TryParse(dataReader["Module"]?.ToString(), out var moduleId);
                var logEntryEntity = new LogEntryEntity((LogLevel)severity, source, message, timestamp, moduleId);
                resultList.Add(logEntryEntity);
            }
            return resultList;
        }
    }
}
