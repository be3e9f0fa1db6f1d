/*
 * Returns, without authentication, the landing URI for an organization, which LandingService
 * builds from the org id and the scheme, host and port the request arrived on. Failures are
 * reported through ResponseHelper with the ApiException code or ApiError.Internal, and every call
 * is logged with an empty user name.
 */
using System;
using System.Net.Http;
using System.Web.Http;
using Microsoft.Web.Http;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.Providers;
using Intel.Alrovel.Server.BL.AuthFilters;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.Model;
using Intel.Alrovel.Server.LogManager;

namespace Intel.Alrovel.Server.API.Controllers
{
    /// <summary>
    /// Returns the landing URI
    /// </summary>
    [ApiVersion(ApiVersionValues.VERSION_1_0_STRING)]
    public class LandingController : ApiController
    {
        private readonly IDataAccess _dataAccess;
        /// <summary>
        /// Created once per controller instance, with a FormValidationService over the same data
        /// access.
        /// </summary>
        private readonly LandingService _landingService;
        private readonly ILog _logger;

        public LandingController()
        {
            _dataAccess = DataAccessProvider.GetDataAccess();
            _landingService = new LandingService(_dataAccess, new FormValidationService(_dataAccess));
            _logger = OnPremLog.Instance;
        }

        /// <summary>
        /// Returns landing URI
        /// </summary>
        /// <param name="orgId"> org id </param>
        /// <returns> landing URI </returns>
        [HttpGet]
        [HttpOptions]
        [Authorization(authLevel: AuthLevel.Anonymous)]
        [Route("{version:apiVersion}/{orgId}/landing/uri")]
        public object GetLandingUri(string orgId)
        {
            // The route is anonymous, so no user is resolved and the entry's user is empty;
            // OPTIONS requests get the same body as GET.
            LogEntry entry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, string.Empty, AuthLevel.Anonymous);
            try
            {
                string baseUrl = Request.RequestUri.GetLeftPart(UriPartial.Authority);
                string uri = string.Empty;

                uri = _landingService.GetLandingUri(baseUrl, orgId);

                return ResponseHelper.CreateSuccessfulResponse(Request, uri);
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
                _logger.LogTrans(entry, Request, RequestContext, string.Empty);
            }
        }
    }
}
