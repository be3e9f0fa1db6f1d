/*
 * Provides the organization-scoped endpoints that create, list and delete one-time pairing tokens.
 * Each action hands the work to a new AutomatedPairingService built on the controller's shared
 * data access. Every action follows the same order: open a log entry, do the work inside try,
 * return an ApiException's own error code or InternalError for any other exception, and write the
 * transaction log in finally whatever the outcome. Delete adds its own input checks and a
 * per-token loop. The loop gathers one message for each failed token and turns them into an
 * overall result code.
 */
using System;
using System.Collections.Generic;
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
    /// Automated Pairing Controller
    /// </summary>
    [ApiVersion("1.0")]
    public class AutomatedPairingController : ApiController
    {
        /// <summary>
        /// Set once in the constructor and shared by every action of this controller instance; the
        /// services themselves are still created per call.
        /// </summary>
        private readonly DA.IDataAccess _dataAccess;
        private readonly ILog _logger;
        private readonly LoggedInEntityService _loggedinEntity;

        /// <summary>
        /// Automated Pairing Controller
        /// </summary>
        public AutomatedPairingController()
        {
            _dataAccess = DataAccessProvider.GetDataAccess();
            _logger = OnPremLog.Instance;
            _loggedinEntity = new LoggedInEntityService(_dataAccess);
        }


        /// <summary>
        /// POST api/v{version}/{orgId}/otp-pairing-tokens
        /// <para> Generate new One-Time Pairing tokens</para>
        /// </summary>
        /// <param name="orgId">Organization Id</param>
        /// <param name="body"> 
        /// <para>Example:</para>
        /// "amount": 3,
        /// "expireTimeInHours" :  "48"
        /// </param>
        /// <returns>
        /// 200 OK,
        /// 500 Internal server error
        /// </returns>
        [ResponseType(typeof(ResponseModel))]
        [HttpPost]
        [Route("{version:apiVersion}/{orgId}/otp-pairing-tokens")]
        [Authorization(AuthLevel.OrgLevel, "DevicePairingManagement", PermLevel.Write)]
        public object Post(string orgId, [FromBody]Dictionary<string, string> body)
        {
            // SetEntry runs before the try so that logEntry exists for both catch blocks and for
            // the finally; its id links the exception log lines to this request's transaction log.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.OrgLevel);

            try
            {
                AutomatedPairingService automatedPairingService = new AutomatedPairingService(_dataAccess);
                // The body is copied into a case-insensitive dictionary so the service reads
                // "Amount" and "amount" alike. A null body makes this copy throw
                // ArgumentNullException. Two keys that differ only in case make it throw
                // ArgumentException. Both end in the InternalError response below.
                Dictionary<string, string> resultData = automatedPairingService.GenerateOtpToken(orgId, new Dictionary<string, string>(body, StringComparer.OrdinalIgnoreCase));

                return ResponseHelper.CreateSuccessfulResponse(Request, resultData);
            }
            catch (ApiException ex)
            {
                // An ApiException carries its own ApiError, which is returned to the caller
                // unchanged, while the generic catch below reports any other failure only as
                // InternalError.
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
                // Runs after either return value has been built, and logs the body as received
                // rather than the case-insensitive copy.
                _logger.LogTrans(logEntry, Request, RequestContext, body);
            }
        }

        /// <summary>
        /// GET api/v{version}/{orgId}/otp-pairing-tokens
        /// <para> Get One-Time Pairing tokens</para>
        /// </summary>
        /// <param name="orgId">Organization Id</param>
        /// <returns>
        /// 200 OK,
        /// 500 Internal server error
        /// </returns>
        [ResponseType(typeof(ResponseModel))]
        [HttpGet]
        [Route("{version:apiVersion}/{orgId}/otp-pairing-tokens")]
        [Authorization(AuthLevel.OrgLevel, "DevicePairingManagement", PermLevel.Write)]
        public object Get(string orgId, [FromUri]string sort = null, [FromUri]bool? ascend = null, [FromUri] string query = null, [FromUri] int? page = null, [FromUri] int? limit = null)
        {
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.OrgLevel);

            try
            {
                AutomatedPairingService automatedPairingService = new AutomatedPairingService(_dataAccess);
                // sort, ascend, query, page and limit pass through unchanged, nulls included.
                DA.PaginatedData<OtpTokenModel> resultData = automatedPairingService.GetOtpTokens(orgId, sort, ascend, query, page, limit);

                return ResponseHelper.CreateSuccessfulResponse(Request, resultData);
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
                _logger.LogTrans(logEntry, Request, RequestContext, string.Empty);
            }
        }

        /// <summary>
        /// DELETE api/v{version}/{orgId}/otp-pairing-tokens
        /// <para> Delete One-Time Pairing tokens</para>
        /// </summary>
        /// <param name="orgId">Organization Id</param>
        /// <returns>
        /// 200 OK,
        /// 401 Failed to delete all.
        /// 500 Internal server error
        /// </returns>
        [ResponseType(typeof(ResponseModel))]
        [HttpDelete]
        [Route("{version:apiVersion}/{orgId}/otp-pairing-tokens")]
        [Authorization(AuthLevel.OrgLevel, "DevicePairingManagement", PermLevel.Write)]
        public object Delete(string orgId, [FromBody]List<OtpTokenModel> otpTokens)
        {
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.OrgLevel);

            try
            {
                // Rejects an empty org id or a missing or empty list before any database work, so
                // an empty list can never produce the all-deleted OK result.
                if (string.IsNullOrWhiteSpace(orgId) || otpTokens == null || otpTokens.Count <= 0)
                {
                    throw new ApiException(ApiError.InvalidInput);
                }

                // An unknown org stops the whole request with InvalidOrgId before any token is
                // touched.
                if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
                {
                    throw new ApiException(ApiError.InvalidOrgId);
                }

                List<MessageModel> messages = new List<MessageModel>();
                AutomatedPairingService srvc = new AutomatedPairingService(_dataAccess);
                var resource = Globalization.Localization.ResourceManager;
                // Each token is deleted on its own. An ApiException for one token is recorded as a
                // message and the loop goes on. Any other exception leaves the loop, and the whole
                // request answers InternalError with no per-token messages.
                foreach (var oTModel in otpTokens)
                {
                    try
                    {
                        // A null entry in the list passes a null Otp to the service instead of
                        // throwing here.
                        var isDeleted = srvc.DeleteOtpToken(orgId, oTModel?.Otp);
                        if (!isDeleted)
                        {
                            // A false result becomes DeviceNotConfigured so the handler just below
                            // reports it like any other per-token failure.
                            throw new ApiException(ApiError.DeviceNotConfigured);
                        }
                    }
                    catch (ApiException ex)
                    {
                        // Id and ItemName both hold the OTP so the caller can match each failure
                        // to the token it sent. The text is looked up in the localization
                        // resources by the error's enum name.
                        messages.Add(new MessageModel
                        {
                            Result = ex.Error,
                            Id = oTModel?.Otp,
                            ItemName = oTModel?.Otp,
                            Message = resource.GetString(ex.Error.ToString())
                        });
                    }
                }

                var hasSuccess = false;
                // No messages means no token failed, so a single OK message is added and the
                // response is marked successful.
                if (messages.Count <= 0)
                {
                    messages.Add(new MessageModel
                    {
                        Result = ApiError.OK,
                        Message = resource.GetString(ApiError.OK.ToString())
                    });
                    hasSuccess = true;
                }

                // Example: with 3 tokens sent, 3 failures give DeleteFailedAll, 1 failure gives
                // DeleteFailedSome, and none gives OK. Entries are counted as sent, so a token
                // listed twice counts twice. hasSuccess stays false on a partial failure.
                var apiError = hasSuccess ? ApiError.OK : messages.Count == otpTokens.Count ? ApiError.DeleteFailedAll : ApiError.DeleteFailedSome;

                return ResponseHelper.CreateMultipleMessageResponse(Request, apiError, messages, hasSuccess);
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
                // Logs the list as received in every outcome, including when validation threw.
                _logger.LogTrans(logEntry, Request, RequestContext, otpTokens);
            }
        }
    }
}
