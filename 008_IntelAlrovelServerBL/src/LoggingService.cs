using System;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.DA.Wrappers;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// The logs that devices send (times in epoch milliseconds) and the admin's paged view of them.
   /// </summary>
   public class LoggingService
   {
      private readonly IDataAccess _dataAccess;

      public LoggingService(IDataAccess dataAccess)
      {
         _dataAccess = dataAccess;
      }

      /// <summary>
      /// Stores the entries; returns how many were stored.
      /// </summary>
      public int SaveLogEntries(string orgId, LoggingModel loggingInfo)
      {
         if (loggingInfo?.Logs == null || loggingInfo.Logs.Length == 0)
            throw new ApiException(ApiError.InvalidLogData);
         return _dataAccess.InsertLogs(ValidOrg(orgId), loggingInfo.Logs);
      }

      /// <summary>
      /// The entries from startTime to endTime (epoch milliseconds; from the start, and up to now, when missing).
      /// </summary>
      public PaginatedData<LoggingModel.Log> GetLogEntries(string orgId, string startTime, string endTime, string sort, bool? ascend, string query, int? page, int? limit)
      {
         var org = ValidOrg(orgId);
         long start = 0, end = new DateTimeDataAccessWrapper().CurrentMillis();
         if (startTime != null && !long.TryParse(startTime, out start))
            throw new ApiException(ApiError.InvalidStartDate);
         if (endTime != null && !long.TryParse(endTime, out end))
            throw new ApiException(ApiError.InvalidEndDate);
         if (start > end)
            throw new ApiException(ApiError.StartDatetimeGreaterThanEndDateTime);
         return _dataAccess.GetLogging(org, start, end, sort, ascend, query, page, limit);
      }

      private Guid ValidOrg(string orgId)
      {
         if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
            throw new ApiException(ApiError.InvalidOrgId);
         return Guid.Parse(orgId);
      }
   }
}
