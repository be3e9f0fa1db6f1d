/*
 * Returns the module properties for the device that calls with a Token header, and for on-prem
 * hubs also records a check-in. The token is resolved to a machine name and hub entity type, and
 * the properties are looked up by org unit from that machine name. When none are found, the lookup
 * falls back to one by the long token. The response goes through ResponseHelper, with ApiException
 * codes passed back and other exceptions reported as ApiError.Internal.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web.Http;
using Microsoft.Web.Http;
using Intel.Alrovel.Server.Model;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.AuthFilters;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Providers;
using Intel.Alrovel.Server.BL.Interface;
using Intel.Alrovel.Server.BL.Models.BLConstants.APIConstants;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.LogManager;

namespace Intel.Alrovel.Server.API.Controllers
{
    [ApiVersion(ApiVersionValues.VERSION_1_0_STRING)]
    public class DeviceProfilesController : ApiController
    {
        private readonly IDataAccess _dataAccess;
        private readonly ILog _logger;
        private readonly LoggedInEntityService _loggedinEntity;

        public DeviceProfilesController()
        {
            _dataAccess = DataAccessProvider.GetDataAccess();
            _logger = OnPremLog.Instance;
            _loggedinEntity = new LoggedInEntityService(_dataAccess);
        }

        /// <summary>
        /// returns device Profiles info from database by retrieving token from header
        /// </summary>
        /// <param name="orgId"> org id </param>
        /// <returns> device Profiles </returns>
        [HttpGet]
        [Authorization(authLevel: AuthLevel.Device)]
        [Route("{version:apiVersion}/{orgId}/devices-profiles")]
        public object Get(string orgId)
        {
            LogEntry entry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetDeviceIdByToken(orgId, Request), AuthLevel.Device);
            // Unlike DeviceConfigurationsController, a missing Token header does not return
            // BadHeader here; token stays null and is passed on to the service calls.
            string token = null;
            if (Request.Headers.Contains("Token"))
            {
                token = Request.Headers.GetValues("Token").First();
            }

            try
            {
                var hubsProfilesService = new HubsProfilesService(_dataAccess);
                string machineName = hubsProfilesService.GetMachineNameFromToken(orgId, token, out int hubEntityType);
                var hubConfigurations = hubsProfilesService.GetModulePropertiesByOrgUnitFromMachineName(orgId, machineName, hubEntityType);                
                // A count of zero means the org-unit lookup found nothing; only then is the
                // long-token lookup tried, so an org-unit match always takes precedence.
                if (hubConfigurations.Count <= 0)
                {
                    hubConfigurations = hubsProfilesService.GetModulePropertiesByLongToken(orgId, token);
                }
                // Check-in is updated only for on-prem hubs and only after the lookups above have
                // succeeded; an exception thrown earlier skips it.
                if (hubEntityType == (int)HubType.OnPremHub)
                {
                    var deviceService = new DevicesService(_dataAccess);
                    deviceService.UpdateLastCheckIn(orgId, token); 
                }

                return ResponseHelper.CreateSuccessfulResponse(Request, hubConfigurations);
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
