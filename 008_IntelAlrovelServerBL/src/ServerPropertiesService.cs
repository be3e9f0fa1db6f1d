using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   public class ServerPropertiesService
   {
      private readonly IDataAccess _dataAccess;
      private readonly TelemetryHelper _telemetryHelper;

      public ServerPropertiesService(IDataAccess dataAccess, TelemetryHelper telemetryHelper)
      {
         _dataAccess = dataAccess;
         _telemetryHelper = telemetryHelper;
      }

      /// <summary>
      /// The value of the org's server property, or null when the org has no such property.
      /// </summary>
      public string GetServerProperty(string orgId, string key)
      {
         return _dataAccess.GetServerPropertyByKey(orgId, key, HelperMethods.GetCurrentCultureString())?.ServerPropertyValue;
      }

      public async Task<string> GetServerPropertyAsync(string orgId, string key)
      {
         return (await _dataAccess.GetServerPropertyByKeyAsync(orgId, key, HelperMethods.GetCurrentCultureString()))?.ServerPropertyValue;
      }

      public PaginatedData<ServerPropertyModel> GetServerProperties(string orgId, string sort, bool? ascend, string query, int? page, int? limit)
      {
         return _dataAccess.GetServerProperties(orgId, HelperMethods.GetCurrentCultureString(), sort, ascend, query, page, limit);
      }

      public ServerPropertyModel GetServerPropertyByKey(string orgId, string key)
      {
         var property = _dataAccess.GetServerPropertyByKey(orgId, key, HelperMethods.GetCurrentCultureString());
         if (property.ServerPropertyKey == null)
            throw new ApiException(ApiError.ServerPropertyNotFound);
         return property;
      }

      /// <summary>
      /// The properties asked for at the server's first setup.
      /// </summary>
      public List<ServerPropertyModel> GetSetupServerProperties(string orgId)
      {
         return _dataAccess.GetSetupServerProperties(orgId);
      }

      /// <summary>
      /// Sets a property that is not read-only. The value must match the property's expression (or its data type's),
      /// and be empty only where the property allows it.
      /// </summary>
      public void UpdateServerProperty(string orgId, ServerPropertyUpdateModel update)
      {
         var property = GetServerPropertyByKey(orgId, update?.Key);
         if (property.ServerPropertyReadOnly)
            throw new ApiException(ApiError.ReadOnlyProperty);
         var pattern = string.IsNullOrEmpty(property.ServerPropertyRegex) ? property.DataTypeRegexp : property.ServerPropertyRegex;
         if (string.IsNullOrEmpty(update.Value)
               ? !property.ServerPropertyAllowEmpty
               : !string.IsNullOrEmpty(pattern) && !Regex.IsMatch(update.Value, pattern))
            throw new ApiException(ApiError.PropertyValueIncorrect);
         if (!_dataAccess.UpdateServerProperty(orgId, update.Key, update.Value))
            throw new ApiException(ApiError.ServerPropertyNotFound);
      }
   }
}
