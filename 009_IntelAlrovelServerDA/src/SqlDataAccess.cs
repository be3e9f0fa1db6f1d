namespace Intel.Alrovel.Server.DA
{
    using System.Collections.Generic;
    using System.Linq;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Threading.Tasks;
    using Model;

    public partial class SqlDataAccess : IDataAccess, IData, IDisposable
    {
        #region ADO.NET HELPER METHODS

        /// <summary>
        /// Gets or sets the connection string.
        /// </summary>
        /// <value>
        /// The connection string.
        /// </value>
        private string ConnectionString { get; set; }

        /// <summary>
        /// This is the main constructor of this class that accepts the connection string.
        /// It assigns the value to the ConnectionString property.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        public SqlDataAccess(string connectionString)
        {
            // Only the connection string is kept. Each helper opens its own connection from it
            // unless one is passed in, so no connection is held between calls.
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Executes the stored procedure on a new connection and maps the results.
        /// </summary>
        /// <param name="storedProcedure">The stored procedure.</param>
        /// <returns></returns>
        private List<T> ExecuteStoredProcedure<T>(StoredProcedure storedProcedure, List<string> includeProperties)
        {
            return ExecuteStoredProcedure<T>(storedProcedure);
        }

        /// <summary>
        /// Executes the internal stored procedure.
        /// Secondary method that executes the stored procedure. This is the main method that executes the stored procedure.
        /// Takes in a stored procedure object.
        /// </summary>
        /// <param name="storedProcedure">The stored procedure.</param>
        /// <param name="connection">The connection.</param>
        /// <param name="sqlTransaction">The SQL transaction.</param>
        /// <returns></returns>
        public List<T> ExecuteInternalStoredProcedure<T>(StoredProcedure storedProcedure,
            SqlConnection connection, SqlTransaction sqlTransaction = null)
        {
            using (var command = new SqlCommand(storedProcedure.Name))
            {
                // When the connection has a pending local transaction, SqlClient requires that
                // transaction to be set on the command, or execution throws
                // InvalidOperationException. The transaction must also belong to this connection.
                if (sqlTransaction != null) command.Transaction = sqlTransaction;
                command.CommandType = CommandType.StoredProcedure;
                // The connection must already be open; this method neither opens nor closes it.
                command.Connection = connection;

                if (storedProcedure.Parameters != null)
                {
                    foreach (var param in storedProcedure.Parameters)
                    {
                        // A SqlParameter can belong to only one command's collection at a time.
                        // Each StoredProcedure instance is therefore meant for a single execution,
                        // and adding its parameters to a second command throws ArgumentException.
                        command.Parameters.Add(param);
                    }
                }

                using (var reader = command.ExecuteReader())
                {
                    // The list is fully built before the reader and command are disposed, so it
                    // stays usable after return.
                    return DataReaderMapper.Map<T>(reader);
                }
            }
        }

        /// <summary>
        /// Executes the internal stored procedure.
        /// Secondary method that executes the stored procedure. This is the main method that executes the stored procedure.
        /// Takes in a stored procedure object.
        /// </summary>
        /// <param name="storedProcedure">The stored procedure.</param>
        /// <param name="connection">The connection.</param>
        /// <param name="sqlTransaction">The SQL transaction.</param>
        /// <returns></returns>
        public async Task<List<T>> ExecuteInternalStoredProcedureAsync<T>(StoredProcedure storedProcedure,
            SqlConnection connection, SqlTransaction sqlTransaction = null)
        {
            using (var command = new SqlCommand(storedProcedure.Name))
            {
                if (sqlTransaction != null) command.Transaction = sqlTransaction;
                command.CommandType = CommandType.StoredProcedure;
                command.Connection = connection;

                if (storedProcedure.Parameters != null)
                {
                    foreach (var param in storedProcedure.Parameters)
                    {
                        command.Parameters.Add(param);
                    }
                }

                using (var reader = await command.ExecuteReaderAsync())
                {
                    return DataReaderMapper.Map<T>(reader);
                }
            }
        }

        /// <summary>
        /// Executes a stored procedure and returns paginated data.
        /// </summary>
        private PaginatedData<T> ExecutePaginatedStoredProcedure<T>(StoredProcedure storedProcedure)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                using (var command = new SqlCommand(storedProcedure.Name))
                {
                    connection.Open();

                    command.CommandType = CommandType.StoredProcedure;
                    command.Connection = connection;

                    if (storedProcedure.Parameters != null)
                    {
                        foreach (var param in storedProcedure.Parameters)
                        {
                            command.Parameters.Add(param);
                        }
                    }

                    // CloseConnection closes the connection when the reader closes, in addition to
                    // the disposal by the enclosing using block.
                    var reader = command.ExecuteReader(CommandBehavior.CloseConnection);
                    var returnData = new PaginatedData<T>();

                    // Read first row to check if the total records data is available
                    if (reader.Read())
                    {
                        returnData.Records.Add(DataReaderMapper.FillObjectFromDataRow<T>(reader));

                        try
                        {
                            // total_records is read while the reader still sits on the first row,
                            // and only this row's value is used. The cast needs an int column. A
                            // NULL or a bigint throws InvalidCastException, which is not caught
                            // here.
                            returnData.TotalRecords = (int)reader["total_records"];
                        }
                        catch (IndexOutOfRangeException)
                        {
                            // -1 marks that the procedure returned no total_records column, so
                            // callers cannot learn the overall total from this result.
                            returnData.TotalRecords = -1;
                        }

                        // The mapper continues from the second row, because the first has already
                        // been consumed above. For example, three rows each carrying total_records
                        // 42 give Records with three items and TotalRecords of 42.
                        returnData.Records.AddRange(DataReaderMapper.Map<T>(reader));
                    }
                    else
                    {
                        // With no rows, the mapper gets an already exhausted reader, and
                        // TotalRecords keeps the value PaginatedData starts with.
                        returnData.Records = DataReaderMapper.Map<T>(reader);
                    }

                    return returnData;
                }
            }
        }

        /// <summary>
        /// Executes a stored procedure and returns paginated data.
        /// </summary>
        private async Task<PaginatedData<T>> ExecutePaginatedStoredProcedureAsync<T>(StoredProcedure storedProcedure)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                using (var command = new SqlCommand(storedProcedure.Name))
                {
                    await connection.OpenAsync();

                    command.CommandType = CommandType.StoredProcedure;
                    command.Connection = connection;

                    if (storedProcedure.Parameters != null)
                    {
                        foreach (var param in storedProcedure.Parameters)
                        {
                            command.Parameters.Add(param);
                        }
                    }

                    var reader = await command.ExecuteReaderAsync(CommandBehavior.CloseConnection);
                    var returnData = new PaginatedData<T>();

                    // Read first row to check if the total records data is available
                    if (await reader.ReadAsync())
                    {
                        returnData.Records.Add(DataReaderMapper.FillObjectFromDataRow<T>(reader));

                        try
                        {
                            // Same rules as the synchronous version: the value is read from the
                            // first row only, and it must be a non-NULL int.
                            returnData.TotalRecords = (int)reader["total_records"];
                        }
                        catch (IndexOutOfRangeException)
                        {
                            // -1 means the procedure returned no total_records column.
                            returnData.TotalRecords = -1;
                        }

                        // Mapping resumes at the second row, since the first was consumed by
                        // ReadAsync above.
                        returnData.Records.AddRange(DataReaderMapper.Map<T>(reader));
                    }
                    else
                    {
                        returnData.Records = DataReaderMapper.Map<T>(reader);
                    }

                    return returnData;
                }
            }
        }

        /// <summary>
        /// Executes the configuration stored procedure.
        /// </summary>
        /// <param name="storedProcedure">The stored procedure.</param>
        private List<FullConfigurationsModel> ExecuteConfigurationStoredProcedure(StoredProcedure storedProcedure)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                using (var command = new SqlCommand(storedProcedure.Name))
                {
                    connection.Open();

                    command.CommandType = CommandType.StoredProcedure;
                    command.Connection = connection;

                    if (storedProcedure.Parameters != null)
                    {
                        foreach (var param in storedProcedure.Parameters)
                        {
                            command.Parameters.Add(param);
                        }
                    }

                    var reader = command.ExecuteReader(CommandBehavior.CloseConnection);
                    var returnData = new List<FullConfigurationsModel>();

                    // Both trackers start empty, so the first row starts a version and a module
                    // only when its version_id and module_id read as non-empty.
                    var currentVersionId = "";
                    var currentModuleId = "";

                    while (reader.Read())
                    {
                        // Rows must arrive grouped by version_id and then by module_id, because a
                        // new version or module starts whenever the value differs from the
                        // previous row. For example, the rows (v1,m1,p1), (v1,m1,p2), (v1,m2,NULL)
                        // and (v2,m1,p3) give two versions. v1 holds m1 with p1 and p2, plus m2
                        // with no properties. v2 holds m1 with p3. If one version's rows are
                        // interleaved with another's, that version appears twice in the list.
                        if (currentVersionId != SafeGetString(reader, "version_id"))
                        {
                            // The module tracker is reset so that a module id repeated under the
                            // next version starts a new module under that version. Otherwise it
                            // would be merged into the previous version's module.
                            currentModuleId = "";

                            FullConfigurationsModel fullConfiguration = new FullConfigurationsModel()
                            {
                                VersionId = SafeGetString(reader, "version_id"),
                                VersionName = SafeGetString(reader, "version_name"),
                                IsHub = SafeGetByte(reader, "is_hub"),
                                InUse = SafeGetBool(reader, "in_use"),
                                Modules = new List<FullModuleModel>()
                            };

                            returnData.Add(fullConfiguration);
                        }

                        if (currentModuleId != SafeGetString(reader, "module_id"))
                        {
                            FullModuleModel fullModule = new FullModuleModel()
                            {
                                ModuleId = SafeGetString(reader, "module_id"),
                                ModuleName = SafeGetString(reader, "module_name"),
                                ModuleDescription = SafeGetString(reader, "module_description"),
                                Version = SafeGetString(reader, "version"),
                                Properties = new List<PropertiesModel>(),
                                IsCore = SafeGetBool(reader, "is_core")
                            };

                            returnData[returnData.Count - 1].Modules.Add(fullModule);
                        }

                        // A row with a NULL or missing property_id still creates its version and
                        // module above. This is how a module with no properties is represented.
                        if (!string.IsNullOrEmpty(SafeGetString(reader, "property_id")))
                        {
                            PropertiesModel properties = new PropertiesModel()
                            {
                                PropertyId = SafeGetString(reader, "property_id"),
                                PropertyKeyName = SafeGetString(reader, "property_key_name"),
                                PropertyName = SafeGetString(reader, "property_name"),
                                PropertyDefaultValue = SafeGetString(reader, "property_default_value"),
                                PropertyRegex = SafeGetString(reader, "property_regex"),
                                PropertySelectOptions = SafeGetString(reader, "property_select_options"),
                                PropertyAllowEmpty = SafeGetBool(reader, "property_allow_empty"),
                                DataTypeId = SafeGetByte(reader, "data_type_id")
                            };

                            // This covers a row whose module_id read as empty at the start of a
                            // version, where no module was added. The property from that row is
                            // then dropped.
                            if (returnData[returnData.Count - 1].Modules.Any())
                            {
                                returnData[returnData.Count - 1].Modules[returnData[returnData.Count - 1].Modules.Count() - 1].Properties.Add(properties);
                            }
                        }

                        // The keys are updated only after the row is fully processed, so the
                        // comparisons above always see the previous row's keys.
                        currentVersionId = SafeGetString(reader, "version_id");
                        currentModuleId = SafeGetString(reader, "module_id");
                    }

                    return returnData;
                }
            }
        }

        /// <summary>
        /// Executes the stored procedure on the given connection, or on a new one if none is passed.
        /// </summary>
        /// <param name="storedProcedure">The stored procedure.</param>
        /// <param name="sqlConnection">The SQL connection.</param>
        /// <param name="sqlTransaction">The SQL transaction.</param>
        public List<T> ExecuteStoredProcedure<T>(StoredProcedure storedProcedure, SqlConnection sqlConnection = null,
            SqlTransaction sqlTransaction = null)
        {
            // If connection param is passed, use it to execute
            if (sqlConnection != null)
            {
                // A caller-supplied connection stays owned by the caller: it must be open, and it
                // is left open here. The transaction is applied only on this path.
                return ExecuteInternalStoredProcedure<T>(storedProcedure, sqlConnection, sqlTransaction);
            }
            // Without a passed connection, a new one is opened per call and disposed once the
            // results are mapped. No transaction can span separate calls made this way.
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                return ExecuteInternalStoredProcedure<T>(storedProcedure, connection);
            }
        }

        /// <summary>
        /// Executes the stored procedure on the given connection, or on a new one if none is passed.
        /// </summary>
        /// <param name="storedProcedure">The stored procedure.</param>
        /// <param name="sqlConnection">The SQL connection.</param>
        /// <param name="sqlTransaction">The SQL transaction.</param>
        public async Task<List<T>> ExecuteStoredProcedureAsync<T>(StoredProcedure storedProcedure, SqlConnection sqlConnection = null,
            SqlTransaction sqlTransaction = null)
        {
            // If connection param is passed, use it to execute
            if (sqlConnection != null)
            {
                // Same ownership rules as the synchronous overload: the caller's connection is
                // used as is and left open.
                return await ExecuteInternalStoredProcedureAsync<T>(storedProcedure, sqlConnection, sqlTransaction);
            }
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                // The connection is disposed only after the awaited results have been mapped.
                return await ExecuteInternalStoredProcedureAsync<T>(storedProcedure, connection);
            }
        }

        /// <summary>
        /// Executes a scalar stored procedure on the given connection, or on a new one if none is passed.
        /// </summary>
        /// <param name="storedProcedure">The stored procedure.</param>
        /// <returns></returns>
        private object ExecuteScalarStoredProcedure(StoredProcedure storedProcedure, SqlConnection sqlConnection = null,
            SqlTransaction sqlTransaction = null)
        {
            // If connection param is passed, use it to execute
            if (sqlConnection != null)
            {
                // Same ownership rules as ExecuteStoredProcedure: a passed connection must be open
                // and is not closed here.
                return InternalExecuteScalarStoredProcedure(storedProcedure, sqlConnection, sqlTransaction);

            }
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                return InternalExecuteScalarStoredProcedure(storedProcedure, connection);
            }
        }

        /// <summary>
        /// Executes a scalar stored procedure on the given connection, or on a new one if none is passed.
        /// </summary>
        /// <param name="storedProcedure">The stored procedure.</param>
        /// <returns></returns>
        private async Task<object> ExecuteScalarStoredProcedureAsync(StoredProcedure storedProcedure, SqlConnection sqlConnection = null,
            SqlTransaction sqlTransaction = null)
        {
            // If connection param is passed, use it to execute
            if (sqlConnection != null)
            {
                return InternalExecuteScalarStoredProcedure(storedProcedure, sqlConnection, sqlTransaction);

            }
            using (var connection = new SqlConnection(ConnectionString))
            {
                await connection.OpenAsync();
                return await InternalExecuteScalarStoredProcedureAsync(storedProcedure, connection);
            }
        }

        /// <summary>
        /// Main method to execute scalar stored procedure
        /// </summary>
        /// <param name="storedProcedure"></param>
        /// <param name="connection"></param>
        /// <param name="sqlTransaction"></param>
        /// <returns></returns>
        private static object InternalExecuteScalarStoredProcedure(StoredProcedure storedProcedure, SqlConnection connection,
            SqlTransaction sqlTransaction = null)
        {
            using (var command = new SqlCommand(storedProcedure.Name))
            {
                if (sqlTransaction != null) command.Transaction = sqlTransaction;
                command.CommandType = CommandType.StoredProcedure;
                command.Connection = connection;

                if (storedProcedure.Parameters != null)
                {
                    foreach (var param in storedProcedure.Parameters)
                    {
                        command.Parameters.Add(param);
                    }
                }

                // ExecuteScalar returns the first column of the first row. It returns null when
                // there are no rows and DBNull.Value when that column is NULL.
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Main method to execute scalar stored procedure
        /// </summary>
        /// <param name="storedProcedure"></param>
        /// <param name="connection"></param>
        /// <param name="sqlTransaction"></param>
        /// <returns></returns>
        private static async Task<object> InternalExecuteScalarStoredProcedureAsync(StoredProcedure storedProcedure, SqlConnection connection,
            SqlTransaction sqlTransaction = null)
        {
            using (var command = new SqlCommand(storedProcedure.Name))
            {
                if (sqlTransaction != null) command.Transaction = sqlTransaction;
                command.CommandType = CommandType.StoredProcedure;
                command.Connection = connection;

                if (storedProcedure.Parameters != null)
                {
                    foreach (var param in storedProcedure.Parameters)
                    {
                        command.Parameters.Add(param);
                    }
                }

                // Returns null for no rows and DBNull.Value for a NULL first column, as in the
                // synchronous version.
                return await command.ExecuteScalarAsync();
            }
        }

        /// <summary>
        /// Method to safely get string from reader.
        /// This is required because the typed getters throw an exception when the value is NULL.
        /// </summary>
        /// <param name="reader">Reader object</param>
        /// <param name="columnName">Name of the column in the reader object</param>
        /// <returns></returns>
        private static string SafeGetString(SqlDataReader reader, string columnName)
        {
            // The schema is checked first so that a column the procedure does not return gives an
            // empty string instead of an IndexOutOfRangeException. GetString still needs the
            // column to be a string type.
            if ((reader.GetSchemaTable() ?? throw new InvalidOperationException()).AsEnumerable().Any(row => row["ColumnName"].Equals(columnName)))
            {
                if (reader[columnName] != DBNull.Value)
                    return reader.GetString(reader.GetOrdinal(columnName));
            }
            return string.Empty;
        }

        /// <summary>
        /// Method to safely get byte from reader.
        /// This is required because the typed getters throw an exception when the value is NULL.
        /// </summary>
        /// <param name="reader">Reader object</param>
        /// <param name="columnName">Name of the column in the reader object</param>
        /// <returns></returns>
        private static byte SafeGetByte(SqlDataReader reader, string columnName)
        {
            if ((reader.GetSchemaTable() ?? throw new InvalidOperationException()).AsEnumerable().Any(row => row["ColumnName"].Equals(columnName)))
            {
                // A missing column and a NULL value both give 0, so a 0 from this method cannot
                // tell them apart. GetByte needs a tinyint column.
                if (reader[columnName] != DBNull.Value) return reader.GetByte(reader.GetOrdinal(columnName));
            }
            return 0;
        }

        /// <summary>
        /// Method to safely get boolean from reader.
        /// This is required because the typed getters throw an exception when the value is NULL.
        /// </summary>
        /// <param name="reader">Reader object</param>
        /// <param name="columnName">Name of the column in the reader object</param>
        /// <returns></returns>
        private static bool SafeGetBool(SqlDataReader reader, string columnName)
        {
            if ((reader.GetSchemaTable() ?? throw new InvalidOperationException()).AsEnumerable().Any(row => row["ColumnName"].Equals(columnName)) &&
                reader[columnName] != DBNull.Value)
            {
                int ordinal = reader.GetOrdinal(columnName);
                // A bit column is read directly. Any other type is read with GetInt32, so it must
                // be an int column.
                if (reader.GetFieldType(ordinal) == typeof(System.Boolean))
                {
                    return reader.GetBoolean(ordinal);
                }
                else
                {
                    int value = reader.GetInt32(ordinal);
                    // Only 1 is true. Values such as 0, 2 or -1 give false, as do a missing column
                    // or a NULL value.
                    return value == 1;
                }
            }
            return false;
        }

        #endregion ADO.NET HELPER METHODS

        #region DEVICE IDENTITY PROVIDER METHODS

        /// <summary>
        /// [WEB|HUB]- Gets the Devices
        /// </summary>
        /// <returns>List of Devices</returns>
        public PaginatedData<Device> GetDevices(string orgId, bool? unassigned, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            // A parameter whose value is null is not sent to SQL Server, so the procedure's
            // default for it applies. If that parameter has no default, the call fails. Passing
            // SQL NULL itself would need DBNull.Value.
            var sprocParams = new List<IDbDataParameter>
            {
                new SqlParameter("org_id", orgId),
                new SqlParameter("unassigned", unassigned),
                new SqlParameter("order_by_column", orderByColumn),
                new SqlParameter("ascend", ascend),
                new SqlParameter("query", query),
                new SqlParameter("current_page", currentPage),
                new SqlParameter("page_size", pageSize)
            };
            var storedProcedure = new StoredProcedure { Name = "usp_device_get_list", Parameters = sprocParams };
            return ExecutePaginatedStoredProcedure<Device>(storedProcedure);
        }

        /// <summary>
        /// [WEB|HUB]- Gets the Devices
        /// </summary>
        /// <returns>List of Devices</returns>
        public PaginatedData<Device> GetDevices(string orgId, int deviceType, bool? unassigned, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            // The int deviceType is sent as is_hub. The remaining parameters match the overload
            // above, and the same null rules apply.
            var sprocParams = new List<IDbDataParameter>
            {
                new SqlParameter("org_id", orgId),
                new SqlParameter("is_hub", deviceType),
                new SqlParameter("unassigned", unassigned),
                new SqlParameter("order_by_column", orderByColumn),
                new SqlParameter("ascend", ascend),
                new SqlParameter("query", query),
                new SqlParameter("current_page", currentPage),
                new SqlParameter("page_size", pageSize)
            };
            var storedProcedure = new StoredProcedure { Name = "usp_device_get_list", Parameters = sprocParams };
            return ExecutePaginatedStoredProcedure<Device>(storedProcedure);
        }

        /// <summary>
        /// [INTERNAL] - Return device specified by fqdn string
        /// </summary>
        /// <returns>longToken, fqdn, friendlyneme, LastCheckin, DeviceStatus</returns>
        public Device GetDeviceByFqdn(Device device)
        {
            var sprocParams = new List<IDbDataParameter>
            {
                new SqlParameter("org_id", device.OrgId),
                new SqlParameter("fqdn", device.Fqdn)
            };
            var storedProcedure = new StoredProcedure { Name = "usp_device_get_by_fqdn", Parameters = sprocParams };
            var fields = new List<string> { "DeviceId", "OrgId", "NodeId", "OuId", "Fqdn", "FriendlyName", "LongToken", "LastCheckinUtc" };
            var retObj = ExecuteStoredProcedure<Device>(storedProcedure, fields);
            // Only the first row is used. When there is none, an empty Device is returned rather
            // than null, so callers must check a key field.
            return retObj.Count > 0 ? retObj[0] : new Device();
        }

        /// <summary>
        /// [WEB] - Return pairing code specified by friendly name and email
        /// </summary>
        /// <returns>longToken, fqdn, friendlyneme, ExpireDateTimeUtc, Owner, ShortCode</returns>
        public Device GetPairingCodeByFriendlyNameAndEmail(string orgId, string friendlyName, string email)
        {
            var sprocParams = new List<IDbDataParameter>
            {
                new SqlParameter("org_id", orgId),
                new SqlParameter("friendly_name", friendlyName),
                new SqlParameter("email", email)
            };
            var storedProcedure = new StoredProcedure { Name = "usp_pairing_code_get_by_friendly_name_and_email", Parameters = sprocParams };
            var fields = new List<string> { "OrgId", "Fqdn", "FriendlyName", "LongToken", "ExpireDateTimeUtc", "Owner", "ShortCode" };
            var retObj = ExecuteStoredProcedure<Device>(storedProcedure, fields);
            // Returns an empty Device, never null, when no pairing code matches.
            return retObj.Count > 0 ? retObj[0] : new Device();
        }

        /// <summary>
        /// [INTERNAL] - Update pairing code expire datetime utc
        /// </summary>
        public void UpdatePairingCodeExpireDatetimeUtc(Device device)
        {
            var sprocParams = new List<IDbDataParameter>
            {
                new SqlParameter("org_id", device.OrgId),
                new SqlParameter("friendly_name", device.FriendlyName),
                new SqlParameter("email", device.Owner),
                new SqlParameter("expire_date_time_utc", device.ExpireDatetimeUtc),
                new SqlParameter("short_code", device.ShortCode)
            };
            var storedProcedure = new StoredProcedure { Name = "usp_update_pairing_code_expire_datetime_utc", Parameters = sprocParams };
            // The scalar result is discarded; the call is made for its side effect.
            ExecuteScalarStoredProcedure(storedProcedure);
        }

        /// <summary>
        /// [INTERNAL] - Return unpaired device specified by the fqdn string
        /// </summary>
        /// <returns>Fqdn, longToken, friendlyneme, shortCode, ExpireDatetimeUtc</returns>
        public Device GetUnpairedDeviceByFqdn(Device device)
        {
            var sprocParams = new List<IDbDataParameter>
            {
                new SqlParameter("org_id", device.OrgId),
                new SqlParameter("fqdn", device.Fqdn)
            };
            var storedProcedure = new StoredProcedure { Name = "usp_device_get_unpaired_by_fqdn", Parameters = sprocParams };
            var fields = new List<string> { "Fqdn", "LongToken", "FriendlyName", "ShortCode", "ExpireDatetimeUtc" };
            var retObj = ExecuteStoredProcedure<Device>(storedProcedure, fields);
            // Returns an empty Device, never null, when no unpaired device matches.
            return retObj.Count > 0 ? retObj[0] : new Device();
        }

        /// <summary>
        /// [INTERNAL] - Return unpaired device specified by the short code string
        /// </summary>
        /// <returns>Fqdn, longToken, friendlyneme, shortCode, ExpireDatetimeUtc</returns>
        public Device GetUnpairedDeviceByShortCode(Device device)
        {
            var sprocParams = new List<IDbDataParameter>
            {
                new SqlParameter("org_id", device.OrgId),
                new SqlParameter("short_code", device.ShortCode)
            };
            var storedProcedure = new StoredProcedure { Name = "usp_device_get_unpaired_by_short_code", Parameters = sprocParams };
            var retObj = ExecuteStoredProcedure<Device>(storedProcedure);
            // Only the first matching row is used. An empty Device is returned when there is none.
            return retObj.Count > 0 ? retObj[0] : new Device();
        }

        /// <summary>
        /// [WEB|HUB] - Get device version by device ID
        /// </summary>
        /// <returns>Version</returns>
        public ConfigurationsModel GetDeviceVersion(Device device)
        {
            var sprocParams = new List<IDbDataParameter>
            {
                new SqlParameter("device_id", device.DeviceId)
            };
            var storedProcedure = new StoredProcedure { Name = "usp_device_get_version", Parameters = sprocParams };
            var fields = new List<string> { "VersionId", "VersionName" };
            var retObj = ExecuteStoredProcedure<ConfigurationsModel>(storedProcedure, fields);
            // Returns an empty ConfigurationsModel, never null, when the device has no version
            // row.
            return retObj.Count > 0 ? retObj[0] : new ConfigurationsModel();
        }

        /// <summary>
        /// [Internal] - Insert (pair) a new device
        /// </summary>
        /// <returns>FQDN</returns>
        public Device InsertDevice(Device device)
        {
            var sprocParams = new List<IDbDataParameter>
            {
                new SqlParameter("org_id", device.OrgId),
                new SqlParameter("fqdn", device.Fqdn),
                new SqlParameter("friendly_name", device.FriendlyName),
                new SqlParameter("long_token", device.LongToken),
                new SqlParameter("expire_datetime_utc", device.ExpireDatetimeUtc),
                new SqlParameter("is_hub", device.IsHub),
                new SqlParameter("owner", device.Owner)
            };
            var storedProcedure = new StoredProcedure { Name = "usp_device_insert", Parameters = sprocParams };
            var retObj = ExecuteStoredProcedure<Device>(storedProcedure);
            // The returned Device is whatever the procedure's first row holds. It is empty when
            // the procedure returns no row.
            return retObj.Count > 0 ? retObj[0] : new Device();
        }

        /// <summary>
        /// [Hub] - Insert (pair) a new hub. No point in hub FQDN, instead it returns the long token that is generated in the sproc
        /// </summary>
        /// <returns>long token that is created</returns>
        public Device InsertHubDevice(Device device)
        {
            var sprocParams = new List<IDbDataParameter>
            {
                new SqlParameter("org_id", device.OrgId),
                new SqlParameter("long_token", device.LongToken),
                new SqlParameter("short_code", device.ShortCode),
            };
            var storedProcedure = new StoredProcedure { Name = "usp_device_hub_insert", Parameters = sprocParams };
            var retObj = ExecuteStoredProcedure<Device>(storedProcedure);
            // The long token comes back in the first row of the procedure's result. An empty
            // Device means no row was returned.
            return retObj.Count > 0 ? retObj[0] : new Device();
        }

        /// <summary>
        /// [INTERNAL] - Set pairing device FQDN, and remove friendly name and pairing code
        /// </summary>
        public Device SetDevicePairingInfo(Device device)
        {
            var sprocParams = new List<IDbDataParameter>
            {
                new SqlParameter("org_id", device.OrgId),
                new SqlParameter("fqdn", device.Fqdn),
                new SqlParameter("friendly_name", device.FriendlyName),
                new SqlParameter("short_code", device.ShortCode)
            };
            var storedProcedure = new StoredProcedure { Name = "usp_device_set_pairing_info", Parameters = sprocParams };
            var retObj = ExecuteStoredProcedure<Device>(storedProcedure);
            // Returns an empty Device, never null, when the procedure returns no row.
            return retObj.Count > 0 ? retObj[0] : new Device();
        }

        #endregion

        #region ENROLLMENT

        /// <summary>
        /// Registers a new enrollment OTP token.
        /// </summary>
        /// <param name="otpToken">The OTP token.</param>
        /// <param name="validityHours">Token validity in hours.</param>
        public Guid RegisterDeviceOtpToken(string orgId, string otpToken, int validityHours)
        {
            var sprocParams = new List<IDbDataParameter>
            {
                new SqlParameter("org_id", orgId),
                new SqlParameter("otp_token", otpToken),
                new SqlParameter("validity_hours", validityHours)
            };
            var storedProcedure = new StoredProcedure { Name = "usp_otp_token_create", Parameters = sprocParams };
            // The procedure must return a value whose text parses as a Guid, which a
            // uniqueidentifier column does. No row gives null, and ToString on null throws
            // NullReferenceException.
            return new Guid(ExecuteScalarStoredProcedure(storedProcedure).ToString());
        }

        /// <summary>
        /// Gets all OTP tokens.
        /// </summary>
        public PaginatedData<OtpTokenModel> GetOtpTokens(string orgId, string orderByColumn = null,
            bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            var sprocParams = new List<IDbDataParameter>
            {
                new SqlParameter("org_id", orgId),
                new SqlParameter("order_by_column", orderByColumn),
                new SqlParameter("ascend", ascend),
                new SqlParameter("query", query),
                new SqlParameter("current_page", currentPage),
                new SqlParameter("page_size", pageSize)
            };
            var storedProcedure = new StoredProcedure { Name = "usp_otp_token_get_all", Parameters = sprocParams };
            return ExecutePaginatedStoredProcedure<OtpTokenModel>(storedProcedure);
        }

        /// <summary>
        /// Deletes an existing OTP token, allowing the device to be re-paired.
        /// </summary>
        /// <param name="otpToken">The OTP token.</param>
        public bool DeleteOtpToken(string orgId, string otpToken)
        {
            var sprocParams = new List<IDbDataParameter>
            {
                new SqlParameter("org_id", orgId),
                new SqlParameter("otp_token", otpToken)
            };
            var storedProcedure = new StoredProcedure { Name = "usp_otp_token_delete", Parameters = sprocParams };
            // Any positive first value means success. No row gives null, which converts to 0 and
            // so false. A NULL value makes Convert.ToInt32 throw InvalidCastException.
            return Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure)) > 0;
        }

        #endregion

        #region OUS

        /// <summary>
        /// [WEB|HUB]- Update OUs
        /// </summary>
        /// <returns>bool</returns>
        public bool UpdateOus(string orgId, string longToken, string ous)
        {
            var sprocParams = new List<IDbDataParameter>
            {
                new SqlParameter("org_id", orgId),
                new SqlParameter("long_token", longToken),
                new SqlParameter("ous", ous)
            };
            var storedProcedure = new StoredProcedure { Name = "usp_device_update_ous", Parameters = sprocParams };
            // Success means a positive first value. A missing row reads as false, and a NULL value
            // throws InvalidCastException.
            return Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure)) > 0;
        }

        #endregion

        #region OTP TOKENS

        /// <summary>
        /// Verifies the specified OTP token.
        /// </summary>
        /// <param name="otpToken">The OTP token.</param>
        public object VerifyOtpToken(string orgId, string otpToken)
        {
            var sprocParams = new List<IDbDataParameter>
            {
                new SqlParameter("org_id", orgId),
                new SqlParameter("otp_token", otpToken)
            };
            var storedProcedure = new StoredProcedure { Name = "usp_otp_token_verify", Parameters = sprocParams };
            // The raw scalar is returned: null when no row comes back, and DBNull.Value when the
            // value is NULL. Callers must handle both.
            return ExecuteScalarStoredProcedure(storedProcedure);
        }

        #endregion

    }
}
