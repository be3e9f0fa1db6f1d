/*
 * Answers a health probe on GET or OPTIONS, marked AuthLevel.None, by handing the optional detail
 * query value to HealthCheckService and returning its Health result. The service works over a
 * CacheDataAccess built from the configured Redis instances, the database data access, the shared
 * Redis connection and a clock wrapper, so one object reaches both SQL and the cache. ApiException
 * keeps its own code, any other failure becomes InternalError, and the transaction log is written
 * in finally.
 */
using System;
using System.Configuration;
using System.Web.Http;
using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.AuthFilters;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Providers;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.Model;
using Microsoft.Web.Http;

namespace Intel.Alrovel.Server.API.Controllers
{
    /// <summary>
    /// Health Controller
    /// </summary>
    [ApiVersion("1.0")]
    public class HealthController : ApiController
    {
        private readonly ILog _logger;
        private readonly IData _dataAccess;
        private readonly LoggedInEntityService _loggedinEntity;
        private readonly HealthCheckService _healthCheckService;

        /// <summary>
        /// ctor
        /// </summary>
        public HealthController()
        {
            // The redisInstances app setting is read each time the controller is constructed.
            // LoggedInEntityService then receives the underlying database access, taken back from
            // this cache wrapper.
            _dataAccess = new CacheDataAccess(ConfigurationManager.AppSettings["redisInstances"], 
                DataAccessProvider.GetDataAccess(), RedisConnection.Instance, new DateTimeWrapper());
            _logger = OnPremLog.Instance;
            _loggedinEntity = new LoggedInEntityService(_dataAccess.GetDbDataAccess());
            _healthCheckService = new HealthCheckService(_dataAccess);
        }

        /// <remarks>
        /// GET api/v{version}/health
        /// API method to check the status of the following components 
        /// SQL database 
        /// Redis cache 
        /// </remarks>
        [HttpGet]
        [HttpOptions]
        [Route("{version:apiVersion}/health")]
        [Authorization(AuthLevel.None)]
        public object ShallowCheck(
            [FromUri]string detail = null)
        {
            // The logged identity is a device id looked up from the request token with an empty
            // org id, since the route carries no organization.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), string.Empty, _loggedinEntity.GetDeviceIdByToken(string.Empty, Request), AuthLevel.Partner);

            try
            {
                Health health = _healthCheckService.Check(detail);
                return ResponseHelper.CreateSuccessfulResponse(Request, health);
            }
            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error, false);
            }
            catch (Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalError, false);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, string.Empty);
            }
        }
    }
}
