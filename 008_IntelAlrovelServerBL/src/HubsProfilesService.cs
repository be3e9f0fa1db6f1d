using System.Collections.Generic;
using Intel.Alrovel.Server.BL.Interface;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// A device's profile: the values of its configuration's module properties. The device is known by its long
   /// token; its machine name is the FQDN it paired with, and its org unit the one it last reported (device-ous).
   /// </summary>
   public class HubsProfilesService : IHubsProfilesService
   {
      protected readonly IDataAccess DataAccess;

      public HubsProfilesService(IDataAccess dataAccess)
      {
         DataAccess = dataAccess;
      }

      /// <summary>
      /// The machine name of the token's device; hubEntityType is its is_hub value (1 for an on-premises hub).
      /// </summary>
      public string GetMachineNameFromToken(string orgId, string token, out int hubEntityType)
      {
         var device = DataAccess.GetDeviceByLongToken(orgId, token);
         if (device.DeviceId == null)
            throw new ApiException(ApiError.InvalidDeviceToken);
         hubEntityType = device.IsHub;
         return device.Fqdn;
      }

      public List<ModuleProperty> GetModulePropertiesByOrgUnitFromMachineName(string orgId, string machineName, int hubEntityType)
      {
         var orgUnit = GetOrgUnitFromMachineName(orgId, machineName);
         return orgUnit == null ? new List<ModuleProperty>() : DataAccess.GetModulePropertiesByOrgUnit(orgId, orgUnit, hubEntityType);
      }

      public List<ModuleProperty> GetModulePropertiesByLongToken(string orgId, string token)
      {
         return DataAccess.GetModulePropertiesByLongToken(orgId, token);
      }

      protected string GetOrgUnitFromMachineName(string orgId, string machineName)
      {
         return string.IsNullOrEmpty(machineName) ? null : DataAccess.GetDeviceByFqdn(new Device { OrgId = orgId, Fqdn = machineName }).OrgunitName;
      }
   }
}
