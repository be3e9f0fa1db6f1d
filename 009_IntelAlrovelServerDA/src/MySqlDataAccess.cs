using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Intel.Alrovel.Server.Model;
using MySql.Data.MySqlClient;

namespace Intel.Alrovel.Server.DA
{
    public partial class MySqlDataAccess : IDataAccess, IData, IDisposable
    {
        #region Properties

        /// <summary>
        /// Kept only as a string. A new pooled MySqlConnection is built from it for each operation,
        /// and nothing connects until the first call.
        /// </summary>
        private string ConnectionString { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The string is stored without validation. A bad string only fails when the first
        /// connection is opened.
        /// </summary>
        public MySqlDataAccess(string connectionString) =>
            ConnectionString = connectionString;

        /// <summary>
        /// Execute a stored procedure and return data as object.
        /// </summary>
        /// <typeparam name="T">The type of object(s) to return.</typeparam>
        /// <param name="storedProcedure">An instance of Stored Procedure request class.</param>
        /// <param name="includeProperties">List of object properties to include on the query result to compare.</param>
        /// <returns>List of object.</returns>
        private List<T> ExecuteStoredProcedure<T>(StoredProcedure storedProcedure, List<string> includeProperties) =>
            ExecuteStoredProcedure<T>(storedProcedure);

        /// <summary>
        /// Execute a stored procedure and return data as object.
        /// </summary>
        /// <typeparam name="T">The type of object(s) to return.</typeparam>
        /// <param name="storedProcedure">An instance of Stored Procedure request class.</param>
        /// <param name="includeProperties">List of object properties to include on the query result to compare.</param>
        /// <returns>List of object.</returns>
        private async Task<List<T>> ExecuteStoredProcedureAsync<T>(StoredProcedure storedProcedure, List<string> includeProperties) =>
            await ExecuteStoredProcedureAsync<T>(storedProcedure);

        /// <summary>
        /// Execute a stored procedure and return data as object.
        /// </summary>
        /// <typeparam name="T">The type of object(s) to return.</typeparam>
        /// <param name="storedProcedure">An instance of Stored Procedure request class.</param>
        /// <returns>List of object.</returns>
        private List<T> ExecuteStoredProcedure<T>(StoredProcedure storedProcedure)
        {
            using (var connection = new MySqlConnection(ConnectionString))
            using (var command = new MySqlCommand(storedProcedure.Name))
            {
                // The connection must be open before ExecuteReader runs. Each call opens its own
                // connection from the connection string, so calls never share a session or a
                // transaction.
                connection.Open();
                command.CommandType = CommandType.StoredProcedure;
                command.Connection = connection;
                // Add stored procedure parameters if there are any available.
                if (storedProcedure.Parameters != null)
                {
                    foreach (MySqlParameter parameter in storedProcedure.Parameters)
                    {
                        command.Parameters.Add(parameter);
                    }
                }
                // Map runs inside the using blocks and returns a materialized list. All rows are
                // read before the connection is disposed, which also closes the reader.
                return DataReaderMapper.Map<T>(command.ExecuteReader());
            }
        }

        /// <summary>
        /// Execute a stored procedure and return data as object.
        /// </summary>
        /// <typeparam name="T">The type of object(s) to return.</typeparam>
        /// <param name="storedProcedure">An instance of Stored Procedure request class.</param>
        /// <returns>List of object.</returns>
        private async Task<List<T>> ExecuteStoredProcedureAsync<T>(StoredProcedure storedProcedure)
        {
            using (var connection = new MySqlConnection(ConnectionString))
            using (var command = new MySqlCommand(storedProcedure.Name))
            {
                connection.Open();
                command.CommandType = CommandType.StoredProcedure;
                command.Connection = connection;
                // Add stored procedure parameters if there are any available.
                if (storedProcedure.Parameters != null)
                {
                    foreach (MySqlParameter parameter in storedProcedure.Parameters)
                    {
                        command.Parameters.Add(parameter);
                    }
                }
                // Map reads the whole reader before the using blocks dispose the connection.
                return DataReaderMapper.Map<T>(await command.ExecuteReaderAsync());
            }
        }

        /// <summary>
        /// Execute a paginated stored procedure and return data as object.
        /// </summary>
        /// <typeparam name="T">The type of object(s) to return.</typeparam>
        /// <param name="storedProcedure">An instance of Stored Procedure request class.</param>
        /// <returns>Paginated data as object.</returns>
        private PaginatedData<T> ExecutePaginatedStoredProcedure<T>(StoredProcedure storedProcedure)
        {
            PaginatedData<T> returnData;
            using (var connection = new MySqlConnection(ConnectionString))
            using (var command = new MySqlCommand(storedProcedure.Name))
            {
                // A fresh connection per call, so the paged rows and their total come from one
                // procedure run.
                connection.Open();
                command.CommandType = CommandType.StoredProcedure;
                command.Connection = connection;
                // Add stored procedure parameters if there are any available.
                if (storedProcedure.Parameters != null)
                {
                    foreach (MySqlParameter parameter in storedProcedure.Parameters)
                    {
                        command.Parameters.Add(parameter);
                    }
                }
                MySqlDataReader reader = command.ExecuteReader();
                returnData = new PaginatedData<T>();
                // The first row is read by hand to get total_records. The procedure is expected to
                // repeat that column on each row, and only the first row's value is used. Map then
                // continues from the second row.
                if (reader.Read())
                {
                    returnData.Records.Add(DataReaderMapper.FillObjectFromDataRow<T>(reader));
                    // Convert.ToInt32 accepts the numeric types the column may come back as, such
                    // as long from COUNT. A DBNull here throws.
                    returnData.TotalRecords = Convert.ToInt32(reader["total_records"]);
                    returnData.Records.AddRange(DataReaderMapper.Map<T>(reader));
                }
                else
                {
                    // No rows at all: TotalRecords keeps its default and Map on the exhausted
                    // reader yields the record list.
                    returnData.Records = DataReaderMapper.Map<T>(reader);
                }
            }
            return returnData;
        }

        /// <summary>
        /// Execute a paginated stored procedure and return data as object.
        /// </summary>
        /// <typeparam name="T">The type of object(s) to return.</typeparam>
        /// <param name="storedProcedure">An instance of Stored Procedure request class.</param>
        /// <returns>Paginated data as object.</returns>
        private async Task<PaginatedData<T>> ExecutePaginatedStoredProcedureAsync<T>(StoredProcedure storedProcedure)
        {
            PaginatedData<T> returnData;
            using (var connection = new MySqlConnection(ConnectionString))
            using (var command = new MySqlCommand(storedProcedure.Name))
            {
                // The connection is opened asynchronously, and it is disposed with the command
                // once the page has been read.
                await connection.OpenAsync();
                command.CommandType = CommandType.StoredProcedure;
                command.Connection = connection;
                // Add stored procedure parameters if there are any available.
                if (storedProcedure.Parameters != null)
                {
                    foreach (MySqlParameter parameter in storedProcedure.Parameters)
                    {
                        command.Parameters.Add(parameter);
                    }
                }
                DbDataReader reader = await command.ExecuteReaderAsync();
                returnData = new PaginatedData<T>();
                if (await reader.ReadAsync())
                {
                    // The same first-row handling as the synchronous version.
                    // FillObjectFromDataRow and Map are given the DbDataReader returned by
                    // ExecuteReaderAsync.
                    returnData.Records.Add(DataReaderMapper.FillObjectFromDataRow<T>(reader));
                    returnData.TotalRecords = Convert.ToInt32(reader["total_records"]);
                    returnData.Records.AddRange(DataReaderMapper.Map<T>(reader));
                }
                else
                {
                    returnData.Records = DataReaderMapper.Map<T>(reader);
                }
            }
            return returnData;
        }

        /// <summary>
        /// Execute stored procedure specifically for getting the version of configurations and returning it as a list of FullConfigurationsModel objects.
        /// </summary>
        /// <param name="storedProcedure">The object containing the name of the stored procedure.</param>
        private List<FullConfigurationsModel> ExecuteConfigurationStoredProcedure(StoredProcedure storedProcedure)
        {
            using (var connection = new MySqlConnection(ConnectionString))
            using (var command = new MySqlCommand(storedProcedure.Name))
            {
                connection.Open();
                command.CommandType = CommandType.StoredProcedure;
                command.Connection = connection;
                // Add stored procedure parameters if there are any available.
                if (storedProcedure.Parameters != null)
                {
                    foreach (MySqlParameter parameter in storedProcedure.Parameters)
                    {
                        command.Parameters.Add(parameter);
                    }
                }
                // The reader is read to the end inside the using blocks, so every row is consumed
                // before the connection is closed.
                MySqlDataReader reader = command.ExecuteReader();
                List<FullConfigurationsModel> result = new List<FullConfigurationsModel>();
                // Both trackers begin empty, so the first row that carries a version_id starts a
                // new version.
                string currentVersionId = "";
                string currentModuleId = "";
                while (reader.Read())
                {
                    // Rows are grouped by spotting changes in version_id, so the procedure must
                    // return rows ordered by version, then by module. A version whose rows are not
                    // contiguous is added to the result twice, as two separate entries.
                    bool isNewVersion = currentVersionId != SafeGetString(reader, "version_id");
                    if (isNewVersion)
                    {
                        FullConfigurationsModel fcm = new FullConfigurationsModel
                        {
                            VersionId = SafeGetString(reader, "version_id"),
                            VersionName = SafeGetString(reader, "version_name"),
                            IsHub = SafeGetByte(reader, "is_hub"),
                            InUse = SafeGetBool(reader, "in_use"),
                            Modules = new List<FullModuleModel>()
                        };
                        result.Add(fcm);
                    }
                    // A new version always starts a new module, even when its first module_id
                    // equals the last module_id of the previous version. Without the isNewVersion
                    // check, that module's properties would attach to the previous version's
                    // module.
                    if (isNewVersion || currentModuleId != SafeGetString(reader, "module_id"))
                    {
                        FullModuleModel fmm = new FullModuleModel()
                        {
                            ModuleId = SafeGetString(reader, "module_id"),
                            ModuleName = SafeGetString(reader, "module_name"),
                            ModuleDescription = SafeGetString(reader, "module_description"),
                            Version = SafeGetString(reader, "version"),
                            Properties = new List<PropertiesModel>(),
                            IsCore = SafeGetBool(reader, "is_core"),
                        };
                        // The current row always belongs to the last version added. A new version
                        // is added above before this line whenever the version changes.
                        result[result.Count - 1].Modules.Add(fmm);
                    }
                    // A row with a null or empty property_id is a module with no properties. Its
                    // module is still added above, but no property is created for it.
                    if (!string.IsNullOrEmpty(SafeGetString(reader, "property_id")))
                    {
                        PropertiesModel pm = new PropertiesModel()
                        {
                            PropertyId = SafeGetString(reader, "property_id"),
                            PropertyKeyName = SafeGetString(reader, "property_key_name"),
                            PropertyName = SafeGetString(reader, "property_name"),
                            PropertyDefaultValue = SafeGetString(reader, "property_default_value"),
                            PropertyRegex = SafeGetString(reader, "property_regex"),
                            PropertyAllowEmpty = SafeGetBool(reader, "property_allow_empty"),
                            DataTypeId = SafeGetByte(reader, "data_type_id"),
                        };
                        // Guards the index below. Because of the check above, every version
                        // reached here already has a module, so this only matters if that ordering
                        // changes.
                        if (result[result.Count - 1].Modules.Any())
                        {
                            result[result.Count - 1].Modules[result[result.Count - 1].Modules.Count() - 1].Properties.Add(pm);
                        }
                    }
                    // The trackers are updated only after the row is handled, so every comparison
                    // above is against the previous row.
                    currentVersionId = SafeGetString(reader, "version_id");
                    currentModuleId = SafeGetString(reader, "module_id");
                }

                return result;
            }
        }

        /// <summary>
        /// Execute scalar stored procedure.
        /// </summary>
        /// <param name="storedProcedure">The object containing the name of the stored procedure.</param>
        /// <param name="mySqlConnection">An instance of MySqlConnection object.</param>
        /// <param name="mySqlTransaction">An instance of MySqlTransaction object.</param>
        private object ExecuteScalarStoredProcedure(StoredProcedure storedProcedure, MySqlConnection mySqlConnection = null, MySqlTransaction mySqlTransaction = null)
        {
            // With a caller's connection, the command runs on it, inside the given transaction if
            // one is passed. That connection is neither opened nor disposed here, so the caller
            // owns its lifetime. The transaction must belong to that same connection.
            if (mySqlConnection != null)
            {
                return InternalExecuteScalarStoredProcedure(storedProcedure, mySqlConnection, mySqlTransaction);
            }
            else
            {
                // Without a caller's connection, a connection is opened just for this call and
                // disposed when it returns. No transaction is used in that case.
                using (var connection = new MySqlConnection(ConnectionString))
                {
                    connection.Open();
                    return InternalExecuteScalarStoredProcedure(storedProcedure, connection);
                }
            }
        }

        /// <summary>
        /// Execute scalar stored procedure.
        /// </summary>
        /// <param name="storedProcedure">The object containing the name of the stored procedure.</param>
        /// <param name="mySqlConnection">An instance of MySqlConnection object.</param>
        /// <param name="mySqlTransaction">An instance of MySqlTransaction object.</param>
        private async Task<object> ExecuteScalarStoredProcedureAsync(StoredProcedure storedProcedure, MySqlConnection mySqlConnection = null, MySqlTransaction mySqlTransaction = null)
        {
            if (mySqlConnection != null)
            {
                return InternalExecuteScalarStoredProcedure(storedProcedure, mySqlConnection, mySqlTransaction);
            }
            else
            {
                // Same ownership rule as the synchronous overload: only a connection created here
                // is disposed here.
                using (var connection = new MySqlConnection(ConnectionString))
                {
                    await connection.OpenAsync();
                    return await InternalExecuteScalarStoredProcedureAsync(storedProcedure, connection);
                }
            }
        }

        /// <summary>
        /// Execute scalar stored procedure.
        /// </summary>
        /// <param name="storedProcedure">The object containing the name of the stored procedure.</param>
        /// <param name="mySqlConnection">An instance of MySqlConnection object.</param>
        /// <param name="mySqlTransaction">An instance of MySqlTransaction object.</param>
        private static object InternalExecuteScalarStoredProcedure(StoredProcedure storedProcedure, MySqlConnection mySqlConnection, MySqlTransaction mySqlTransaction = null)
        {
            // The command is disposed after ExecuteScalar, but the connection is not. The caller
            // or the wrapper above decides when to dispose it.
            object result;
            using (var command = new MySqlCommand(storedProcedure.Name))
            {
                // If MySql transaction is not null assign transaction to MySql object.
                if (mySqlTransaction != null)
                {
                    // The transaction is attached before execution, so the procedure's changes
                    // commit or roll back with the caller's other work.
                    command.Transaction = mySqlTransaction;
                }
                command.CommandType = CommandType.StoredProcedure;
                command.Connection = mySqlConnection;
                // Add stored procedure parameters if there are any available.
                if (storedProcedure.Parameters != null)
                {
                    foreach (MySqlParameter parameter in storedProcedure.Parameters)
                    {
                        command.Parameters.Add(parameter);
                    }
                }
                // ExecuteScalar returns only the first column of the first row. It returns null
                // when there are no rows, and DBNull when that value is NULL.
                result = command.ExecuteScalar();
            }

            return result;
        }

        /// <summary>
        /// Execute scalar stored procedure.
        /// </summary>
        /// <param name="storedProcedure">The object containing the name of the stored procedure.</param>
        /// <param name="mySqlConnection">An instance of MySqlConnection object.</param>
        /// <param name="mySqlTransaction">An instance of MySqlTransaction object.</param>
        private static async Task<object> InternalExecuteScalarStoredProcedureAsync(StoredProcedure storedProcedure, MySqlConnection mySqlConnection, MySqlTransaction mySqlTransaction = null)
        {
            object result;
            using (var command = new MySqlCommand(storedProcedure.Name))
            {
                // If MySql transaction is not null assign transaction to MySql object.
                if (mySqlTransaction != null)
                {
                    command.Transaction = mySqlTransaction;
                }
                command.CommandType = CommandType.StoredProcedure;
                command.Connection = mySqlConnection;
                // Add stored procedure parameters if there are any available.
                if (storedProcedure.Parameters != null)
                {
                    foreach (MySqlParameter parameter in storedProcedure.Parameters)
                    {
                        command.Parameters.Add(parameter);
                    }
                }
                // Same scalar rules as the synchronous version: null for no rows, DBNull for a
                // NULL value.
                result = await command.ExecuteScalarAsync();
            }

            return result;
        }

        private static string SafeGetString(MySqlDataReader reader, string columnName)
        {
            // A column missing from the result set, or holding NULL, gives an empty string instead
            // of throwing. That lets one mapper serve procedures that return different column
            // sets. The schema table is read on every call.
            if ((reader.GetSchemaTable() ?? throw new InvalidOperationException()).AsEnumerable().Any(row => row["ColumnName"].Equals(columnName)) && reader[columnName] != DBNull.Value)
            {
                return reader.GetString(reader.GetOrdinal(columnName));
            }
            return string.Empty;
        }

        private static byte SafeGetByte(MySqlDataReader reader, string columnName)
        {
            // A column missing from the result set, or holding NULL, gives 0.
            if ((reader.GetSchemaTable() ?? throw new InvalidOperationException()).AsEnumerable().Any(row => row["ColumnName"].Equals(columnName)) && reader[columnName] != DBNull.Value)
            {
                return reader.GetByte(reader.GetOrdinal(columnName));
            }
            return 0;
        }

        private static bool SafeGetBool(MySqlDataReader reader, string columnName)
        {
            // A column missing from the result set, or holding NULL, reads as false.
            if (!(reader.GetSchemaTable() ?? throw new InvalidOperationException()).AsEnumerable().Any(row => row["ColumnName"].Equals(columnName)) || reader[columnName] == DBNull.Value)
            {
                return false;
            }
            var ordinal = reader.GetOrdinal(columnName);
            // Supports both a real boolean column and an integer flag column. For an integer, only
            // the value 1 is true: 0, 2 or -1 all give false.
            if (reader.GetFieldType(ordinal) == typeof(bool))
            {
                return reader.GetBoolean(ordinal);
            }
            return reader.GetInt32(ordinal) == 1;
        }

        #endregion

        #region Device

        /// <summary>
        /// Gets devices.
        /// </summary>
        /// <param name="orgId">Id of the organization.</param>
        /// <param name="unassigned">A bool value that determines if results should include unassigned devices or not.</param>
        /// <param name="orderByColumn">Column header to order data.</param>
        /// <param name="ascend">Indicates if data should be ordered ascending or descending.</param>
        /// <param name="query">Searches for devices containing this string.</param>
        /// <param name="currentPage">The current page for pagination.</param>
        /// <param name="pageSize">The page size for pagination.</param>
        public PaginatedData<Device> GetDevices(string orgId, bool? unassigned, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            // Set Parameters
            var storedProcedure = new StoredProcedure()
            {
                Name = "usp_device_get_list",
                Parameters = new List<IDbDataParameter>()
                    {
                        new MySqlParameter("_org_id", orgId),
                        new MySqlParameter("_unassigned", unassigned),
                        new MySqlParameter("_order_by_column", orderByColumn),
                        new MySqlParameter("_ascend", ascend),
                        new MySqlParameter("_query", query),
                        new MySqlParameter("_current_page", currentPage),
                        new MySqlParameter("_page_size", pageSize),
                        new MySqlParameter("_is_hub", DBNull.Value)
                    }
            };

            // The procedure receives every parameter it declares. This overload sends _is_hub as
            // NULL, so no device type value is passed to it.
            return ExecutePaginatedStoredProcedure<Device>(storedProcedure);
        }

        /// <summary>
        /// Gets devices of the given type.
        /// </summary>
        /// <param name="orgId">Id of the organization.</param>
        /// <param name="deviceType">The type of device to return.</param>
        /// <param name="unassigned">A bool value that determines if results should include unassigned devices or not.</param>
        /// <param name="orderByColumn">Column header to order data.</param>
        /// <param name="ascend">Indicates if data should be ordered ascending or descending.</param>
        /// <param name="query">Searches for devices containing this string.</param>
        /// <param name="currentPage">The current page for pagination.</param>
        /// <param name="pageSize">The page size for pagination.</param>
        public PaginatedData<Device> GetDevices(string orgId, int deviceType, bool? unassigned, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            // Set Parameters
            var storedProcedure = new StoredProcedure()
            {
                Name = "usp_device_get_list",
                Parameters = new List<IDbDataParameter>()
                    {
                        new MySqlParameter("_org_id", orgId),
                        new MySqlParameter("_is_hub", deviceType),
                        new MySqlParameter("_unassigned", unassigned),
                        new MySqlParameter("_order_by_column", orderByColumn),
                        new MySqlParameter("_ascend", ascend),
                        new MySqlParameter("_query", query),
                        new MySqlParameter("_current_page", currentPage),
                        new MySqlParameter("_page_size", pageSize),
                    }
            };

            // deviceType is bound to the _is_hub parameter. Stored procedure parameters are
            // matched by name, so their position in this list differs from the other overload
            // without effect.
            return ExecutePaginatedStoredProcedure<Device>(storedProcedure);
        }
        /// <summary>
        /// Looks up a device by organization and fqdn. When several rows match, only the first is
        /// used. When none match, an empty Device is returned instead of null, so callers must
        /// check its fields.
        /// </summary>
        public Device GetDeviceByFqdn(Device device)
        {
            // Parameters to return specific columns from the Device object
            var includeProperties = new List<string>
            {
                "DeviceId",
                "OrgId",
                "NodeId",
                "OuId",
                "Fqdn",
                "FriendlyName",
                "LongToken",
                "LastCheckinUtc"
            };
            // Set Parameters
            var storedProcedure = new StoredProcedure()
            {
                Name = "usp_device_get_by_fqdn",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", device.OrgId),
                    new MySqlParameter("_fqdn", device.Fqdn)
                }
            };

            var result = ExecuteStoredProcedure<Device>(storedProcedure, includeProperties);

            // An empty Device rather than null means a not-found result cannot be told apart by a
            // null check.
            return result.Count > 0 ? result[0] : new Device();
        }

