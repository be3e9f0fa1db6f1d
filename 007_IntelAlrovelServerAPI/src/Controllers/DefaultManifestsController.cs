/*
 * Exposes two HTTP endpoints for module manifests: a POST that installs the raw request body as
 * the manifest named "default", and a GET that returns a module's stored package as BSON. Both
 * follow the same pattern. A log entry with a fresh secure id is opened before the work. An
 * ApiException maps to its own error code and any other exception maps to ServerError. The finally
 * block writes the transaction log whether the call succeeded or not. The constructor sets up the
 * data access object, the logger and the logged-in-entity service once per controller instance.
 */
using System;
using System.Dynamic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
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
    public class DefaultManifestsController : ApiController
    {
        /// <summary>
        /// Used by the manifest service in Post and by the logged-in-entity lookups; GetPackage
        /// calls a static service method instead.
        /// </summary>
        private readonly DA.IDataAccess _dataAccess;
        private readonly ILog _logger;
        private readonly LoggedInEntityService _loggedinEntity;

        public DefaultManifestsController()
        {
            _dataAccess = DataAccessProvider.GetDataAccess();
            _logger = OnPremLog.Instance;
            _loggedinEntity = new LoggedInEntityService(_dataAccess);
        }

        [HttpPost]
        [Route("{version:apiVersion}/default-manifests")]
        [Authorization(AuthLevel.APIKey)]
        public async Task<HttpResponseMessage> Post()
        {
            // Created before the try so that the catch blocks and the finally block can use its
            // id.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), "",
                _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.DirectoryAndDirect);

            // Used only to tag the debug success message; it is neither returned nor passed to the
            // service.
            Guid transactionId = Guid.NewGuid();
            try
            {
                bool skipApproval = true;
                var ms = new ManifestsService(_dataAccess);

                var data = await Request.Content.ReadAsByteArrayAsync();

                // A missing or empty body is rejected with InvalidInputFormat before the service
                // is called; the finally block still logs the transaction.
                if (data == null || data.Length == 0)
                {
                    return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InvalidInputFormat, false);
                }

                // Installs under the fixed name "default" with approval skipped.
                var result = ms.InstallManifest("default", data, skipApproval, true);

                Log.Instance.LogMessage(LogLevel.Debug, "DefaultManifestsController",
                    $"Successfull transaction posting default manifest. Transaction ID {transactionId}.");

                dynamic response = new ExpandoObject();
                // Only the first returned entry's ModuleId is reported; an empty result list
                // throws here and falls into the general catch, which yields ServerError.
                response.ModuleId = result[0].ModuleId;
                response.Message = "Success";

                return ResponseHelper.CreateSuccessfulResponse(Request, response);
            }
            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error, false);
            }
            catch (Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.ServerError, false);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext);
            }
        }

        /// <summary>
        /// A module's package (BSON) at the module's manifest URL, for the devices' installs; code 903 when the server
        /// holds none.
        /// </summary>
        [HttpGet]
        [Route("{version:apiVersion}/{orgId}/manifests/{moduleId}")]
        [Authorization(AuthLevel.Device)]
        public HttpResponseMessage GetPackage(string orgId, string moduleId)
        {
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetDeviceIdByToken(orgId, Request), AuthLevel.Device);
            try
            {
                var response = Request.CreateResponse(HttpStatusCode.OK);
                // The package bytes are sent as they are, with the content type set to BSON;
                // service errors are mapped by the catch blocks below.
                response.Content = new ByteArrayContent(ManifestsService.GetPackage(moduleId));
                response.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/bson");
                return response;
            }
            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error, false);
            }
            catch (Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.ServerError, false);
            }
            finally
            {
                // Passing moduleId makes the transaction log record which package was requested.
                _logger.LogTrans(logEntry, Request, RequestContext, moduleId);
            }
        }

        public void Options()
        {
        }
    }
}
