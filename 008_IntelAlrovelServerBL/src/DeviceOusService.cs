using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// A device reports the org units its computer account sits in (a distinguished name such as
   /// "OU=Rooms,DC=corp,DC=local"); they become its org unit, which picks its configuration when a node is mapped
   /// to it. False when no device of the org has the token.
   /// </summary>
   public class DeviceOusService
   {
      private readonly IDataAccess _dataAccess;

      public DeviceOusService(IDataAccess dataAccess)
      {
         _dataAccess = dataAccess;
      }

      public bool UpdateOus(string orgId, string token, string orgUnits)
      {
         if (string.IsNullOrWhiteSpace(orgUnits))
            throw new ApiException(ApiError.InvalidOrgUnits);
         return _dataAccess.UpdateOus(orgId, token, orgUnits.Trim());
      }
   }
}
