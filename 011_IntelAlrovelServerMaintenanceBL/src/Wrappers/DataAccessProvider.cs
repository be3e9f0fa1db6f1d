/*
 * Builds a database access object from the "DBConnection" connection string, choosing the SQL
 * Server or MySQL implementation by its provider name. Every failure, including a missing entry or
 * an unknown provider, is logged and rethrown as DataAccessException.
 */
using System;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.Maintenance.BL.Wrappers
{
    public class DataAccessProvider
    {
        /// <summary>
        /// Provider names are matched exactly by the switch, so case or spelling differences fall
        /// to the default branch.
        /// </summary>
        public const string Mssql = "System.Data.SqlClient";

        public const string MySql = "MySql.Data.MySqlClient";

        private readonly IConfigurationManagerWrapper _configurationManager;

        private readonly ILogger _logger;

        public DataAccessProvider(IConfigurationManagerWrapper configurationManager, ILogger logger)
        {
            _configurationManager = configurationManager;
            _logger = logger;
        }

        public IDataAccess GetDataAccess()
        {
            try
            {
                // A missing entry yields null, so reading ProviderName throws and the catch
                // reports it like any other failure.
                var connectionStringSettings = _configurationManager.GetConnectionString("DBConnection");
                var databaseProviderName = connectionStringSettings.ProviderName;

                switch (databaseProviderName)
                {
                    case Mssql:
                        return new SqlDataAccess(connectionStringSettings.ConnectionString);

                    case MySql:
                        return new MySqlDataAccess(connectionStringSettings.ConnectionString);

                    default:
                        throw new DataAccessException("Invalid Connection String");
                }
            }
            catch (Exception ex)
            {
                _logger.LogException("Maintenance Service - Invalid Connection String", ex.Message, ex);
                throw new DataAccessException("Invalid Connection String", ex);
            }

        }
    }
}
