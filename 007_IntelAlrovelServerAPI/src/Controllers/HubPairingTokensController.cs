/*
 * An ASP.NET Web API controller for pairing hubs with an organization by code. A hub polls
 * ShortCodePut with the short code it displays, an administrator submits that code through Post,
 * and the hub then reads its long token's status through Get. OtpPut hands a case-insensitive copy
 * of the body to an automated pairing service. Each action creates a log entry first, turns
 * ApiException into its own error and any other exception into ApiError.Internal, and writes the
 * transaction log in finally.
 */
using System;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Description;
using Microsoft.Web.Http;
using System.Collections.Generic;
using System.Web;
using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.AuthFilters;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Providers;
using Intel.Alrovel.Server.BL.Models.BLConstants;
using Intel.Alrovel.Server.BL.Models.BLConstants.APIConstants;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;
using Intel.Alrovel.Server.LogManager;

namespace Intel.Alrovel.Server.API.Controllers
{
    [ApiVersion(ApiVersionValues.VERSION_1_0_STRING)]
    public class HubPairingTokensController : ApiController
    {
        /// <summary>
        /// Shared by the org-id checks and by every service instance that an action creates.
        /// </summary>
        private readonly IDataAccess _dataAccess;
        private readonly ILog _logger;
        /// <summary>
        /// Resolves the user name recorded in each log entry, using the data access created just
        /// before it.
        /// </summary>
        private readonly LoggedInEntityService _loggedinEntity;
        public HubPairingTokensController()
        {
            _dataAccess = DataAccessProvider.GetDataAccess();
            _logger = OnPremLog.Instance;
            _loggedinEntity = new LoggedInEntityService(_dataAccess);
        }

