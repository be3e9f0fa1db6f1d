/*
 * Exposes HTTP endpoints to list, read, create, update and delete organizations and to start a
 * free trial, handing each piece of work to an OrgOnPremService. The constructor picks SQL Server
 * or MySQL data access from the provider name of the "DBConnection" connection string, then passes
 * that one object to the org, auth, validation and logged-in-user services. Every action follows
 * the same shape: it opens a log entry with a new secure id and the caller's user name, calls the
 * service and wraps the result with ResponseHelper. An ApiException maps to its own error code and
 * any other exception maps to INTERNAL_SERVER_ERROR; both are logged against the entry id, and a
 * finally block writes the transaction log. All actions require a mobile token, and the single-org
 * routes and the free trial also need OrganizationManagement permission: View for reading, Full
 * for changes.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.AuthFilters;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.API.Controllers
{
    /// <summary>
    /// OrgsController
    /// </summary>
    public class OrgsController : ApiController
    {
        /// <summary>
        /// One data-access object, built in the constructor and passed to every service the
        /// controller creates, including the per-request RoleServices in CreateOrg.
        /// </summary>
        private readonly IDataAccess _dataAccess;
        /// <summary>
        /// Taken from OnPremLog.Instance; each action opens an entry with SetEntry and closes it
        /// with LogTrans.
        /// </summary>
        private readonly ILog _logger = OnPremLog.Instance;
        /// <summary>
        /// Resolves the caller's user name from the request so it can be written into log entries.
        /// </summary>
        private readonly LoggedInEntityService _loggedInEntity;
        private readonly OrgsService _orgsService;

        /// <summary>
        /// Initializes a new instance of the <see cref="OrgsController"/> class.
        /// </summary>
        public OrgsController()
        {
            // instant Connection
            var connectionString = ConfigurationManager.ConnectionStrings["DBConnection"];
            // Chooses the data-access implementation from the connection string's ProviderName:
            // System.Data.SqlClient gives SqlDataAccess and MySql.Data.MySqlClient gives
            // MySqlDataAccess.
            switch (connectionString.ProviderName)
            {
                case "System.Data.SqlClient":
                    _dataAccess = new SqlDataAccess(connectionString.ConnectionString);
                    break;

                case "MySql.Data.MySqlClient":
                    _dataAccess = new MySqlDataAccess(connectionString.ConnectionString);
                    break;
            }

            // instant BL Services
            _orgsService = new OrgOnPremService(_dataAccess, new AuthService(_dataAccess), new FormValidationService(_dataAccess));
            // Built on the same data access as the org service, so user-name lookups for logging
            // and org operations read the same database.
            _loggedInEntity = new LoggedInEntityService(_dataAccess);
        }

        /// <summary>
        /// Gets the paginated orgs.
        /// </summary>
        /// <returns>Http response</returns>
        [HttpGet]
        [HttpOptions]
        [Authorization(AuthLevel.MobileToken)]
        [Route("{version:apiVersion}/orgs")]
        public async Task<object> GetOrgsAsync(
            [FromUri] string sort = null,
            [FromUri] bool? ascend = null,
            [FromUri] string query = null,
            [FromUri] int? page = null,
            [FromUri] int? limit = null)
        {
            // Runs before the try block, so a failure while resolving the user name is not turned
            // into an error response by the handlers below. LogException keys its records by this
            // entry's id.
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), "", _loggedInEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.MobileToken);
            try
            {
                // The caller's identity is the first value of the identity header. If the header
                // is absent, GetValues throws and the general catch answers INTERNAL_SERVER_ERROR.
                var identity = Request.Headers.GetValues("identity").First();
                // The optional sorting, filtering and paging arguments are passed through as
                // given, nulls included, so any defaults are up to the service.
                var orgList = await _orgsService.GetOrgsAsync(identity, sort, ascend, query, page, limit);
                return ResponseHelper.CreateSuccessfulResponse(Request, orgList);
            }
            catch (ApiException e)
            {
                // An ApiException carries its own error code, and that code is sent back to the
                // client unchanged.
                _logger.LogException(logEntry.id, LogLevel.ERROR, e);
                return ResponseHelper.CreateResponseWithMessage(Request, e.Error);
            }
            catch (Exception e)
            {
                _logger.LogException(logEntry.id, LogLevel.ERROR, e);
                // Any other exception is logged in full, but the client only receives a generic
                // INTERNAL_SERVER_ERROR.
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.INTERNAL_SERVER_ERROR);
            }
            finally
            {
                // Runs on success and on both error paths, so every request gets exactly one
                // transaction record. The last argument is the logged payload, which is empty
                // here.
                _logger.LogTrans(logEntry, Request, RequestContext, "");
            }
        }

        /// <summary>
        /// Get an organization
        /// </summary>
        /// <param name="id">organization id</param>
        /// <returns></returns>
        [HttpGet]
        [HttpOptions]
        [Authorization(AuthLevel.MobileToken, "OrganizationManagement", PermLevel.View)]
        [Route("{version:apiVersion}/orgs/{id}")]
        public async Task<object> GetOrg(string id)
        {
            // Here the user name is fetched asynchronously and awaited, unlike the other actions.
            // As in the others, this happens outside the try block.
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), "", await _loggedInEntity.GetLoggedInUserNameAsync(Request, RequestContext), AuthLevel.NoAuth);
            try
            {
                var org = await _orgsService.GetOrgAsync(id);
                return ResponseHelper.CreateSuccessfulResponse(Request, org);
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
                // Read and delete requests log the org id as their payload.
                _logger.LogTrans(logEntry, Request, RequestContext, id);
            }
        }

        /// <summary>
        /// Create an organization
        /// </summary>
        /// <param name="body">name, address, postalCode, country, email, billingcontact, etc.</param>
        /// <returns></returns>
        [HttpPost]
        [Authorization(AuthLevel.MobileToken)]
        [Route("{version:apiVersion}/orgs")]
        public object CreateOrg([FromBody] Dictionary<string, string> body)
        {
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), "", _loggedInEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.NoAuth);
            try
            {
                // The request headers are flattened into a dictionary from each header name to its
                // values. They go to the service together with a new RoleServices on the same data
                // access, and the new org's id comes back as an object with a single id property.
                var orgId = _orgsService.CreateOrg(body, Request.Headers.ToDictionary(a => a.Key, a => a.Value), new RoleServices(_dataAccess));
                return ResponseHelper.CreateSuccessfulResponse(Request, new { id = orgId });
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
                // The whole body dictionary is logged as the payload, whether or not the org was
                // created.
                _logger.LogTrans(logEntry, Request, RequestContext, body);
            }
        }

        /// <summary>
        /// Modify an organization
        /// </summary>
        /// <param name="id">organization id</param>
        /// <param name="body">name, address, postalCode, country, email, billingcontact, etc.</param>
        /// <returns></returns>
        [HttpPut]
        [Authorization(AuthLevel.MobileToken, "OrganizationManagement", PermLevel.Full)]
        [Route("{version:apiVersion}/orgs/{id}")]
        public object UpdateOrg(string id, [FromBody] Dictionary<string, string> body)
        {
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), "", _loggedInEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.NoAuth);
            try
            {
                // The service reports success as a boolean. True gives an OK response with the
                // success flag set.
                if (_orgsService.UpdateOrg(id, body))
                {
                    return ResponseHelper.CreateResponseWithMessage(Request, ApiError.OK, true);
                }

                // A false result is thrown as an ApiException so that it takes the handler below:
                // it is logged, then returned as ORG_UPDATE_FAILED.
                throw new ApiException(ApiError.ORG_UPDATE_FAILED);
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
                _logger.LogTrans(logEntry, Request, RequestContext, body);
            }
        }

        /// <summary>
        /// Delete an organization
        /// </summary>
        /// <param name="id">organization id</param>
        /// <returns></returns>
        [HttpDelete]
        [Authorization(AuthLevel.MobileToken, "OrganizationManagement", PermLevel.Full)]
        [Route("{version:apiVersion}/orgs/{id}")]
        public object DeleteOrg(string id)
        {
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), "", _loggedInEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.NoAuth);
            try
            {
                if (_orgsService.DeleteOrg(id))
                {
                    return ResponseHelper.CreateResponseWithMessage(Request, ApiError.OK, true);
                }

                // A false result from DeleteOrg is reported as ORG_NOT_FOUND, going through the
                // same throw-and-catch path as UpdateOrg.
                throw new ApiException(ApiError.ORG_NOT_FOUND);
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
                _logger.LogTrans(logEntry, Request, RequestContext, id);
            }
        }

        /// <summary>
        /// Start the free trial
        /// </summary>
        /// <param name="id"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        [HttpPost]
        [Authorization(AuthLevel.MobileToken, "OrganizationManagement", PermLevel.Full)]
        [Route("{version:apiVersion}/orgs/{id}/freetrial")]
        public async Task<object> StartFreeTrial([FromUri]string id, [FromBody]FreeTrialCustomerInfo body)
        {
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), "", _loggedInEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.NoAuth);
            try
            {
                // The parameterless SmtpClient takes its settings from the application's mail
                // configuration. It is disposed as soon as the awaited call returns, so any email
                // sending has to finish inside StartFreeTrialAsync.
                using (var smtpClient = new System.Net.Mail.SmtpClient())
                {
                    var emailService = new EmailService(smtpClient);
                    await _orgsService.StartFreeTrialAsync(id, body, emailService);
                }

                // Reached only when StartFreeTrialAsync completes without throwing, since there is
                // no boolean result to check.
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.OK, true);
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
                // Logs the FreeTrialCustomerInfo body as the payload.
                _logger.LogTrans(logEntry, Request, RequestContext, body);
            }
        }
    }
}
