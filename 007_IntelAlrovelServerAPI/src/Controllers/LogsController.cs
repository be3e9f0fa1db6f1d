using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Microsoft.Web.Http;
using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.AuthFilters;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Providers;
using Intel.Alrovel.Server.BL.Models.BLConstants;
using Intel.Alrovel.Server.BL.Models.BLConstants.APIConstants;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;
using Intel.Alrovel.Server.LogManager;

namespace Intel.Alrovel.Server.API.Controllers
{
    /// <summary>
    /// API for logging purposes	
    /// </summary>
    [ApiVersion(ApiVersionValues.VERSION_1_0_STRING)]
    public class LogsController : ApiController
    {
        /// <summary>
        /// Version 1.0 endpoints where devices submit log entries and administrators read them page
        /// by page.
        /// </summary>
        private readonly IDataAccess _dataAccess;
        private readonly ILog _logger;
        private readonly LoggedInEntityService _loggedinEntity;
        public LogsController()
        {
            _dataAccess = DataAccessProvider.GetDataAccess();
            _logger = OnPremLog.Instance;
            _loggedinEntity = new LoggedInEntityService(_dataAccess);
        }

        /// <summary>
        /// Get all log entries
        /// </summary>
        /// <param name="orgId"> org id </param>
        /// <param name="startTime"> log entries that are before or equal to the given time</param>
        /// <param name="endTime"> log entries that are after or equal to the given time</param>
        /// <param name="sort"> order by ascending or decending on the given parameter</param>
        /// <param name="ascend"> order by ascending or descending</param>
        /// <param name="query"> filter logs by searching for the query keyword</param>
        /// <param name="page"> page number in the pagination must be greater or equal 1</param>
        /// <param name="limit"> page size in the pagination must be greater or equal 1</param>
        [Authorization(authLevel: AuthLevel.Admin, modules: APIConstants.Roles.ServerManagement, permissionLevel: PermLevel.Read)]
        [HttpGet]
        [Route("{version:apiVersion}/{orgId}/logs")]
        public object Get(string orgId, [FromUri]string startTime = null, [FromUri]string endTime = null, [FromUri]string sort = null, [FromUri]bool? ascend = null, [FromUri]string query = null, [FromUri]int? page = null, [FromUri]int? limit = null)
        {
            // Every query parameter is optional; null values are passed unchanged to the logging
            // service, which applies its own defaults and checks.
            LogEntry entry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Admin);
            try
            {
                var loggingService = new LoggingService(_dataAccess);
                // Per the summary, page and limit must both be at least 1, and startTime and
                // endTime bound the entries by time.
                PaginatedData<LoggingModel.Log> paginatedLogs = loggingService.GetLogEntries(orgId, startTime, endTime, sort, ascend, query, page, limit);
                // The response holds one page of entries together with the paging data.
                return ResponseHelper.CreateSuccessfulResponse(Request, paginatedLogs);
            }
            catch (ApiException ex)
            {
                _logger.LogException(entry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error, false);
            }
            catch (Exception ex)
            {
                _logger.LogException(entry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.Internal, false);
            }
            finally
            {
                _logger.LogTrans(entry, Request, RequestContext, "");
            }
        }

        /// <summary>
        /// Adds new Log in the system by client
        /// </summary>
        /// <param name="orgId"> Organization id</param> 
        /// <param name="loggingInfo"> Logging info</param>   
        [Authorization(authLevel: AuthLevel.Device)]
        [HttpPost]
        [Route("{version:apiVersion}/{orgId}/logs")]
        public object Post(string orgId, LoggingModel loggingInfo)
        {
            LogEntry entry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetDeviceIdByToken(orgId, Request), AuthLevel.Device);
            try
            {
                var loggingService = new LoggingService(_dataAccess);
                // The response reports how many entries were actually stored, which may be fewer
                // than were sent.
                int insertedLogs = loggingService.SaveLogEntries(orgId, loggingInfo);
                Dictionary<string, int> response = new Dictionary<string, int>() { { "numberOfInsertedLogs", insertedLogs } };
                return ResponseHelper.CreateSuccessfulResponse(Request, response);
            }
            catch (ApiException e)
            {
                _logger.LogException(entry.id, LogLevel.Error, e);
                return ResponseHelper.CreateResponseWithMessage(Request, e.Error, false);
            }
            catch (Exception e)
            {
                _logger.LogException(entry.id, LogLevel.Error, e);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.Internal, false);
            }
            finally
            {
                // The submitted logging info is recorded with the transaction even when saving it
                // failed.
                _logger.LogTrans(entry, Request, RequestContext, loggingInfo);
            }
        }

        /// <summary>
        /// Adds the telemetry events that a device sends
        /// </summary>
        /// <param name="orgId"> Organization id</param>
        /// <param name="metrics"> Events of one device type</param>
        [Authorization(authLevel: AuthLevel.Device)]
        [HttpPost]
        [Route("{version:apiVersion}/{orgId}/telemetry")]
        public object PostTelemetry(string orgId, MetricSessionModel metrics)
        {
            LogEntry entry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetDeviceIdByToken(orgId, Request), AuthLevel.Device);
            try
            {
                var telemetryHelper = new TelemetryHelper(_dataAccess);
                return ResponseHelper.CreateSuccessfulResponse(Request, telemetryHelper.SaveMetrics(orgId, Request.Headers.GetValues("Token").First(), metrics));
            }
            catch (ApiException e)
            {
                _logger.LogException(entry.id, LogLevel.Error, e);
                return ResponseHelper.CreateResponseWithMessage(Request, e.Error, false);
            }
            catch (Exception e)
            {
                _logger.LogException(entry.id, LogLevel.Error, e);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.Internal, false);
            }
            finally
            {
                _logger.LogTrans(entry, Request, RequestContext, metrics);
            }
        }
    }
}
