/*
 * Exposes the version 1.0 HTTP endpoints that check, list, delete, create and request moderators
 * of an organization, and turns each call into a ModeratorsService call. Every action follows the
 * same pattern: open a log entry with a fresh secure GUID, validate the input, build a new
 * ModeratorsService over the shared data access, and then map ApiException to its own error and
 * any other exception to ServerError. The finally block then writes the transaction record. The
 * access-request actions also share a per-email LimitModerationRequest object kept in
 * HttpRuntime.Cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;

using Intel.Alrovel.Server.Model;
using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.AuthFilters;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Providers;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.BL.Models;
using Intel.Alrovel.Server.BL.Utils;

using ILog = Intel.Alrovel.Server.LogManager.ILog;

namespace Intel.Alrovel.Server.API.Controllers
{
    /// <summary>
    /// The attribute versions every route, so each URL starts with the {version:apiVersion} segment
    /// and must carry 1.0.
    /// </summary>
    [Microsoft.Web.Http.ApiVersion("1.0")]
    public class ModeratorsController : ApiController
    {
        /// <summary>
        /// One data access object from the provider backs the auth, logged-in entity and validation
        /// services and every ModeratorsService this controller builds, so all of them work against
        /// the same store.
        /// </summary>
        private readonly IDataAccess _dataAccess;
        private readonly AuthService _authService;
        private readonly ILog _logger;
        /// <summary>
        /// Gives the identity written to each log entry: the device id behind the token on
        /// ClientOrMod routes, or the logged-in user name on ComponentToken routes.
        /// </summary>
        private readonly LoggedInEntityService _loggedinEntity;
        /// <summary>
        /// Passed into every ModeratorsService; the controller never calls it directly.
        /// </summary>
        private readonly IFormValidationService _validationService;

        /// <summary>
        /// Web API calls this parameterless constructor, so the dependencies come from the provider
        /// and the logger singleton rather than from injection.
        /// </summary>
        public ModeratorsController()
        {
            _dataAccess = DataAccessProvider.GetDataAccess();
            _authService = new AuthService(_dataAccess);
            _logger = OnPremLog.Instance;
            _loggedinEntity = new LoggedInEntityService(_dataAccess);
            _validationService = new FormValidationService(_dataAccess);
        }

        /// <summary>
        /// GET with email, nonce and token in the query string; all three are required and only
        /// orgId and email have their spaces removed.
        /// </summary>
        [HttpGet, Route("{version:apiVersion}/{orgId}/moderators"), Authorization(AuthLevel.ClientOrMod)]
        public HttpResponseMessage IsValidModerator(string orgId, [FromUri] string email, [FromUri] string nonce, [FromUri] string token)
        {
            // The entry is opened before any check, so its id exists for the exception logs and
            // for LogTrans in the finally block.
            var transactionId = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetDeviceIdByToken(orgId, Request), AuthLevel.ClientOrMod);

            // Removing every space turns an input of only spaces into an empty string, which the
            // next check then rejects.
            orgId = orgId?.Replace(" ", string.Empty);
            email = email?.Replace(" ", string.Empty);

            // These two early returns sit before the try, so the finally block's LogTrans does not
            // run for them.
            if (string.IsNullOrEmpty(orgId) || string.IsNullOrEmpty(email) || string.IsNullOrEmpty(nonce) || string.IsNullOrEmpty(token))
            {
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.CheckModeratorInputIsNullOrEmpty);
            }

            // Checks that the organization id is known, after the emptiness check has ruled out a
            // null id.
            if(!HelperMethods.ValidateOrgId(_dataAccess, orgId))
            {
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InvalidOrgID);
            }

            try
            {
                var manager = new ModeratorsService(_dataAccess, _validationService);
                // Only the email is set on the Moderator passed in; nonce and token go to the
                // service unchanged.
                var validateResponse = manager.IsValidModerator(orgId, new Moderator { Email = email }, nonce, token);

                return ResponseHelper.CreateSuccessfulResponse(Request, validateResponse);
            }
            catch (ApiException ex)
            {
                // An ApiException already carries the error to return, so the client gets that
                // error while the log keeps the full exception.
                _logger.LogException(transactionId.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(transactionId.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.ServerError);
            }
            finally
            {
                // Runs on success and on both catch paths, and adds the stripped email to the
                // transaction record.
                _logger.LogTrans(transactionId, Request, RequestContext, email);
            }
        }

        /// <summary>
        /// GET list that is passed sort, sort direction, text query, page and limit; any of them
        /// may be left out as null.
        /// </summary>
        [HttpGet, Route("{version:apiVersion}/{orgId}/moderators-list"), Authorization(AuthLevel.ComponentToken, "ModeratorManagement", PermLevel.Read)]
        public object GetAllModerators(string orgId, [FromUri] string sort = null, [FromUri] bool? ascend = null, [FromUri] string query = null, [FromUri] int? page = null, [FromUri] int? limit = null)
        {
            var transactionId = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.ComponentToken);
            try
            {
                var moderatorsService = new ModeratorsService(_dataAccess, _validationService);
                // Sorting, filtering and paging are left to the service; the controller only wraps
                // its result.
                var moderators = moderatorsService.GetModerators(orgId, sort, ascend, query, page, limit);

                return ResponseHelper.CreateSuccessfulResponse(Request, moderators);
            }
            catch (ApiException ex)
            {
                _logger.LogException(transactionId.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(transactionId.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.ServerError);
            }
            finally
            {
                _logger.LogTrans(transactionId, Request, RequestContext);
            }
        }

        /// <summary>
        /// DELETE whose body lists the moderators to remove; it needs Create permission on
        /// ModeratorManagement, not a separate delete level.
        /// </summary>
        [HttpDelete, Route("{version:apiVersion}/{orgId}/moderators"), Authorization(AuthLevel.ComponentToken, "ModeratorManagement", PermLevel.Create)]
        public object DeleteModerators(string orgId, [FromBody] List<Moderator> body)
        {
            var transactionId = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.ComponentToken);

            try
            {
                // Collects one message per moderator that failed, keyed by ModeratorId, so one bad
                // item does not stop the rest.
                var messages = new List<MessageModel>();
                var resources = Globalization.Localization.ResourceManager;
                var manager = new ModeratorsService(_dataAccess, _validationService);
                // A null body throws here, outside the per-item catch, and the request answers
                // ServerError.
                foreach (var moderator in body)
                {
                    try
                    {
                        manager.DeleteModerator(orgId, moderator);
                    }
                    catch (ApiException ex)
                    {
                        // Only ApiException is caught per item; any other exception leaves the
                        // loop and fails the whole request with ServerError.
                        messages.Add(new MessageModel { Result = ex.Error, Id = moderator.ModeratorId, ItemName = moderator.ModeratorId, Message = resources.GetString(ex.Error.ToString()) });
                    }
                }

                var success = false;
                // With no failures the list gets a single success message instead, so the response
                // always holds at least one message; an empty body ends here too.
                if (messages.Count <= 0)
                {
                    messages.Add(new MessageModel { Result = ApiError.Success, Message = resources.GetString(ApiError.Success.ToString()) });
                    success = true;
                }

                // Example: with 3 moderators, 0 failures give Success, 3 failures give NotFound
                // and 1 or 2 failures give MultipleStatus.
                var reason = success ? ApiError.Success : messages.Count == body.Count ? ApiError.NotFound : ApiError.MultipleStatus;
                return ResponseHelper.CreateMultipleMessageResponse(Request, reason, messages, success);
            }
            catch (ApiException ex)
            {
                _logger.LogException(transactionId.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(transactionId.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.ServerError);
            }
            finally
            {
                _logger.LogTrans(transactionId, Request, RequestContext);
            }
        }

        /// <summary>
        /// POST that a client or moderator uses to ask for moderator access for the email in the
        /// body.
        /// </summary>
        [HttpPost, Route("{version:apiVersion}/{orgId}/moderators/requests"), Authorization(AuthLevel.ClientOrMod)]
        public object RequestModeratorAccess(string orgId, [FromBody] ModeratorRequestModel request)
        {
            var transactionId = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetDeviceIdByToken(orgId, Request), AuthLevel.ClientOrMod);

            try
            {
                // Here the checks throw inside the try, so they are logged and LogTrans still
                // runs, unlike the early returns in IsValidModerator.
                if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
                {
                    throw new ApiException(ApiError.InvalidOrgID);
                }

                // Checks for a missing body as well as a blank email, through the null-conditional
                // access.
                if (string.IsNullOrWhiteSpace(request?.Email))
                {
                    throw new ApiException(ApiError.CheckModeratorInputIsNullOrEmpty);
                }

                // The email format is checked before the cache is touched, so an invalid address
                // never creates a cache entry.
                _authService.Validator.ValidateUserEmail(request.Email);

                // The counts are kept in the process's cache, which every host has (HttpContext.Current only an ASP.NET one).
                var requests = (LimitModerationRequest)HttpRuntime.Cache["LimitModerationRequest_" + request.Email] ?? new LimitModerationRequest();
                // A refused request answers MaximumModerationRequestsSendReached and does not
                // store the object again.
                if (requests.ReachedMaxRequestOrCompleteDay())
                {
                    return ResponseHelper.CreateResponseWithMessage(Request, ApiError.MaximumModerationRequestsSendReached);
                }
                // Storing the object back under the same key is what keeps it for the next request
                // with this email.
                HttpRuntime.Cache["LimitModerationRequest_" + request.Email] = requests;

                // The AdminPortalPath server property of the organization supplies the link passed
                // to the service with the request.
                var linkUrl = new ServerPropertiesService(_dataAccess, new TelemetryHelper(_dataAccess)).GetServerProperty(orgId, "AdminPortalPath");
                var manager = new ModeratorsService(_dataAccess, _validationService);
                // Called only after the limit check has passed and the object has been stored.
                manager.RequestModeratorAccess(orgId, request, linkUrl);

                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.Success, true);
            }
            catch (ApiException ex)
            {
                _logger.LogException(transactionId.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(transactionId.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.ServerError);
            }
            finally
            {
                _logger.LogTrans(transactionId, Request, RequestContext, request);
            }
        }

        /// <summary>
        /// POST that creates one moderator from the body; all other input checks are left to the
        /// service.
        /// </summary>
        [HttpPost, Route("{version:apiVersion}/{orgId}/moderators"), Authorization(AuthLevel.ComponentToken, "ModeratorManagement", PermLevel.Create)]
        public object CreateModerator(string orgId, [FromBody] ModeratorRequestModel request)
        {
            var transactionId = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.ComponentToken);

            try
            {
                // The null or empty test comes first, so the validator only gets a non-empty id.
                if (string.IsNullOrEmpty(orgId) || !_authService.Validator.ValidateOrgId(orgId))
                {
                    throw new ApiException(ApiError.InvalidOrgID);
                }

                var manager = new ModeratorsService(_dataAccess, _validationService);
                manager.CreateModerator(orgId, request);

                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.Success, true);
            }
            catch (ApiException ex)
            {
                _logger.LogException(transactionId.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(transactionId.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.ServerError);
            }
            finally
            {
                _logger.LogTrans(transactionId, Request, RequestContext, request);
            }
        }

        /// <summary>
        /// POST that creates many moderators from an uploaded CSV file instead of a JSON body.
        /// </summary>
        [HttpPost, Route("{version:apiVersion}/{orgId}/moderators-bulk"), Authorization(AuthLevel.ComponentToken, "ModeratorManagement", PermLevel.Create)]
        public object CreateModeratorBulk(string orgId)
        {
            var transactionId = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.ComponentToken);

            try
            {
                // the uploaded file is the part "UploadedFile" of the request's multipart content
                var uploadedFile = Request.Content.IsMimeMultipartContent() ? Request.Content.ReadAsMultipartAsync().Result.Contents.FirstOrDefault(c => c.Headers.ContentDisposition?.Name?.Trim('"') == "UploadedFile") : null;
                // A request that is not multipart, or has no part named UploadedFile, answers
                // CheckModeratorInputIsNullOrEmpty.
                if (uploadedFile == null)
                {
                    throw new ApiException(ApiError.CheckModeratorInputIsNullOrEmpty);
                }

                // Only the text/csv and application/vnd.ms-excel media types are accepted; a part
                // with no Content-Type header is rejected too.
                if (uploadedFile.Headers.ContentType?.MediaType != "text/csv" && uploadedFile.Headers.ContentType?.MediaType != "application/vnd.ms-excel")
                {
                    throw new ApiException(ApiError.InvalidContentFile);
                }

                string csvData;
                // The whole part is read into one string before parsing; Result blocks until the
                // stream is ready.
                using (var reader = new System.IO.StreamReader(uploadedFile.ReadAsStreamAsync().Result))
                {
                    csvData = reader.ReadToEnd();
                }

                // The organization is validated only after the file has been read, so a bad file
                // is reported before a bad id.
                if (string.IsNullOrEmpty(orgId) || !_authService.Validator.ValidateOrgId(orgId))
                {
                    throw new ApiException(ApiError.InvalidOrgID);
                }

                // Parses the rows into ModeratorCsv items; a null result or no rows answers
                // EmptyCsvFile.
                var model = CsvHelper.ReadCsv<ModeratorCsv>(csvData)?.ToList();
                if (model == null || !model.Any())
                {
                    throw new ApiException(ApiError.EmptyCsvFile);
                }

                var manager = new ModeratorsService(_dataAccess, _validationService);
                var messages = new List<MessageModel>();

                // The service fills the messages list for each row and returns true only when the
                // whole list succeeded.
                var success = manager.CreateModeratorFromList(orgId, model, messages);

                // Same rule as for deleting: with 4 rows and 4 messages the reason is NotFound,
                // with fewer it is MultipleStatus.
                return ResponseHelper.CreateMultipleMessageResponse(Request, success ? ApiError.Success : messages.Count == model.Count ? ApiError.NotFound : ApiError.MultipleStatus, messages, success);
            }
            catch (ApiException ex)
            {
                _logger.LogException(transactionId.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(transactionId.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.ServerError);
            }
            finally
            {
                _logger.LogTrans(transactionId, Request, RequestContext);
            }
        }

        /// <summary>
        /// Legacy access request with only the email from the body; it makes no org id or email
        /// format check here.
        /// </summary>
        [HttpPost, Route("{version:apiVersion}/{orgId}/moderators/requests/legacy"), Authorization(AuthLevel.ClientOrMod)]
        public object RequestModeratorAccessLegacy(string orgId, [FromBody] ModeratorRequestModel request)
        {
            var transactionId = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetDeviceIdByToken(orgId, Request), AuthLevel.ClientOrMod);

            // Worked out before the try, so the finally block can log it even when the request
            // fails.
            var email = request?.Email?.Replace(" ", string.Empty);

            try
            {
                // The cache key here uses the email as sent, with its spaces, while the service
                // gets the stripped email.
                var requests = (LimitModerationRequest)HttpRuntime.Cache["LimitModerationRequest_" + request?.Email] ?? new LimitModerationRequest();
                if (requests.ReachedMaxRequestOrCompleteDay())
                {
                    return ResponseHelper.CreateResponseWithMessage(Request, ApiError.MaximumModerationRequestsSendReached);
                }
                HttpRuntime.Cache["LimitModerationRequest_" + request?.Email] = requests;

                var manager = new ModeratorsService(_dataAccess, _validationService);
                // Calls the legacy service path with the org id and the stripped email only.
                manager.RequestModeratorAccessLegacy(orgId, email);

                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.Success, true);
            }
            catch (ApiException ex)
            {
                _logger.LogException(transactionId.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(transactionId.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.ServerError);
            }
            finally
            {
                _logger.LogTrans(transactionId, Request, RequestContext, email);
            }
        }

        /// <summary>
        /// Legacy bulk request for the moderators in the body; it needs Create permission on
        /// ModeratorManagement.
        /// </summary>
        [HttpPost, Route("{version:apiVersion}/{orgId}/moderators-bulk/requests/legacy"), Authorization(AuthLevel.ComponentToken, "ModeratorManagement", PermLevel.Create)]
        public object RequestModeratorBulkAccessLegacy(string orgId, [FromBody] List<Moderator> body)
        {
            var transactionId = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.ComponentToken);

            try
            {
                // The organization is checked once, before any moderator is handled.
                if (string.IsNullOrEmpty(orgId) || !_authService.Validator.ValidateOrgId(orgId))
                {
                    throw new ApiException(ApiError.InvalidOrgID);
                }

                var moderators = body;
                var manager = new ModeratorsService(_dataAccess, _validationService);
                var messages = new List<MessageModel>();
                var resources = Globalization.Localization.ResourceManager;
                foreach (var moderator in moderators)
                {
                    try
                    {
                        // A moderator with a null Email throws an exception other than
                        // ApiException, so the whole request answers ServerError.
                        var email = moderator.Email.Replace(" ", string.Empty);

                        // Each moderator has its own limit object, keyed by its stripped email.
                        var requests = (LimitModerationRequest)HttpRuntime.Cache["LimitModerationRequest_" + email] ?? new LimitModerationRequest();
                        if (requests.ReachedMaxRequestOrCompleteDay())
                        {
                            // Reaching the limit for one email returns at once, and the moderators
                            // after it in the list are not handled.
                            return ResponseHelper.CreateResponseWithMessage(Request, ApiError.MaximumModerationRequestsSendReached);
                        }
                        HttpRuntime.Cache["LimitModerationRequest_" + email] = requests;

                        manager.RequestModeratorAccessLegacy(orgId, email);
                    }
                    catch (ApiException ex)
                    {
                        // Failures are named by moderator Name with an empty Id, unlike the delete
                        // action, which uses ModeratorId.
                        messages.Add(new MessageModel { Result = ex.Error, Id = string.Empty, ItemName = moderator.Name, Message = resources.GetString(ex.Error.ToString()) });
                    }
                }

                var success = false;
                if (messages.Count <= 0)
                {
                    messages.Add(new MessageModel { Result = ApiError.Success, Message = resources.GetString(ApiError.Success.ToString()) });
                    success = true;
                }

                // Example: with 2 moderators and 1 failure the reason is MultipleStatus; with 2
                // failures it is NotFound.
                var reason = success ? ApiError.Success : messages.Count == moderators.Count ? ApiError.NotFound : ApiError.MultipleStatus;
                return ResponseHelper.CreateMultipleMessageResponse(Request, reason, messages, success);
            }
            catch (ApiException ex)
            {
                _logger.LogException(transactionId.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(transactionId.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.ServerError);
            }
            finally
            {
                _logger.LogTrans(transactionId, Request, RequestContext);
            }
        }

        /// <summary>
        /// Legacy check that takes only the token and answers whether it belongs to a moderator.
        /// </summary>
        [HttpGet, Route("{version:apiVersion}/{orgId}/moderators/legacy"), Authorization(AuthLevel.ClientOrMod)]
        public HttpResponseMessage IsValidModeratorLegacy(string orgId, [FromUri] string token)
        {
            var transactionId = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetDeviceIdByToken(orgId, Request), AuthLevel.ClientOrMod);

            try
            {
                // Spaces are removed inside the try, and a null orgId or token is passed on to the
                // service as null.
                orgId = orgId?.Replace(" ", string.Empty);
                token = token?.Replace(" ", string.Empty);

                var manager = new ModeratorsService(_dataAccess, _validationService);

                // Wraps the service's boolean result in IsModerator, so this route gives the same
                // response shape as the non-legacy check.
                var validateResponse = new ValidModeratorResponseModel { IsModerator = manager.IsValidModeratorLegacy(orgId, token) };

                return ResponseHelper.CreateSuccessfulResponse(Request, validateResponse);
            }
            catch (ApiException ex)
            {
                _logger.LogException(transactionId.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(transactionId.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.ServerError);
            }
            finally
            {
                _logger.LogTrans(transactionId, Request, RequestContext, nameof(token));
            }
        }
    }
}
