using System.Collections.Generic;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL.Interface
{
   public interface IHubsProfilesService
   {
      string GetMachineNameFromToken(string orgId, string token, out int hubEntityType);

      List<ModuleProperty> GetModulePropertiesByOrgUnitFromMachineName(string orgId, string machineName, int hubEntityType);

      List<ModuleProperty> GetModulePropertiesByLongToken(string orgId, string token);
   }
}
