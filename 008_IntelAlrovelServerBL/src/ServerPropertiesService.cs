using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.DA;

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
   }
}
