using System.Collections.Generic;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.DA;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// The configuration that hubs and clients read from the server: the org's name and the server properties that
   /// their runtime parses (privacy and pairing modes, updates, plug-in checks, room capacity, support link, e-mail
   /// generation), by key.
   /// </summary>
   public class ServerConfigurationService
   {
      private static readonly string[] DeviceKeys =
      {
         "privacyMode", "pairingMode", "clientPairingMode", "otaUpdatesEnabled", "verifyPluginsBeforeLoading", "maxCapacityAllowed",
         "supportLink", "autoGenerateEmailAddress"
      };

      private readonly IDataAccess _dataAccess;

      public ServerConfigurationService(IDataAccess dataAccess)
      {
         _dataAccess = dataAccess;
      }

      /// <summary>
      /// A property that the org does not have is left out.
      /// </summary>
      public Dictionary<string, string> GetServerConfiguration(string orgId)
      {
         var configuration = new Dictionary<string, string> { ["orgName"] = _dataAccess.GetOrgDetailsById(orgId).OrgName };
         var language = HelperMethods.GetCurrentCultureString();
         foreach (var key in DeviceKeys)
         {
            var property = _dataAccess.GetServerPropertyByKey(orgId, key, language);
            if (property.ServerPropertyKey != null)
               configuration[key] = property.ServerPropertyValue ?? "";
         }
         return configuration;
      }
   }
}
