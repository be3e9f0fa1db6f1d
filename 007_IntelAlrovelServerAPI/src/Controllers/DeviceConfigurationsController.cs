/*
 * Serves device-authenticated reads of device configuration data for an organization over three
 * GET routes under {orgId}/device-configurations. Each action opens a log entry keyed by a new
 * secure GUID and the device id resolved from the request token. It then checks the org id against
 * the data access layer, creates a DeviceConfigurationsService over the shared IDataAccess and
 * returns its result through ResponseHelper. An ApiException is returned with its own ApiError
 * code and any other exception becomes ApiError.Internal. The finally block writes the transaction
 * log for requests that reached the try.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Microsoft.Web.Http;
using Intel.Alrovel.Server.Model;
using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.Providers;
using Intel.Alrovel.Server.BL.AuthFilters;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.LogManager;

namespace Intel.Alrovel.Server.API.Controllers
{
    [ApiVersion(ApiVersionValues.VERSION_1_0_STRING)]
    public class DeviceConfigurationsController : ApiController
    {
        /// <summary>
        /// Data access is obtained from DataAccessProvider once per controller instance; every
        /// service built in the actions reuses it, and LoggedInEntityService is built over it too.
        /// </summary>
        private readonly IDataAccess _dataAccess;
        private readonly ILog _logger;
        private readonly LoggedInEntityService _loggedinEntity;
        /// <summary>
        /// Web API creates a controller for each request, so these dependencies are set up per
        /// request, apart from the logger, which is the static OnPremLog.Instance.
        /// </summary>
        public DeviceConfigurationsController()
        {
            _dataAccess = DataAccessProvider.GetDataAccess();
            _logger = OnPremLog.Instance;
            _loggedinEntity = new LoggedInEntityService(_dataAccess);
        }

        /// <summary>
        /// returns joinable config info from database
        /// </summary>
        /// <param name="orgId"> org id </param>
        /// <returns> joinable configs</returns>
        [HttpGet]
        [Authorization(authLevel: AuthLevel.Device)]
        [Route("{version:apiVersion}/{orgId}/device-configurations")]
        public object Get(string orgId)
        {
            // The GUID becomes entry.id, which ties the LogException calls below to the LogTrans
            // record in finally; the device id is looked up from the request token before any
            // validation runs.
            LogEntry entry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetDeviceIdByToken(orgId, Request), AuthLevel.Device);
            // This check and the header check below return before the try, so a wrong org id or a
            // missing header returns directly and the finally block does not log the transaction
            // for it.
            if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
            {
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.WrongOrgId, false);
            }

            string token;
            // GetValues throws when the header is absent, so Contains guards it; when several
            // Token headers are sent, only the first value is used.
            if (Request.Headers.Contains("Token"))
            {
                token = Request.Headers.GetValues("Token").First();
            }
            else
            {
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.BadHeader, false);
            }

            try
            {
                var deviceConfigurationsService = new DeviceConfigurationsService(_dataAccess);
                // The token goes to the service along with orgId, so the modules returned depend
                // on which device is calling; GetFromConfigId instead selects by configuration id.
                List<Module> deviceConfigurationList = deviceConfigurationsService.GetDeviceConfiguration(orgId,token);
              
                return ResponseHelper.CreateSuccessfulResponse(Request, deviceConfigurationList);
            }
            catch (ApiException e)
            {
                // ApiException carries its own ApiError, which is passed back to the caller; the
                // generic catch below reports every other failure as ApiError.Internal.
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
                _logger.LogTrans(entry, Request, RequestContext, "");
            }
        }

        /// <summary>
        /// returns joinable config info from database through configurationId
        /// </summary>
        /// <param name="orgId"> org Id </param>
        /// <param name="configurationId"> configuration Id </param>
        /// <returns> joinable configs </returns>
        [HttpGet]
        [Authorization(authLevel: AuthLevel.Device)]
        [Route("{version:apiVersion}/{orgId}/device-configurations/{configurationId}")]
        public object GetFromConfigId(string orgId, string configurationId)
        {
            // Same entry setup as Get; this action reads no Token header itself, so the caller's
            // token only serves to resolve the device id for the log.
            LogEntry entry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetDeviceIdByToken(orgId, Request), AuthLevel.Device);

            if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
            {
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.WrongOrgId, false);
            }

            try
            {
                var deviceConfigurationsService = new DeviceConfigurationsService(_dataAccess);
                List<Module> deviceConfigurationList = deviceConfigurationsService.GetConfigurationFromId(orgId, configurationId);
        
                return ResponseHelper.CreateSuccessfulResponse(Request, deviceConfigurationList);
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
                _logger.LogTrans(entry, Request, RequestContext, "");
            }
        }

        /// <summary>
        /// Updates hub with the last update date found in orgunit table
        /// </summary>
        /// <param name="orgId"> org id </param>
        /// <returns> response </returns>
        [HttpGet]
        [Authorization(authLevel: AuthLevel.Device)]
        [Route("{version:apiVersion}/{orgId}/device-configurations/last-update-datetime")]
        public object GetLastUpdateDateTime(string orgId)
        {
            // Web API attribute routing ranks the literal last-update-datetime segment ahead of
            // the {configurationId} parameter, so this path reaches this action rather than
            // GetFromConfigId.
            LogEntry entry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetDeviceIdByToken(orgId, Request), AuthLevel.Device);
            if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
            {
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.WrongOrgId, false);
            }

            string token;
            if (Request.Headers.Contains("Token"))
            {
                token = Request.Headers.GetValues("Token").First();
            }
            else
            {
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.BadHeader, false);
            }

            try
            {
                var deviceConfigurationsService = new DeviceConfigurationsService(_dataAccess);

                // The token is resolved to a machine name and, through the out parameter, a hub
                // entity type; both feed the next call, so the two calls must stay in this order.
                string machineName = deviceConfigurationsService.GetMachineNameFromToken(orgId,token, out int hubEntityType);
                string lastUpdateDateTime = deviceConfigurationsService.GetLastUpdateDateTime(orgId, token, machineName, hubEntityType);

                // Wrapped in a one-key dictionary so the payload is an object with the single key
                // lastUpdateDateTime rather than a bare string.
                return ResponseHelper.CreateSuccessfulResponse(Request, new Dictionary<string, string>() { { "lastUpdateDateTime", lastUpdateDateTime } });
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
                _logger.LogTrans(entry, Request, RequestContext, "");
            }
        }
    }
}