        /// <summary>
        /// Gets device based on friendlyName and email.
        /// </summary>
        /// <returns>Device objects.</returns>
        public Device GetPairingCodeByFriendlyNameAndEmail(string orgId, string friendlyName, string email)
        {
            // Parameters to return specific columns from the Device object
            var includeProperties = new List<string>
            {
                "OrgId",
                "Fqdn",
                "FriendlyName",
                "LongToken",
                "ExpireDateTimeUtc",
                "Owner",
                "ShortCode"
            };
            // Set Parameters
            var storedProcedure = new StoredProcedure()
            {
                Name = "usp_pairing_code_get_by_friendly_name_and_email",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_friendly_name", friendlyName),
                    new MySqlParameter("_email", email)
                }
            };
            var result = ExecuteStoredProcedure<Device>(storedProcedure, includeProperties);
            // If several pairing codes match, the first row returned by the procedure wins. An
            // empty Device means none was found.
            return result.Count > 0 ? result[0] : new Device();
        }

        /// <summary>
        /// Updates the expire datetime utc.
        /// </summary>
        public void UpdatePairingCodeExpireDatetimeUtc(Device device)
        {
            // Set Parameters
            var storedProcedure = new StoredProcedure()
            {
                Name = "usp_update_pairing_code_expire_datetime_utc",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("org_id", device.OrgId),
                    new MySqlParameter("friendly_name", device.FriendlyName),
                    new MySqlParameter("email", device.Owner),
                    new MySqlParameter("expire_date_time_utc", device.ExpireDatetimeUtc),
                    new MySqlParameter("short_code", device.ShortCode)
                }
            };
            // The parameter names here carry no leading underscore, unlike the other procedures,
            // and must match this procedure's declaration exactly. The email parameter is filled
            // from device.Owner. The scalar result is discarded.
            ExecuteScalarStoredProcedure(storedProcedure);
        }

        /// <summary>
        /// Gets a device in the pair table based on the fqdn.
        /// </summary>
        /// <returns>Device object.</returns>
        public Device GetUnpairedDeviceByFqdn(Device device)
        {
            // Parameters to return specific columns from the Device object
            var includeProperties = new List<string>
            {
                "Fqdn",
                "LongToken",
                "FriendlyName",
                "ShortCode",
                "ExpireDatetimeUtc"
            };
            // Set Parameters
            var storedProcedure = new StoredProcedure()
            {
                Name = "usp_device_get_unpaired_by_fqdn",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", device.OrgId),
                    new MySqlParameter("_fqdn", device.Fqdn)
                }
            };
            var result = ExecuteStoredProcedure<Device>(storedProcedure, includeProperties);
            // An empty Device is returned when no unpaired row exists for this org and fqdn.
            return result.Count > 0 ? result[0] : new Device();
        }

        /// <summary>
        /// Gets a device in the pair table based on the short code.
        /// </summary>
        /// <returns>Device object.</returns>
        public Device GetUnpairedDeviceByShortCode(Device device)
        {
            // Set Parameters
            var storedProcedure = new StoredProcedure()
            {
                Name = "usp_device_get_unpaired_by_short_code",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", device.OrgId),
                    new MySqlParameter("_short_code", device.ShortCode)
                }
            };
            // Looks up the pairing row by short code within the organization. When no row matches,
            // the result is an empty Device and not null.
            var result = ExecuteStoredProcedure<Device>(storedProcedure);
            return result.Count > 0 ? result[0] : new Device();
        }

        /// <summary>
        /// Gets a device's configuration version
        /// </summary>
        /// <param name="device">The device object.</param>
        public ConfigurationsModel GetDeviceVersion(Device device)
        {
            // The version lookup is keyed only by DeviceId, with no organization parameter.
            var includeProperties = new List<string>() {
                "VersionId",
                "VersionName"
            };
            // Set Parameters
            var storedProcedure = new StoredProcedure()
            {
                Name = "usp_device_get_version",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_device_id", device.DeviceId)
                }
            };
            var result = ExecuteStoredProcedure<ConfigurationsModel>(storedProcedure, includeProperties);
            // An empty ConfigurationsModel means the device has no version row.
            return result.Count > 0 ? result[0] : new ConfigurationsModel();
        }

        /// <summary>
        /// Inserts a new device.
        /// </summary>
        /// <returns>The inserted device.</returns>
        public Device InsertDevice(Device device)
        {
            // Set Parameters
            var storedProcedure = new StoredProcedure()
            {
                Name = "usp_device_insert",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", device.OrgId),
                    new MySqlParameter("_fqdn", device.Fqdn),
                    new MySqlParameter("_friendly_name", device.FriendlyName),
                    new MySqlParameter("_long_token", device.LongToken),
                    new MySqlParameter("_expire_datetime_utc", device.ExpireDatetimeUtc),
                    new MySqlParameter("_is_hub", device.IsHub),
                    new MySqlParameter("_owner", device.Owner),
                }
            };

            // The inserted row is read back from the procedure's result set. If the procedure
            // returns no row, an empty Device comes back and there is no error.
            var result = ExecuteStoredProcedure<Device>(storedProcedure);
            return result.Count > 0 ? result[0] : new Device();
        }

        /// <summary>
        /// Inserts new hub record in the Device table.
        /// </summary>
        /// <returns>The inserted device.</returns>
        public Device InsertHubDevice(Device device)
        {
            // Set Parameters
            var storedProcedure = new StoredProcedure()
            {
                Name = "usp_device_hub_insert",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", device.OrgId),
                    new MySqlParameter("_long_token", device.LongToken),
                    new MySqlParameter("_short_code", device.ShortCode)
                }
            };
            // Hubs are inserted with only a token and short code, with no fqdn or friendly name.
            // The procedure's returned row becomes the result.
            var result = ExecuteStoredProcedure<Device>(storedProcedure);
            return result.Count > 0 ? result[0] : new Device();
        }

        /// <summary>
        /// Set pairing info in device.
        /// </summary>
        /// <returns>The updated device.</returns>
        public Device SetDevicePairingInfo(Device device)
        {
            // Set Parameters
            var storedProcedure = new StoredProcedure()
            {
                Name = "usp_device_set_pairing_info",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", device.OrgId),
                    new MySqlParameter("_fqdn", device.Fqdn),
                    new MySqlParameter("_friendly_name", device.FriendlyName),
                    new MySqlParameter("_short_code", device.ShortCode)
                }
            };
            // The procedure returns the updated row. An empty Device means no matching row was
            // returned.
            var result = ExecuteStoredProcedure<Device>(storedProcedure);
            return result.Count > 0 ? result[0] : new Device();
        }

        #endregion

        #region OTP Token

        /// <summary>
        ///  Registers a new OTP token.
        /// </summary>
        public Guid RegisterDeviceOtpToken(string orgId, string otpToken, int validityHours)
        {
            // Set Parameters
            StoredProcedure storedProcedure = new StoredProcedure()
            {
                Name = "usp_otp_token_create",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_otp_token", otpToken),
                    new MySqlParameter("_validity_hours", validityHours)
                }
            };
            // The procedure must return a value whose string form parses as a Guid. A non-Guid
            // value throws FormatException, and a null scalar (no row) throws
            // NullReferenceException.
            return new Guid(ExecuteScalarStoredProcedure(storedProcedure).ToString());
        }

        /// <summary>
        /// Get OTP tokens.
        /// </summary>
        /// <param name="orgId">The id of the organization.</param>
        /// <param name="orderByColumn">Column header to order data.</param>
        /// <param name="ascend">Indicates if data should be ordered ascending or descending.</param>
        /// <param name="query">Search query.</param>
        /// <param name="currentPage">The current page for pagination.</param>
        /// <param name="pageSize">The page size for pagination.</param>
        public PaginatedData<OtpTokenModel> GetOtpTokens(string orgId, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            // Paging and ordering values go straight to the procedure. Null values are sent as
            // NULL, and the procedure decides what a NULL page or order means.
            var storedProcedure = new StoredProcedure()
            {
                Name = "usp_otp_token_get_all",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_order_by_column", orderByColumn),
                    new MySqlParameter("_ascend", ascend),
                    new MySqlParameter("_query", query),
                    new MySqlParameter("_current_page", currentPage),
                    new MySqlParameter("_page_size", pageSize),
                }
            };
            // TotalRecords comes from the total_records column of the first row. With no rows it
            // keeps its default.
            return ExecutePaginatedStoredProcedure<OtpTokenModel>(storedProcedure);
        }

        /// <summary>
        /// Deletes an OTP token associated with the given organization id.
        /// </summary>
        public bool DeleteOtpToken(string orgId, string otpToken)
        {
            // Set Parameters
            StoredProcedure storedProcedure = new StoredProcedure()
            {
                Name = "usp_otp_token_delete",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_otp_token", otpToken)
                }
            };
            // The scalar is taken as a count of deleted rows. Only a count above zero gives true.
            // A null scalar converts to 0 and gives false, but a DBNull throws.
            return Convert.ToInt32(ExecuteScalarStoredProcedure(storedProcedure)) > 0;
        }

        /// <summary>
        /// Verifies whether an OTP token is valid or not.
        /// </summary>
        public object VerifyOtpToken(string orgId, string otpToken)
        {
            // Set Parameters
            StoredProcedure storedProcedure = new StoredProcedure()
            {
                Name = "usp_otp_token_verify",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_otp_token", otpToken),
                }
            };
            // The raw scalar is passed through unchanged. It is null when the procedure returns no
            // row, and DBNull when the returned value is NULL, so callers must handle both.
            return ExecuteScalarStoredProcedure(storedProcedure);
        }
        #endregion
    }
}
