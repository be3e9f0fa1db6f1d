using System;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL.Helpers
{
   public class TelemetryHelper
   {
      private readonly IDataAccess _dataAccess;

      public TelemetryHelper(IDataAccess dataAccess)
      {
         _dataAccess = dataAccess;
      }

      /// <summary>
      /// Stores the events that the device of the token sends; each takes the batch's device type.
      /// </summary>
      public bool SaveMetrics(string orgId, string token, MetricSessionModel metrics)
      {
         if (metrics?.Events == null)
            throw new ApiException(ApiError.MissingParameter);
         foreach (var deviceEvent in metrics.Events)
            deviceEvent.DeviceType = metrics.DeviceType;
         return _dataAccess.InsertMetrics(Guid.Parse(orgId), token, metrics.Events);
      }
   }
}
