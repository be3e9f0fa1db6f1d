using System.Collections.Generic;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// The server's global properties (not bound to an org), read and changed by key.
   /// </summary>
   public class GlobalPropertiesService
   {
      private readonly IDataAccess _dataAccess;

      public GlobalPropertiesService(IDataAccess dataAccess)
      {
         _dataAccess = dataAccess;
      }

      public List<GlobalPropertyModel> GetGlobalProperties()
      {
         return _dataAccess.GetGlobalProperties();
      }

      public GlobalPropertyModel GetGlobalPropertyById(string propertyId)
      {
         var property = _dataAccess.GetGlobalPropertyByKey(propertyId);
         if (property.GlobalPropertyKey == null)
            throw new ApiException(ApiError.NotFound);
         return property;
      }

      /// <summary>
      /// The value must match the property's expression when it has one.
      /// </summary>
      public void UpdateGlobalProperty(string key, string value)
      {
         var property = GetGlobalPropertyById(key);
         if (!string.IsNullOrEmpty(property.GlobalPropertyRegex) && !System.Text.RegularExpressions.Regex.IsMatch(value ?? "", property.GlobalPropertyRegex))
            throw new ApiException(ApiError.InvalidValue);
         if (_dataAccess.UpdateGlobalProperty(key, value) <= 0)
            throw new ApiException(ApiError.NotFound);
      }
   }
}
