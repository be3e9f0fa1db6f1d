using System.Configuration;
using Intel.Alrovel.Server.BL.Models;

namespace Intel.Alrovel.Server.BL.Settings
{
   /// <summary>
   /// Reads a setting from the server's appSettings; a missing key gives null.
   /// </summary>
   public class AppSettingSerializer
   {
      public object Deserialize(AppSettingInfo info)
      {
         return ConfigurationManager.AppSettings[info.keyName];
      }
   }
}
