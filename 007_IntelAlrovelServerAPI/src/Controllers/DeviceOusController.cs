/*
 * Lets a partner-level caller update the organizational units recorded for a device, which is
 * identified by the Token request header rather than by the route. The controller builds one
 * DeviceOusService at construction and reuses it for the action. The action reads the header and
 * passes the org id, token and OU list to the service. It turns the service's boolean result into
 * OK or DeviceOusUpdateFailure; ApiExceptions keep their own code and other failures become
 * InternalError.
 */
using System;
using System.Linq;
using System.Web.Http;
using System.Web.Http.Description;
using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.AuthFilters;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Providers;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.Model;
using Microsoft.Web.Http;

namespace Intel.Alrovel.Server.API.Controllers
{
    [ApiVersion("1.0")]
    public class DeviceOusController : ApiController
    {
        private readonly DeviceOusService _deviceOusServices;
        private readonly DA.IDataAccess _dataAccess;
        private readonly ILog _logger;
        private readonly LoggedInEntityService _loggedinEntity;

        public DeviceOusController()
        {
            _dataAccess = DataAccessProvider.GetDataAccess();
            _logger = OnPremLog.Instance;
            _loggedinEntity = new LoggedInEntityService(_dataAccess);
            _deviceOusServices = new DeviceOusService(_dataAccess);
        }

        /// <summary>
        /// POST api/v{version}/{orgId}/device-ous
        /// Update device OUs
        /// </summary>
        /// <param name="orgId">organization id</param>
        /// <param name="deviceOrgUnits">
        ///  <para>Example:</para>
        ///  {
        ///    "orgUnits":["OU1","OU2"]
        ///}
        ///</param>
        [ResponseType(typeof(ResponseModel))]
        [HttpPost]
        [Route("{version:apiVersion}/{orgId}/device-ous")]
        [Authorization(AuthLevel.Partner)]
        public object UpdateOus(string orgId, [FromBody]DeviceOrgUnits deviceOrgUnits)
        {
            // The logged identity is the device id resolved from the org id and request token, not
            // a user name.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetDeviceIdByToken(orgId, Request), AuthLevel.Partner);
            try
            {
                string token = null;
                // HttpHeaders.GetValues throws InvalidOperationException when the Token header is
                // absent, and the generic catch turns that into InternalError. The count check
                // only covers a header that is present with no values, which leaves token null.
                var requestHeaderList = Request.Headers.GetValues("Token");
                if (!requestHeaderList.Count().Equals(0))
                {
                    token = requestHeaderList.First();
                }

                // A null body makes deviceOrgUnits.OrgUnits throw NullReferenceException, which is
                // also answered with InternalError.
                var result = _deviceOusServices.UpdateOus(orgId, token, deviceOrgUnits.OrgUnits);

                if (result)
                {
                    return ResponseHelper.CreateResponseWithMessage(Request, ApiError.OK, true);
                }
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.DeviceOusUpdateFailure, false);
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
        }
    }
}
