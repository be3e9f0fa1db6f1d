/*
 * Answers whether a client, identified by email, nonce and token, is valid within an organization,
 * for callers authorized at the ModuleList level. The request values are stripped of spaces and
 * checked for presence and a known orgId before ValidClientsService is asked. Its answer becomes
 * the success body. Errors map to ApiError codes, and a transaction log keyed by a new GUID
 * records the email.
 */
using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.AuthFilters;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Providers;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.Model;
using Microsoft.Web.Http;
using System;
using System.Data.SqlClient;
using System.Net.Http;
using System.Web.Http;

namespace Intel.Alrovel.Server.API.Controllers
{
    [ApiVersion("1.0")]
    public class ValidClientsController : ApiController
    {
        private readonly IDataAccess _dataAccess;
        private readonly ILog _logger;
        private readonly LoggedInEntityService _loggedinEntity;

        public ValidClientsController()
        {
            _dataAccess = DataAccessProvider.GetDataAccess();
            _logger = OnPremLog.Instance;
            _loggedinEntity = new LoggedInEntityService(_dataAccess);
        }

        [HttpGet]
        [Route("{version:apiVersion}/{orgId}/valid-clients")]
        [Authorization(AuthLevel.ModuleList)]
        public dynamic IsValidClient(string orgId, [FromUri]string email, [FromUri] string nonce, [FromUri] string token)
        {
            // The log entry names the caller by a device id looked up from the request and the
            // orgId as received, before spaces are removed.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetDeviceIdByToken(orgId, Request), AuthLevel.ModuleList);

            // Replace removes every space, inner ones included, so " ab c " becomes "abc", while
            // tabs and other whitespace stay. The ?. operator keeps a missing value null so the
            // next check rejects it.
            orgId = orgId?.Replace(" ", string.Empty);
            email = email?.Replace(" ", string.Empty);
            nonce = nonce?.Replace(" ", string.Empty);
            token = token?.Replace(" ", string.Empty);

            // This return and the orgId one below sit before the try, so neither reaches LogTrans.
            if (string.IsNullOrEmpty(orgId) || string.IsNullOrEmpty(email) || string.IsNullOrEmpty(nonce) || string.IsNullOrEmpty(token))
            {
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.NullOrEmptyFields, false);
            }

            if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
            {
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InvalidOrgId, false);
            }

            try
            {
                ValidClientsService curValidClientsService = new ValidClientsService(_dataAccess);

                return ResponseHelper.CreateSuccessfulResponse(Request, curValidClientsService.IsValidClient(orgId, email, nonce, token));
            }
            catch (ApiException curApiEx)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, curApiEx);
                return ResponseHelper.CreateResponseWithMessage(Request, curApiEx.Error, false);
            }
            catch (Exception curEx)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, curEx);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.SystemError, false);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, email);
            }
        }
    }
}
