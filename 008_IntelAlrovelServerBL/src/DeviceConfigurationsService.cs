using System.Collections.Generic;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// The modules of a device's configuration, found as HubsProfilesService finds its properties: from the node
   /// mapped to the org unit the device reported, else from the device's place in the tree.
   /// </summary>
   public class DeviceConfigurationsService : HubsProfilesService
   {
      public DeviceConfigurationsService(IDataAccess dataAccess) : base(dataAccess)
      {
      }

      public List<Module> GetDeviceConfiguration(string orgId, string token)
      {
         var machineName = GetMachineNameFromToken(orgId, token, out var hubEntityType);
         var orgUnit = GetOrgUnitFromMachineName(orgId, machineName);
         var modules = orgUnit == null ? new List<Module>() : DataAccess.GetModuleListByOrgUnit(orgId, orgUnit, hubEntityType);
         return modules.Count > 0 ? modules : DataAccess.GetModuleListByLongToken(orgId, token);
      }

      public List<Module> GetConfigurationFromId(string orgId, string configurationId)
      {
         return DataAccess.GetModuleListByConfigurationId(orgId, configurationId);
      }

      /// <summary>
      /// When the device's configuration last changed (epoch milliseconds), or null.
      /// </summary>
      public string GetLastUpdateDateTime(string orgId, string token, string machineName, int hubEntityType)
      {
         return DataAccess.GetLastUpdateDateTime(orgId, token, GetOrgUnitFromMachineName(orgId, machineName), hubEntityType);
      }
   }
}
