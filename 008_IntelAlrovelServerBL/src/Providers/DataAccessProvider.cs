/*
 * Builds the data-access object from the "DBConnection" connection string in the application
 * configuration, choosing the SQL Server or MySQL implementation by its provider name. Any failure
 * while reading the setting or choosing the implementation is logged and reaches callers as a
 * configuration-failed ApiException.
 */
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.Model;
using System;
using System.Configuration;

namespace Intel.Alrovel.Server.BL.Providers
{
   public static class DataAccessProvider
   {
      /// <summary>
      /// Gets the data access.
      /// </summary>
      /// <returns></returns>
      public static IDataAccess GetDataAccess()
      {
         try
         {
            var connectionStringSettings = ConfigurationManager.ConnectionStrings["DBConnection"];
            var connection = connectionStringSettings.ConnectionString;
            var providerName = connectionStringSettings.ProviderName;

            // Provider names must match exactly. Any other value, including null, falls through to
            // the unsupported-provider throw below.
            switch (providerName)
            {
               case "System.Data.SqlClient":
                  return new SqlDataAccess(connection);

               case "MySql.Data.MySqlClient":
                  return new MySqlDataAccess(connection);
            }

            throw new ApiException(ApiError.DatabaseProviderNotSupported);
         }
         catch (Exception e)
         {
            // The unsupported-provider exception thrown above is also caught here, so callers only
            // ever see the configuration-failed error.
            Log.Instance.LogException(nameof(DataAccessProvider), e.Message, e);
         }

         throw new ApiException(ApiError.DatabaseConfigurationFailed);
      }

      public static string GetConnectionString()
      {
         try
         {
            return ConfigurationManager.ConnectionStrings["DBConnection"].ConnectionString;
         }
         catch (Exception e)
         {
            Log.Instance.LogException(nameof(DataAccessProvider), e.Message, e);
         }

         throw new ApiException(ApiError.DatabaseConfigurationFailed);
      }
   }
}
