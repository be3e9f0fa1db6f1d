/*
 * Serves two endpoints under an org id: the stored server configuration for that org and the
 * server's current Unix time. Data access comes from DataAccessProvider and is shared with the
 * logged-in-entity service, which identifies the caller for logging. Get identifies the caller by
 * device token and carries no Authorization attribute. The time endpoint requires a mobile token
 * and logs the user name. Both actions use the same pattern as the other controllers: ApiException
 * codes pass through, other exceptions become INTERNAL_SERVER_ERROR, and a finally block writes
 * the transaction log.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web;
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
using Newtonsoft.Json;

namespace Intel.Alrovel.Server.API.Controllers
{
    /// <summary>
    /// Server configurations
    /// </summary>
    [ApiVersion("1.0")]
    public class ServerConfigurationController : ApiController
    {
        private readonly IDataAccess _dataAccess;
        private readonly ILog _logger = OnPremLog.Instance;
        /// <summary>
        /// Used only to identify the caller for log entries: the device id in Get and the user name
        /// in GetServerUnixTime.
        /// </summary>
        private readonly LoggedInEntityService _loggedinEntity;

        /// <summary>
        /// Constructor
        /// </summary>
        public ServerConfigurationController()
        {
            // Here the provider choice is left to DataAccessProvider instead of being made inline
            // in the constructor.
            _dataAccess = DataAccessProvider.GetDataAccess();
            _loggedinEntity = new LoggedInEntityService(_dataAccess);
        }

        /// <summary>
        /// get server configuration by orgId
        /// </summary>
        /// <param name="orgId">org id</param>
        /// <returns></returns>
        [HttpGet]
        [Route("{version:apiVersion}/{orgId}/server-configuration")]
        public object Get(string orgId)
        {
            // Created before the try because SetEntry runs inside it. If resolving the device id
            // throws, the catch blocks and the finally block still have an entry to log against.
            LogEntry logEntry = new LogEntry();
            try
            {
                // The caller is identified by the device token checked against this org id, and
                // the entry is tagged DeviceToken.
                logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetDeviceIdByToken(orgId, Request), AuthLevel.DeviceToken);

                // An unknown org id returns UNKNOWN_ORG_ERROR directly without throwing, so no
                // exception is logged, but the finally block still records the transaction.
                if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
                {
                    return ResponseHelper.CreateResponseWithMessage(Request, ApiError.UNKNOWN_ORG_ERROR, false);
                }

                var serverConfigurationServer = new ServerConfigurationService(_dataAccess);
                var serverConfigs = serverConfigurationServer.GetServerConfiguration(orgId);

                return ResponseHelper.CreateSuccessfulResponse(Request, serverConfigs);
            }
            catch (ApiException e)
            {
                _logger.LogException(logEntry.id, LogLevel.ERROR, e);
                return ResponseHelper.CreateResponseWithMessage(Request, e.Error);
            }
            catch (Exception e)
            {
                _logger.LogException(logEntry.id, LogLevel.ERROR, e);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.INTERNAL_SERVER_ERROR);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, "");
            }
        }

        /// <summary>
        /// Get server's unix time
        /// </summary>
        /// <param name="orgId"></param>
        /// <returns></returns>
        [HttpGet]
        [Authorization(AuthLevel.MobileToken)]
        [Route("{version:apiVersion}/{orgId}/server-configuration/current-time")]
        public object GetServerUnixTime(string orgId)
        {
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.MobileToken);
            try
            {
                var subscriptionService = new SubscriptionService(_dataAccess);
                // Returned as a long inside an object with a currentTime property. In this action
                // the route's org id is used only for the log entry.
                long currentTime = subscriptionService.GetCurrentServerTime();

                return ResponseHelper.CreateSuccessfulResponse(Request, new { currentTime = currentTime });
            }
            catch (ApiException e)
            {
                _logger.LogException(logEntry.id, LogLevel.ERROR, e);
                return ResponseHelper.CreateResponseWithMessage(Request, e.Error);
            }
            catch (Exception e)
            {
                _logger.LogException(logEntry.id, LogLevel.ERROR, e);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.INTERNAL_SERVER_ERROR);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, "");
            }
        }
    }
}