        /// <summary>
        /// Verifies user token with the database
        /// </summary>    
        /// <param name="pairInfo"> code </param>
        /// <returns> Verifies user token with the database </returns>
        [ResponseType(typeof(ResponseModel))]
        [HttpPost]
        [Authorization(authLevel: AuthLevel.Admin, modules: APIConstants.Roles.DevicePairingManagement, permissionLevel: PermLevel.Write)]
        [Route("{version:apiVersion}/{orgId}/hub-pairing-tokens")]
        public object Post(string orgId, [FromBody] VerifyHubModel pairInfo)
        {
            // The fresh secure GUID becomes entry.id, which links any exception logged in the
            // catch blocks to the transaction log written in finally.
            LogEntry entry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request,RequestContext), AuthLevel.Admin);
            try
            {
                // A missing body leaves pairInfo null, so this throws a NullReferenceException,
                // which the general catch turns into ApiError.Internal.
                string pairingToken = pairInfo.ShortPairingToken;

                // The org id is checked only for presence here and against the database on the
                // next check.
                if (string.IsNullOrEmpty(orgId) || string.IsNullOrEmpty(pairingToken))
                {
                    throw new ApiException(ApiError.MissingParameter);
                }

                if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
                {
                    throw new ApiException(ApiError.WrongOrgId);
                }

                // Spaces are removed before the pattern test, so "123 456" is tested as "123456",
                // while an all-space token becomes empty and is rejected below.
                pairingToken = pairingToken.Replace(" ", string.Empty);

                //validates if code is number and proper length
                if (string.IsNullOrWhiteSpace(pairingToken) || !BLConstants.HelpersConstants.ShortCodeRegex.IsMatch(pairingToken))
                {
                    throw new ApiException(ApiError.DevicePairingTokenInvalid);
                }
                            
                // The service is built only after every input check passes, so rejected requests
                // never reach it.
                var hubPairingTokensService = new HubPairingTokensService(_dataAccess, SecureIdentifier.Instance);
                VerifiedHubModel pairingResult = hubPairingTokensService.VerifyShortCode(orgId, pairingToken);

                // A code that verifies without pairing the hub gets a false response carrying
                // ApiError.Internal rather than an ApiException error.
                return pairingResult.IsPaired ? ResponseHelper.CreateResponseWithMessage(Request, ApiError.DevicePairingSuccessful, true)
                    : ResponseHelper.CreateResponseWithMessage(Request, ApiError.Internal, false);
            }
            catch (ApiException exception)
            {
                _logger.LogException(entry.id, LogLevel.Error, exception);
                return ResponseHelper.CreateResponseWithMessage(Request, exception.Error, false);
            }
            catch (Exception exception)
            {
                _logger.LogException(entry.id, LogLevel.Error, exception);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.Internal, false);
            }
            finally
            {
                // The finally block runs on success and on both catch paths, so every request
                // writes a transaction log with its request body.
                _logger.LogTrans(entry, Request, RequestContext, pairInfo);
            }
        }

        [HttpPut]
        [Route("{version:apiVersion}/{orgId}/hub-pairing-tokens/otp")]
        [Authorization(authLevel: AuthLevel.Anonymous)]
        public object OtpPut(string orgId, [FromBody] Dictionary<string, string> body)
        {
            LogEntry entry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Admin);

            try
            {
                var pairingService = new AutomatedPairingService(_dataAccess);
                // The copy ignores key case, so the pairing service finds "OrgId" and "orgid"
                // alike; a null body throws ArgumentNullException here and comes back as
                // ApiError.Internal.
                var bodyMap = new Dictionary<string, string>(body, StringComparer.OrdinalIgnoreCase);
                var responseData = pairingService.AutomatedHubPairing(orgId, bodyMap);

                return ResponseHelper.CreateSuccessfulResponse(Request, responseData);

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
                _logger.LogTrans(entry, Request, RequestContext, body);
            }
        }

        /// <summary>
        /// The hub's poll with the short code it shows (body "shortCode", "fqdn", "friendlyName"): tokenStatus
        /// "Inactive" until an administrator has entered the code, then "Active" with the hub's longToken.
        /// </summary>
        [HttpPut]
        [Route("{version:apiVersion}/{orgId}/hub-pairing-tokens/short-code")]
        [Authorization(authLevel: AuthLevel.Anonymous)]
        public object ShortCodePut(string orgId, [FromBody] Dictionary<string, string> body)
        {
            LogEntry entry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Anonymous);

            try
            {
                // A null body becomes an empty map, so a missing body fails the parameter check
                // with MissingParameter instead of an internal error.
                var bodyMap = new Dictionary<string, string>(body ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
                // Keys match regardless of case, and an absent key leaves its variable null, which
                // the check below treats like blank.
                bodyMap.TryGetValue("shortCode", out var shortCode);
                bodyMap.TryGetValue("fqdn", out var fqdn);
                bodyMap.TryGetValue("friendlyName", out var friendlyName);
                // Presence is checked before the org id, so a request missing shortCode or fqdn is
                // rejected without a database lookup; friendlyName stays optional.
                if (string.IsNullOrWhiteSpace(shortCode) || string.IsNullOrWhiteSpace(fqdn))
                {
                    throw new ApiException(ApiError.MissingParameter);
                }

                if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
                {
                    throw new ApiException(ApiError.WrongOrgId);
                }

                // Spaces are removed only for this pattern test; the code is passed on to
                // CollectShortCode as the hub sent it.
                if (!BLConstants.HelpersConstants.ShortCodeRegex.IsMatch(shortCode.Replace(" ", string.Empty)))
                {
                    throw new ApiException(ApiError.DevicePairingTokenInvalid);
                }

                var hubPairingTokensService = new HubPairingTokensService(_dataAccess, SecureIdentifier.Instance);
                // A blank friendlyName falls back to fqdn, so a body with only shortCode and fqdn
                // stores the fqdn as the friendly name.
                return ResponseHelper.CreateSuccessfulResponse(Request, hubPairingTokensService.CollectShortCode(orgId, shortCode, fqdn, string.IsNullOrWhiteSpace(friendlyName) ? fqdn : friendlyName));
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
                _logger.LogTrans(entry, Request, RequestContext, body);
            }
        }

        /// <summary>
        /// The status of a hub's long token: tokenStatus "Active", "Inactive" or "Disabled".
        /// </summary>
        [HttpGet]
        [Route("{version:apiVersion}/{orgId}/hub-pairing-tokens/{longToken}")]
        [Authorization(authLevel: AuthLevel.Anonymous)]
        public object Get(string orgId, string longToken)
        {
            LogEntry entry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Anonymous);

            try
            {
                // Only the org id is checked here; longToken comes from the route and goes to the
                // service unchanged.
                if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
                {
                    throw new ApiException(ApiError.WrongOrgId);
                }

                var hubPairingTokensService = new HubPairingTokensService(_dataAccess, SecureIdentifier.Instance);
                return ResponseHelper.CreateSuccessfulResponse(Request, hubPairingTokensService.GetTokenStatus(orgId, longToken));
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
                // A GET has no body, so an empty string is logged in its place.
                _logger.LogTrans(entry, Request, RequestContext, "");
            }
        }
    }
}
