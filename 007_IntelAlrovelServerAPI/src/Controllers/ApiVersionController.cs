/*
 * Answers an unauthenticated request with the list of API versions the server supports, here only
 * "1.0", and records the call in the transaction log. The constructor builds its services and the
 * logged-in-entity lookup on one data access from DataAccessProvider. The default org is loaded
 * first, because the log entry needs an org id and this route carries none.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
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
    /// ApiVersionNeutral lets this controller match whatever version the route segment holds, so a
    /// client can ask for the supported versions before choosing one.
    /// </summary>
    [ApiVersionNeutral]
    public class ApiVersionController : ApiController
    {
        readonly AuthService _authService;
        readonly ServerPropertiesService _serverPropertiesService;
        readonly IDataAccess _dataAccess;
        private readonly ILog _logger;
        private readonly LoggedInEntityService _loggedinEntity;

        public ApiVersionController()
        {
            _dataAccess = DataAccessProvider.GetDataAccess();
            _authService = new AuthService(_dataAccess);
            _serverPropertiesService = new ServerPropertiesService(_dataAccess, new TelemetryHelper(_dataAccess));
            _logger = OnPremLog.Instance;
            _loggedinEntity = new LoggedInEntityService(_dataAccess);
        }

        [Authorization(AuthLevel.None)]
        [HttpGet]
        [Route("{version:apiVersion}/api-version")]
        public HttpResponseMessage Get()
        {
            // The default org is loaded and dereferenced before the try. If it is missing, or the
            // lookup throws, the exception leaves the action without a logged error or an ApiError
            // response. Its OrgId only tags the log entry.
            var defaultOrg = _dataAccess.GetDefaultOrg();
            var methodCallId = SecureIdentifier.CreateSecureGuid().ToString();
            LogEntry entry = _logger.SetEntry(methodCallId, defaultOrg.OrgId, _loggedinEntity.GetLoggedInUserName(this.Request, this.RequestContext), AuthLevel.App);

            try
            {
                // The version list is a literal in code and is not read from the versioning
                // configuration.
                return ResponseHelper.CreateSuccessfulResponse(Request, new[]{"1.0"});
            }
            catch (ApiException ex)
            {
                _logger.LogException(entry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(entry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(this.Request, ApiError.ApplicationError);
            }
            finally
            {
                _logger.LogTrans(entry, this.Request, this.RequestContext);
            }
        }

    }
}
