using Intel.Alrovel.Server.DA;

namespace Intel.Alrovel.Server.BL.Helpers
{
   public class TelemetryHelper
   {
      private readonly IDataAccess _dataAccess;

      public TelemetryHelper(IDataAccess dataAccess)
      {
         _dataAccess = dataAccess;
      }
   }
}
