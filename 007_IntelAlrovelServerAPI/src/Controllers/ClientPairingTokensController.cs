/*
 * Exposes unauthenticated HTTP endpoints through which a client checks, requests and redeems
 * pairing tokens for an organization, and completes one-time pairing. Every action follows the
 * same path: it opens a log entry keyed by a fresh secure GUID, builds the business service it
 * needs over the shared data access object, hands that service the org id and request data, and
 * wraps the result with ResponseHelper. An ApiException becomes its own error response, and any
 * other exception becomes InternalError. The finally block always records the transaction, with
 * the token or the body as the request data.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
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
    /// <summary>
    /// Client Pairing Tokens Controller
    /// </summary>
    [ApiVersion("1.0")]
    public class ClientPairingTokensController : ApiController
    {
        /// <summary>
        /// The one data access object given to every service and to the logged-in entity service,
        /// so all work in a request uses the same source.
        /// </summary>
        private readonly DA.IDataAccess _dataAccess;
        private readonly ILog _logger;
        /// <summary>
        /// Used here only to read the caller's user name for each log entry.
        /// </summary>
        private readonly LoggedInEntityService _loggedinEntity;

        /// <summary>
        /// ClientPairingTokens Controller 
        /// </summary>
        public ClientPairingTokensController()
        {
            _dataAccess = DataAccessProvider.GetDataAccess();
            // Shared logger; SetEntry, LogException and LogTrans must all receive the same
            // LogEntry or id within one request so its records line up.
            _logger = OnPremLog.Instance;
            _loggedinEntity = new LoggedInEntityService(_dataAccess);
        }

        /// <summary>
        /// GET api/v{version}/{orgId}/client-pairing-tokens/{authorizationToken}
        /// <para>Called by client to retrieve token pair status. </para>
        /// </summary>
        /// <param name="orgId">Organization Id</param>
        /// <param name="authorizationToken">
        /// <para>Example:</para>
        /// A4gjnard_LjHbxPESwmGFT9obn2S0uPqP9xgJ6XhOw
        /// </param>
        /// <returns>
        /// 200 OK
        /// 401 Organization Id is invalid
        /// 500 Internal server error
        /// </returns>
        [ResponseType(typeof(ResponseModel))]
        [HttpGet]
        [Route("{version:apiVersion}/{orgId}/client-pairing-tokens/{authorizationToken}")]
        [Authorization(AuthLevel.None)]
        public object Get([FromUri]string orgId, [FromUri]string authorizationToken)
        {
            // The entry's id ties this call's exception log to its final transaction log. It is
            // created before the try so that both the catch and finally blocks can reach it.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.None);

            try
            {
                // FormValidationService gets the same data access object as the pairing service it
                // validates for.
                ClientPairingTokensService clientPairingTokenService = new ClientPairingTokensService(_dataAccess, new FormValidationService(_dataAccess));
                // The returned string map goes back to the client unchanged as the success
                // payload.
                Dictionary<string, string> response = clientPairingTokenService.GetTokenStatus(orgId, authorizationToken);
                
                return ResponseHelper.CreateSuccessfulResponse(Request, response);
            }
            catch (ApiException ex)
            {
                // This catch must stay above the general Exception catch, because C# rejects a
                // general catch placed before a more specific one. The order also lets known API
                // errors keep their own code.
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error, false);
            }
            catch (Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                // Unknown failures send only InternalError to the client; the exception detail
                // goes to the log line above.
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalError, false);
            }
            finally
            {
                // Runs on success and on every failure, after the return value is built. The path
                // token is recorded as this request's data.
                _logger.LogTrans(logEntry, Request, RequestContext, authorizationToken);
            }
        }

        /// <summary>
        /// POST api/v{version}/{orgId}/client-pairing-tokens
        /// <para>Called by client to request a token pair</para>
        /// </summary>
        /// <param name="orgId">Organization Id</param>
        /// <param name="body">
        ///  <para>Example:</para>
        ///  {
        ///    "expireTimeInMinutes":"5"
        ///}
        ///</param>
        /// <returns>
        /// 200 OK,
        /// 400 Invalid Input,
        /// 401 Failed to generate new token. Please retry.
        /// 500 Internal server error
        /// </returns>
        [HttpPost]
        [Route("{version:apiVersion}/{orgId}/client-pairing-tokens")]
        [Authorization(AuthLevel.None)]
        public object Post([FromUri]string orgId, [FromBody]Dictionary<string, string> body)
        {
            // Same per-request log entry pattern as Get, with AuthLevel.None since the route needs
            // no login.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.None);

            try
            {
                ClientPairingTokensService clientPairingTokenService = new ClientPairingTokensService(_dataAccess, new FormValidationService(_dataAccess));
                // The admin portal link is the org's AdminPortalPath server property, not the host name the caller sent.
                string portalUrl = new ServerPropertiesService(_dataAccess, new TelemetryHelper(_dataAccess)).GetServerProperty(orgId, "AdminPortalPath");
                // An SmtpClient built with no arguments takes host and port from the application's
                // mail settings. The email service wrapping it is passed into RequestTokenPair for
                // sending.
                var client = new SmtpClient();
                IEmailService emailService = new EmailService(client);
                // The body is copied into a case-insensitive dictionary, so "expireTimeInMinutes"
                // and "ExpireTimeInMinutes" find the same key. If no body arrives, body is null
                // and the copy constructor throws ArgumentNullException, which the general catch
                // turns into InternalError.
                Dictionary<string, string> response = clientPairingTokenService.RequestTokenPair(orgId, new Dictionary<string, string>(body, StringComparer.OrdinalIgnoreCase), portalUrl, emailService);
                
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
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalError, false);
            }
            finally
            {
                // Logs the body as received, not the case-insensitive copy passed to the service.
                _logger.LogTrans(logEntry, Request, RequestContext, body);
            }
        }

        /// <summary>
        /// PUT api/v{version}/{orgId}/client-pairing-tokens
        /// <para>Called by client to redeem/complete token code, token pair</para>
        /// </summary>
        /// <param name="orgId">Organization Id</param>
        /// <param name="body">
        ///  <para>Example:</para>
        /// {
        ///"authCode": "Wosr7w5jYk8e4w3mOF0OlPPlY9U-fr3ID_F1VFenIxkz",
        ///  "authToken": "mkd89u0qIcjfsaR-wgyMkjDdwfmt_5sP2vMMCY7kS64a"
        ///}
        ///</param>
        /// <returns>
        /// 200 OK
        /// 400 Incomplete request param
        /// 401 Organization Id is invalid, token pair is invalid or revoked
        /// 500 Internal server error
        /// </returns>
        [HttpPut]
        [Route("{version:apiVersion}/{orgId}/client-pairing-tokens")]
        [Authorization(AuthLevel.None)]
        public object Put([FromUri]string orgId, [FromBody]Dictionary<string, string> body)
        {
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.None);

            try
            {
                ClientPairingTokensService clientPairingTokenService = new ClientPairingTokensService(_dataAccess, new FormValidationService(_dataAccess));
                // The body goes to the service as bound, without the case-insensitive copy that
                // Post and OtpPut make, so key lookups follow the comparer of the dictionary the
                // model binder built.
                Device deviceProperties = clientPairingTokenService.ActivateAuthenticationToken(orgId, body);
                // A null device means the redemption produced no device. It is handled below as a
                // failure.
                if (deviceProperties != null)
                {
                    // On success only the fixed DeviceActivateOK message is returned; the device's
                    // properties are not sent back.
                    return ResponseHelper.CreateResponseWithMessage(Request, ApiError.DeviceActivateOK, true);
                }
                // Thrown inside the try, so the ApiException catch below logs it and returns
                // PairingTokenRedeemedFailure with the failure flag, the same way as errors raised
                // by the service.
                throw new ApiException(ApiError.PairingTokenRedeemedFailure);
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
                _logger.LogTrans(logEntry, Request, RequestContext, body);
            }
        }

        /// <summary>
        /// PUT api/v{version}/{orgId}/client-pairing-tokens/otp
        /// <para>Called by client to redeem/complete One-Time Pairing, token pair</para>
        /// </summary>
        /// <param name="orgId">Organization Id</param>
        /// <param name="body">
        ///  <para>Example:</para>        /// {
        /// "authCode": "PNYO9EH",
        ///  "oneTimePairingToken": "Mgck7w5x10kp4w3UOF0OlPPlY9U-fr3ID_F1VFenIxkz"
        ///}
        ///</param>
        /// <returns>
        /// 200 OK
        /// 400 Incomplete request param
        /// 401 Organization Id is invalid, token pair is invalid or revoked
        /// 500 Internal server error
        /// </returns>
        [HttpPut]
        [Route("{version:apiVersion}/{orgId}/client-pairing-tokens/otp")]
        [Authorization(AuthLevel.None)]
        public object OtpPut(string orgId, [FromBody]Dictionary<string, string> body)
        {
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.None);

            try
            {

                // One-time pairing uses AutomatedPairingService instead of
                // ClientPairingTokensService, and that service takes only the data access object.
                AutomatedPairingService automatedPairingService = new AutomatedPairingService(_dataAccess);
                // Uses the same case-insensitive copy as Post, so authCode and oneTimePairingToken
                // match whatever their letter case. A null body ends in InternalError the same
                // way.
                Dictionary<string, string> response = automatedPairingService.AutomatedClientPairing(orgId, new Dictionary<string, string>(body, StringComparer.OrdinalIgnoreCase));
                return ResponseHelper.CreateSuccessfulResponse(Request, response);
            }
            catch (ApiException ex)
            {
                // Known API errors from automated pairing keep their own error code in the
                // response.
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
                // Records the original body for this call under the same log entry id as any
                // exception logged above.
                _logger.LogTrans(logEntry, Request, RequestContext, body);
            }
        }
    }
}
