using System.Collections.Generic;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// The data types that module and server properties take.
   /// </summary>
   public class DataTypeService
   {
      private readonly IDataAccess _dataAccess;

      public DataTypeService(IDataAccess dataAccess)
      {
         _dataAccess = dataAccess;
      }

      public List<BasicDataType> GetDataTypes(string orgId)
      {
         return _dataAccess.GetDataTypes(HelperMethods.GetCurrentCultureString());
      }
   }
}
