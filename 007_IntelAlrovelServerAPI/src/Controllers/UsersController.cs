/*
 * Handles HTTP requests about user accounts: listing and searching users in an org, registration,
 * updates, deletion (single and bulk), role assignment, email verification, password reset and
 * change, the caller's profile, logout and the cloud start-up configuration. Most actions follow
 * the same steps. They open a log entry keyed by a fresh secure GUID, check the org id and the
 * parameters by throwing ApiException, and pass the work to AuthService or the data access layer.
 * ResponseHelper wraps the result, an ApiException becomes its own error code and any other
 * exception becomes InternalServerError. A finally block then records the transaction. The actions
 * that send mail build their links from the org's "AdminPortalPath" server property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using System.Web.Http.Results;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Globalization;
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.Model;
using Microsoft.Web.Http;

using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.AuthFilters;
using Intel.Alrovel.Server.BL.Providers;
using Microsoft.AspNet.Identity;
using Intel.Alrovel.Server.BL.Utils;
using System.Net.Mail;

namespace Intel.Alrovel.Server.API.Controllers
{
    /// <summary>
    /// Every route starts with the {version:apiVersion} segment, which this attribute binds to 1.0.
    /// Web API builds a new controller for each request, so the constructor runs, and builds all of
    /// these services, on every call.
    /// </summary>
    [ApiVersion("1.0")]
    public class UsersController : ApiController
    {
        private readonly AuthService _authService;
        private readonly ServerPropertiesService _serverPropertiesService;
        /// <summary>
        /// One data access instance is handed to every service the constructor builds, and the
        /// actions also call it directly. All of them therefore work against the same source.
        /// </summary>
        private readonly IDataAccess _dataAccess;
        private readonly ILog _logger;
        /// <summary>
        /// Only used to resolve the caller's user name for each log entry.
        /// </summary>
        private readonly LoggedInEntityService _loggedInEntity;
        /// <summary>
        /// Read only by GetInitialConfAsync, which passes it through to AuthService.
        /// </summary>
        private readonly OrgsService _orgsService;

        public UsersController()
        {
            // Must be assigned first, because each service created below takes this instance or
            // its database-level accessor.
            _dataAccess = DataAccessProvider.GetDataAccess();
            _authService = new AuthService(_dataAccess);
            _serverPropertiesService = new ServerPropertiesService(_dataAccess, new TelemetryHelper(_dataAccess));
            // The OrgsService field holds an OrgOnPremService. It is built from the database-level
            // accessor, the auth service created just above and a form validator over the same
            // data access.
            _orgsService = new OrgOnPremService(_dataAccess.GetDbDataAccess(), _authService, new FormValidationService(_dataAccess));
            _logger = OnPremLog.Instance;
            _loggedInEntity = new LoggedInEntityService(_dataAccess);
        }

        # region GET
        [ResponseType(typeof(ResponseModel))]
        [HttpGet, HttpOptions]
        [Authorization(new[] { AuthLevel.Composite }, "UserManagement", PermLevel.AccessPerm)]
        [Route("{version:apiVersion}/{orgId}/users")]
        public HttpResponseMessage ListUsers(string orgId, [FromUri] string sort = null, [FromUri] bool? ascend = null, [FromUri] string query = null, [FromUri] int? page = null, [FromUri] int? limit = null)
        {
            // The entry is created before the try so that both catch blocks and the finally block
            // can use it. Its id ties the exception log lines to the transaction record written in
            // finally.
            var log = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedInEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Composite);
            try
            {
                // Trim is called on orgId before any null test. A null orgId would throw there and
                // end as InternalServerError through the general catch.
                if (string.IsNullOrWhiteSpace(orgId.Trim()) || !_authService.Validator.ValidateOrgId(orgId))
                    throw new ApiException(ApiError.OrgIdMismatch);

                var culture = HelperMethods.GetCurrentCultureString();
                // The sort, direction, free-text query and paging values go to the data access
                // unchanged, so any null defaults are handled there. The culture string selects
                // the localized values in the list.
                var usersList = _dataAccess.GetUsersList(orgId, culture, sort, ascend, query, page, limit);

                var response = ResponseHelper.CreateSuccessfulResponse(Request, usersList);
                return response;
            }
            catch (ApiException ex)
            {
                // An ApiException already carries the ApiError to report, so it goes straight to
                // the response. Unexpected exceptions are masked as InternalServerError below.
                _logger.LogException(log.id, LogLevel.EXCEPTION, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (Exception e)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, e);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The finally block runs on success and on failure alike, so each request gets one
                // transaction record. The last argument is the request detail to log, empty here.
                _logger.LogTrans(log, Request, RequestContext, "");
            }
        }

        [ResponseType(typeof(ResponseModel))]
        [HttpGet, HttpOptions]
        [Authorization(new[] { AuthLevel.Composite }, "UserManagement", PermLevel.AccessPerm)]
        [Route("{version:apiVersion}/{orgId}/users/find/{pattern}")]
        public HttpResponseMessage FindUser(string orgId, string pattern)
        {
            var log = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedInEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Composite);
            try
            {
                if (string.IsNullOrEmpty(orgId.Trim()) || !_authService.Validator.ValidateOrgId(orgId))
                    throw new ApiException(ApiError.OrgIdMismatch);

                // A pattern must have at least three characters and not be all whitespace. For
                // example "ab" is rejected, while "abc" or even " ab" passes.
                if (string.IsNullOrWhiteSpace(pattern) || pattern.Length < 3)
                    throw new ApiException(ApiError.ParameterValueIsNotValid);

                // Only the pattern is passed here. The orgId is checked above but is not part of
                // this search call.
                var result = _authService.FindUsersByPattern(pattern);

                var response = ResponseHelper.CreateSuccessfulResponse(Request, result);
                return response;
            }
            catch (ApiException ex)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (Exception e)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, e);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The search pattern is recorded as the transaction detail.
                _logger.LogTrans(log, Request, RequestContext, pattern);
            }
        }

        [ResponseType(typeof(ResponseModel))]
        [HttpGet, HttpOptions]
        [Authorization(new[] { AuthLevel.Composite }, "UserManagement", PermLevel.AccessPerm)]
        [Route("{version:apiVersion}/{orgId}/users/{id}")]
        public HttpResponseMessage GetUser(string orgId, string id)
        {
            var log = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedInEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Composite);
            try
            {
                if (string.IsNullOrEmpty(orgId.Trim()) || !_authService.Validator.ValidateOrgId(orgId))
                    throw new ApiException(ApiError.OrgIdMismatch);

                // The parsed GUID is not used. TryParse only confirms the format, and the original
                // string id goes on to the lookup.
                Guid guid;
                if (string.IsNullOrWhiteSpace(id) || !Guid.TryParse(id, out guid))
                    throw new ApiException(ApiError.ParameterValueIsNotValid);

                var result = _authService.FindUserById(orgId, id);

                // A well-formed id that matches no user in this org is reported as
                // UserDoesNotExist, not as a bad parameter.
                if (result == null)
                    throw new ApiException(ApiError.UserDoesNotExist);

                var response = ResponseHelper.CreateSuccessfulResponse(Request, result);
                return response;
            }
            catch (ApiException ex)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (Exception e)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, e);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                _logger.LogTrans(log, Request, RequestContext, id);
            }
        }
        #endregion

        #region POST

        [ResponseType(typeof(ResponseModel))]
        [HttpPost]
        [Route("{version:apiVersion}/{orgId}/users")]
        [Authorization(new[] { AuthLevel.Composite }, "UserManagement", PermLevel.EditPerm)]
        public async Task<HttpResponseMessage> RegisterUserAsync(string orgId, [FromBody] Dictionary<string, string> body)
        {
            // Registration requires the EditPerm level on UserManagement, unlike the listing
            // actions, which need AccessPerm.
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedInEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Composite);
            try
            {
                // The async org check runs before the blank test, so it receives orgId even when
                // that is blank or whitespace. The request is rejected either way.
                var isValidOrg = await _authService.Validator.ValidateOrgIdAsync(orgId);
                if (string.IsNullOrEmpty(orgId.Trim()) || !isValidOrg)
                    throw new ApiException(ApiError.OrgIdMismatch);

                if (body == null || body.Count == 0)
                    throw new ApiException(ApiError.ParameterIsNullOrEmpty);

                // Registration and the activation mail use a new AuthService over the same data
                // access rather than the shared _authService field.
                var userService = new AuthService(_dataAccess);
                var user = await userService.RegisterUserAsync(orgId, body);

                var adminPortalPath = await _serverPropertiesService.GetServerPropertyAsync(orgId, "AdminPortalPath");
                if (string.IsNullOrWhiteSpace(adminPortalPath))
                    adminPortalPath = $"{Request.RequestUri.Scheme}://{Request.RequestUri.Authority}/intelunite/admin";
                // EscapeUriString escapes characters such as spaces but keeps '/', '?' and '='.
                // The result is a link like ".../user-activation/{user id}?orgId={orgId}".
                var userActivationUrl = Uri.EscapeUriString($"{adminPortalPath}/user-activation/{user.Id}?orgId={orgId}");
                // send email verification
                await userService.SendUserNotificationEmailAsync(user.Email, userActivationUrl, adminPortalPath);

                // Only the new user's Id is returned, as an anonymous object with a single Id
                // property.
                var response = ResponseHelper.CreateSuccessfulResponse(Request, new { user.Id });
                return response;
            }
            catch (ApiException exception)
            {
                _logger.LogException(logEntry.id, LogLevel.EXCEPTION, exception);
                // When the ApiException carries a message, that message goes back to the client as
                // additional data next to the error code.
                return exception.Message != null
                    ? ResponseHelper.CreateResponseWithMessage(Request, exception.Error, additionalData: exception.Message)
                    : ResponseHelper.CreateResponseWithMessage(Request, exception.Error);
            }
            catch (Exception e)
            {
                _logger.LogException(logEntry.id, LogLevel.EXCEPTION, e);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, "");
            }
        }

        // a new user is added to the cloud and is sending us the request
        [ResponseType(typeof(ResponseModel))]
        [HttpPost]
        [Route("{version:apiVersion}/users/cloud")]
        [Authorization(AuthLevel.Cloud)]
        public async Task<HttpResponseMessage> AddUserToTheCloud([FromBody] Dictionary<string, string> body)
        {
            // This route has no org segment, so the log entry gets an empty org id.
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), "", _loggedInEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Composite);
            try
            {
                // The body must hold one or two entries, one of which is "username". For example
                // {"username":..,"email":..} passes, while three keys or a missing "username"
                // yields ParameterIsNullOrEmpty.
                if (body == null || body.Count > 2 || body.Count < 1 || !body.ContainsKey("username"))
                    throw new ApiException(ApiError.ParameterIsNullOrEmpty);

                // The using block disposes this AuthService once the response is built. That
                // requires AuthService to implement IDisposable.
                using (var userService = new AuthService(_dataAccess))
                {
                    // The cloud registration is given an empty org id, which matches the org-less
                    // route.
                    var user = await userService.RegisterUserToCloud("", body);
                    var response = ResponseHelper.CreateSuccessfulResponse(Request, new { user.Id });
                    return response;
                }
            }
            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.EXCEPTION, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (Exception e)
            {
                _logger.LogException(logEntry.id, LogLevel.EXCEPTION, e);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, "");
            }
        }

        #endregion

        #region PUT

        [ResponseType(typeof(ResponseModel))]
        [HttpPut]
        [Authorization(new[] { AuthLevel.Composite }, "UserManagement", PermLevel.EditPerm)]
        [Route("{version:apiVersion}/{orgId}/users/{id}")]
        public HttpResponseMessage UpdateUser(string orgId, string id, [FromBody] Dictionary<string, string> body)
        {
            var log = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedInEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Composite);
            try
            {
                if (string.IsNullOrEmpty(orgId.Trim()) || !_authService.Validator.ValidateOrgId(orgId))
                    throw new ApiException(ApiError.OrgIdMismatch);

                Guid guid;
                if (string.IsNullOrWhiteSpace(id) || !Guid.TryParse(id, out guid))
                    throw new ApiException(ApiError.ParameterValueIsNotValid);

                if (body == null || body.Count == 0)
                    throw new ApiException(ApiError.ParameterIsNullOrEmpty);

                // A null result means the update did not happen and is reported as
                // UserUpdateFailed. Otherwise the updated user decides whether an activation mail
                // is needed.
                var updated = _authService.UpdateUser(orgId, id, body);
                if (updated == null)
                    throw new ApiException(ApiError.UserUpdateFailed);

                // Users whose email is already confirmed get no new activation mail. The request
                // simply succeeds.
                if (updated.EmailConfirmed)
                    return ResponseHelper.CreateResponseWithMessage(Request, ApiError.RequestSuccessful, true);

                // This is the synchronous counterpart of the property read in RegisterUserAsync,
                // with the same fallback to the request's scheme and authority.
                var adminPortalPath = _serverPropertiesService.GetServerProperty(orgId, "AdminPortalPath");
                if (string.IsNullOrWhiteSpace(adminPortalPath))
                    adminPortalPath = $"{Request.RequestUri.Scheme}://{Request.RequestUri.Authority}/intelunite/admin";
                // send email verification
                var userActivationUrl = $"{adminPortalPath}/user-activation/{updated.Id}?orgId={orgId}";
                // Unlike registration, this activation link is not passed through EscapeUriString
                // before the mail is sent. The mail goes out through a fresh AuthService instance.
                var userService = new AuthService(_dataAccess);
                userService.SendUserNotificationEmail(updated.Email, userActivationUrl, adminPortalPath);

                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.RequestSuccessful, true);
            }
            catch (ApiException exception)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, exception);
                return ResponseHelper.CreateResponseWithMessage(Request, exception.Error);
            }
            catch (Exception e)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, e);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The whole update body is recorded as the transaction detail.
                _logger.LogTrans(log, Request, RequestContext, body);
            }
        }

        /// <summary>
        /// This route needs only an authenticated Composite caller and no UserManagement
        /// permission. The user to update comes from the token, not the route.
        /// </summary>
        [ResponseType(typeof(ResponseModel))]
        [HttpPut]
        [Authorization(new[] { AuthLevel.Composite })]
        [Route("{version:apiVersion}/{orgId}/users-profile")]
        public HttpResponseMessage SelfUpdateUser(string orgId, [FromBody] Dictionary<string, string> body)
        {
            var log = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedInEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Composite);
            try
            {
                if (string.IsNullOrEmpty(orgId.Trim()) || !_authService.Validator.ValidateOrgId(orgId))
                    throw new ApiException(ApiError.OrgIdMismatch);

                if (body == null || body.Count == 0)
                    throw new ApiException(ApiError.ParameterIsNullOrEmpty);

                string userId;
                // Single throws when the principal has no "id" claim or more than one. That
                // surfaces as InternalServerError, while a principal that is not a ClaimsPrincipal
                // gives ParameterValueIsNotValid.
                if (Request.GetRequestContext().Principal is ClaimsPrincipal principal)
                    userId = principal.Claims.Single(c => c.Type == "id")?.Value;
                else
                    throw new ApiException(ApiError.ParameterValueIsNotValid);

                // The service reports success as a bool. False is mapped to UserUpdateFailed.
                var updated = _authService.SelfUpdateUser(orgId, userId, body);
                if (!updated)
                    throw new ApiException(ApiError.UserUpdateFailed);

                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.RequestSuccessful, true);
            }
            catch (ApiException exception)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, exception);
                return ResponseHelper.CreateResponseWithMessage(Request, exception.Error);
            }
            catch (Exception e)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, e);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                _logger.LogTrans(log, Request, RequestContext, body);
            }
        }
        #endregion

        # region DELETE
        [ResponseType(typeof(ResponseModel))]
        [HttpDelete]
        [Authorization(new[] { AuthLevel.Composite }, "UserManagement", PermLevel.EditPerm)]
        [Route("{version:apiVersion}/{orgId}/users/{id}")]
        public HttpResponseMessage DeleteUser(string orgId, string id)
        {
            var log = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedInEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Composite);
            try
            {
                if (string.IsNullOrEmpty(orgId.Trim()) || !_authService.Validator.ValidateOrgId(orgId))
                    throw new ApiException(ApiError.OrgIdMismatch);

                Guid guid;
                if (string.IsNullOrWhiteSpace(id) || !Guid.TryParse(id, out guid))
                    throw new ApiException(ApiError.ParameterValueIsNotValid);

                // do not allow deleting self
                if (Request.GetRequestContext().Principal is ClaimsPrincipal principal)
                {
                    // Single throws if the "id" claim is missing or repeated, which ends as
                    // InternalServerError. If the principal is not a ClaimsPrincipal, the
                    // self-delete test is skipped entirely.
                    var principalUid = principal.Claims.Single(claim => claim.Type == "id")?.Value;
                    // The comparison is ordinal and case-sensitive, so the route id must match the
                    // claim's text exactly to be treated as the caller. For example "ABC…" does
                    // not match "abc…".
                    if (principalUid != null && principalUid.Equals(id))
                        throw new ApiException(ApiError.CanNotDeleteSelf);
                }

                // Only the user id is passed to the delete, and a false result becomes
                // UserDeleteFailed.
                var result = _authService.DeleteUserSync(id);
                if (!result)
                    throw new ApiException(ApiError.UserDeleteFailed);

                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.RequestSuccessful, true);
            }
            catch (ApiException exception)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, exception);
                return ResponseHelper.CreateResponseWithMessage(Request, exception.Error);
            }
            catch (Exception e)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, e);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                _logger.LogTrans(log, Request, RequestContext, id);
            }
        }

        #endregion

        #region Authenticated user scope
        [ResponseType(typeof(ResponseModel))]
        [HttpDelete]
        [Authorization(new[] { AuthLevel.Composite }, "UserManagement", PermLevel.EditPerm)]
        [Route("{version:apiVersion}/{orgId}/users")]
        public HttpResponseMessage DeleteUserBulk(string orgId, List<User> users)
        {
            // The users list is a complex type with no binding attribute, so Web API reads it from
            // the request body.
            var log = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedInEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Composite);
            try
            {
                // Here the parameters are checked before the org. A null or empty org, or an empty
                // list, gives ParameterIsNullOrEmpty before any org lookup.
                if (string.IsNullOrEmpty(orgId) || users == null || users.Count <= 0)
                    throw new ApiException(ApiError.ParameterIsNullOrEmpty);

                // The org is checked through HelperMethods against the data access, not through
                // _authService.Validator as in the single-user actions.
                if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
                    throw new ApiException(ApiError.OrgIdMismatch);

                // do not allow deleting self
                var addMessages = new List<MessageModel>();
                var resourceManager = Localization.ResourceManager;
                // The flag stays false when the principal is not a ClaimsPrincipal. Nothing is
                // deleted then, and the response reports a failure.
                var resultDelete = false;
                if (Request.GetRequestContext().Principal is ClaimsPrincipal principal)
                {
                    var currentUserId = principal.Claims.Single(claim => claim.Type == "id")?.Value;
                    // The service gets the caller's id together with the list. It appends a
                    // message per affected user to addMessages and uses the resource manager for
                    // the message text.
                    resultDelete = _authService.DeleteUserFromList(orgId, users, addMessages, currentUserId, resourceManager);
                }

                // The overall code is chosen as follows: success gives RequestSuccessful, one
                // message per user gives UnableUpdateUserToRole, and anything else gives
                // AddAllUsersFailure. For example, with three users and three messages the code is
                // UnableUpdateUserToRole, and with one message it is AddAllUsersFailure. The
                // messages and the bool flag are returned with it.
                var response = ResponseHelper.CreateMultipleMessageResponse(Request,
                    resultDelete ? ApiError.RequestSuccessful : (addMessages.Count == users.Count ? ApiError.UnableUpdateUserToRole : ApiError.AddAllUsersFailure), addMessages, resultDelete);

                return response;
            }
            catch (ApiException exception)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, exception);
                return ResponseHelper.CreateResponseWithMessage(Request, exception.Error);
            }
            catch (Exception e)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, e);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                _logger.LogTrans(log, Request, RequestContext, users);
            }
        }

        [ResponseType(typeof(ResponseModel))]
        [HttpPut, HttpOptions]
        [Authorization(new[] { AuthLevel.Composite }, "UserManagement", PermLevel.EditPerm)]
        [Route("{version:apiVersion}/{orgId}/user-roles-bulk/{roleId}")]
        public HttpResponseMessage AddUserToRoleBulk(string orgId, string roleId, [FromBody] List<User> users)
        {
            var log = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedInEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Composite);
            try
            {
                if (string.IsNullOrEmpty(orgId) || users == null || users.Count <= 0)
                    throw new ApiException(ApiError.ParameterIsNullOrEmpty);

                if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
                    throw new ApiException(ApiError.OrgIdMismatch);

                // do not allow to add self to role
                var addMessages = new List<MessageModel>();
                // This stays null when the principal is not a ClaimsPrincipal, and the null is
                // passed on to the role service as it is.
                string currentUserId = null;
                if (Request.GetRequestContext().Principal is ClaimsPrincipal principal)
                    currentUserId = principal.Claims.Single(claim => claim.Type == "id")?.Value;
                // The role id comes from the route and is not checked here. Per-user results are
                // appended to addMessages.
                var result = _authService.AddUserToRoleFromList(orgId, roleId, users, addMessages, currentUserId);
                // The status code is picked by the same rule as in DeleteUserBulk. Three users
                // with three messages give UnableUpdateUserToRole, and fewer messages than users
                // give AddAllUsersFailure.
                var response = ResponseHelper.CreateMultipleMessageResponse(Request,
                    result ? ApiError.RequestSuccessful : (addMessages.Count == users.Count ? ApiError.UnableUpdateUserToRole : ApiError.AddAllUsersFailure), addMessages, result);

                return response;
            }
            catch (ApiException exception)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, exception);
                return ResponseHelper.CreateResponseWithMessage(Request, exception.Error);
            }
            catch (Exception e)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, e);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                _logger.LogTrans(log, Request, RequestContext, users);
            }
        }
        #endregion

        #region UNAUTHENTICATED user scope

        /// <summary>
        /// AuthLevel.None lets anonymous callers reach this action. The org and id format checks
        /// below are the only gates before verification.
        /// </summary>
        [ResponseType(typeof(ResponseModel))]
        [HttpPut, HttpOptions]
        [Authorization(AuthLevel.None)]
        [Route("{version:apiVersion}/{orgId}/users/verify/{id}")]
        public async Task<HttpResponseMessage> VerifyEmail(string orgId, string id)
        {
            Guid g;
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedInEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Composite);
            try
            {
                // The null-conditional Trim makes a missing orgId fail with OrgIdMismatch instead
                // of throwing. The short-circuit skips the async lookup for a blank value.
                if (string.IsNullOrEmpty(orgId?.Trim()) || !await _authService.Validator.ValidateOrgIdAsync(orgId))
                    throw new ApiException(ApiError.OrgIdMismatch);

                if (string.IsNullOrWhiteSpace(id) || !Guid.TryParse(id, out g))
                    throw new ApiException(ApiError.ParameterValueIsNotValid);

                // The id is the user id, the same value that the activation links built in this
                // controller carry. A null result means verification failed.
                var result = await _authService.VerifyEmail(id);
                if (result == null)
                    throw new ApiException(ApiError.UserVerificationFailed);

                var response = ResponseHelper.CreateResponseWithMessage(Request, ApiError.RequestSuccessful, true);
                return response;
            }
            catch (ApiException exception)
            {
                _logger.LogException(logEntry.id, LogLevel.EXCEPTION, exception);
                return ResponseHelper.CreateResponseWithMessage(Request, exception.Error);
            }
            catch (Exception e)
            {
                _logger.LogException(logEntry.id, LogLevel.EXCEPTION, e);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, id);
            }
        }

        [ResponseType(typeof(ResponseModel))]
        [HttpPost, HttpOptions]
        [Authorization(AuthLevel.None)]
        [Route("{version:apiVersion}/users/reset-password")]
        public async Task<HttpResponseMessage> RequestPasswordReset([FromBody] Dictionary<string, string> body)
        {
            // Anonymous callers have no org in the route, so the default org is used. This call
            // happens before the try, so a failure here is not turned into an ApiError response by
            // the handlers below.
            var orgId =_dataAccess.GetDefaultOrg().OrgId;
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedInEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Composite);
            try
            {
                if (string.IsNullOrEmpty(orgId?.Trim()) || !await _authService.Validator.ValidateOrgIdAsync(orgId))
                    throw new ApiException(ApiError.OrgIdMismatch);

                // The body needs an "email" key. Other keys are allowed and ignored.
                if (body == null || body.Count <= 0 || body.Keys.All(k => k != "email"))
                    throw new ApiException(ApiError.ParameterIsNullOrEmpty);

                var resourceManager = Localization.ResourceManager;
                // The localized HTML mail template is looked up by the EmailHtmlMessage name. If
                // the resource is missing, the bare "{0}" placeholder is used.
                var htmlMessageText = resourceManager.GetString(ApiError.EmailHtmlMessage.ToString()) ?? "{0}";
                // The mail setup is checked before the user lookup. A missing SMTP host is
                // therefore reported even for addresses that match no user.
                SetEmailConfiguration(htmlMessageText);

                // The lookup is scoped to the default org resolved above.
                var user = await _authService.FindUserByEmailAsync(orgId, body["email"], false);
                // we do not reveal whether the user was found for security reasons
                if (user == null)
                    return ResponseHelper.CreateResponseWithMessage(Request, ApiError.RequestSuccessful, true);

                var adminPortalPath = await _serverPropertiesService.GetServerPropertyAsync(orgId, "AdminPortalPath");
                // An anonymous caller chooses the request's host name, so the mailed link never comes from it.
                if (string.IsNullOrWhiteSpace(adminPortalPath))
                    throw new ApiException(ApiError.ServerPropertyNotFound);
                // The reset token is created only for a user that was found. It is tied to that
                // user's id, and ResetPassword later checks it.
                var token = await _authService.GeneratePasswordResetTokenAsync(user.Id);
                // The path and the token are escaped differently. EscapeUriString keeps reserved
                // characters, while EscapeDataString encodes them, so "+", "/" and "=" in a token
                // cannot break the query. For example "a+b/c=" becomes "a%2Bb%2Fc%3D".
                var passwordResetUrl = Uri.EscapeUriString($"{adminPortalPath}/reset-password/{user.Id}") + $"?token={Uri.EscapeDataString(token)}";

                // The reset mail goes through a separate AuthService over the same data access.
                var userService = new AuthService(_dataAccess);
                // send email verification
                await userService.SendUserResetPasswordEmailAsync(user.Email, passwordResetUrl, adminPortalPath);

                var response = ResponseHelper.CreateResponseWithMessage(Request, ApiError.RequestSuccessful, true);
                return response;
            }
            catch (ApiException exception)
            {
                _logger.LogException(logEntry.id, LogLevel.EXCEPTION, exception);
                return ResponseHelper.CreateResponseWithMessage(Request, exception.Error);
            }
            catch (Exception e)
            {
                _logger.LogException(logEntry.id, LogLevel.EXCEPTION, e);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, "");
            }
        }

        [ResponseType(typeof(ResponseModel))]
        [HttpPut, HttpOptions]
        [Authorization(AuthLevel.None)]
        [Route("{version:apiVersion}/users/reset-password/{id}")]
        public HttpResponseMessage ResetPassword(string id, [FromBody] Dictionary<string, string> body)
        {
            // As with RequestPasswordReset, the default org is used, and it is resolved outside
            // the try block.
            var orgId = _dataAccess.GetDefaultOrg().OrgId;
            var log = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedInEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Composite);
            try
            {
                // The user is looked up by the route id in the default org before any org or id
                // check. A missing user falls into ParameterValueIsNotValid below.
                var user = _authService?.FindUserById(orgId, id);
                if (_authService != null && (string.IsNullOrEmpty(orgId?.Trim()) || !_authService.Validator.ValidateOrgId(orgId)))
                    throw new ApiException(ApiError.OrgIdMismatch);

                if (string.IsNullOrEmpty(id?.Trim()) || user == null)
                    throw new ApiException(ApiError.ParameterValueIsNotValid);

                // The body must have at least two entries, and each key must be a substring of
                // "token,new-password". For example, "token" and "new-password" pass. If either
                // required key is absent, the indexers below throw KeyNotFoundException, which
                // ends as InternalServerError.
                if (body == null || body.Count <= 1 || string.IsNullOrEmpty(id.Trim()) || body.Keys.Any(k => "token,new-password".Contains(k) == false))
                    throw new ApiException(ApiError.ParameterIsNullOrEmpty);

                // The service checks the token and sets the new password. False is reported as
                // UserPasswordChangeConflict.
                if (!_authService.ResetUserPassword(user, body["token"], body["new-password"]))
                    throw new ApiException(ApiError.UserPasswordChangeConflict);

                var response = ResponseHelper.CreateResponseWithMessage(Request, ApiError.RequestSuccessful, true);
                return response;
            }
            catch (ApiException exception)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, exception);
                return ResponseHelper.CreateResponseWithMessage(Request, exception.Error);
            }
            catch (Exception e)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, e);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                _logger.LogTrans(log, Request, RequestContext, "");
            }
        }
        #endregion

        #region Authenticated user scope

        [ResponseType(typeof(ResponseModel))]
        [HttpPut, HttpOptions]
        [Authorization(AuthLevel.Composite)]
        [Route("{version:apiVersion}/{orgId}/users/change-password/")]
        public HttpResponseMessage ChangeOwnPassword(string orgId, [FromBody] Dictionary<string, string> body)
        {
            var log = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedInEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Composite);
            try
            {
                // ActionContext.Request is the same request message as Request. A principal that
                // is not a ClaimsPrincipal gives Unauthorized in the else branch.
                if (ActionContext.Request.GetRequestContext().Principal is ClaimsPrincipal principal)
                {                       
                    // A token without an "id" claim is reported as UserIsNotAnAdmin.
                    if (!principal.HasClaim(c => c.Type == "id"))
                        throw new ApiException(ApiError.UserIsNotAnAdmin);
                    var userId = principal.Claims.Single(c => c.Type == "id")?.Value;

                    // In this action the org is checked only after the caller's identity is
                    // resolved.
                    if (string.IsNullOrEmpty(orgId.Trim()) || !_authService.Validator.ValidateOrgId(orgId))
                        throw new ApiException(ApiError.OrgIdMismatch);

                    // The request is rejected only when no key is a substring of
                    // "new-password,current-password", and it needs at least two entries. With
                    // {"new-password":x,"foo":y} the check passes, and body["current-password"]
                    // then throws and ends as InternalServerError.
                    if (body == null || body.Count <= 1 || body.Keys.All(k => "new-password,current-password".IndexOf(k, StringComparison.Ordinal) == -1))
                        throw new ApiException(ApiError.ParameterIsNullOrEmpty);

                    // This overload takes the current password as well as the new one, so the
                    // caller must prove the old password.
                    if (!_authService.ChangeUserPassword(userId, body["current-password"], body["new-password"]))
                        throw new ApiException(ApiError.UserPasswordChangeConflict);
                }
                else
                    throw new ApiException(ApiError.Unauthorized);

                var response = ResponseHelper.CreateResponseWithMessage(Request, ApiError.RequestSuccessful, true);
                return response;
            }
            catch (ApiException exception)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, exception);
                return ResponseHelper.CreateResponseWithMessage(Request, exception.Error);
            }
            catch (Exception e)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, e);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                _logger.LogTrans(log, Request, RequestContext, "");
            }
        }

        [ResponseType(typeof(ResponseModel))]
        [HttpGet, HttpOptions]
        [Authorization(AuthLevel.Composite)]
        [Route("{version:apiVersion}/{orgId}/users/profile/")]
        public HttpResponseMessage GetProfile(string orgId)
        {
            var log = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedInEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Composite);
            try
            {
                // Only the caller's own record is returned, found by the "id" claim. The orgId
                // from the route is passed to the lookup without a Validator check.
                if (ActionContext.Request.GetRequestContext().Principal is ClaimsPrincipal principal)
                {
                    if (!principal.HasClaim(c => c.Type == "id"))
                        throw new ApiException(ApiError.UserIsNotAnAdmin);
                    var userId = principal.Claims.Single(c => c.Type == "id")?.Value;

                    var user = _authService.FindUserById(orgId, userId);
                    if(user == null)
                        throw new ApiException(ApiError.UserDoesNotExist);

                    var response = ResponseHelper.CreateSuccessfulResponse(Request, user);
                    return response;
                }

                // This line is reached only when the principal is not a ClaimsPrincipal.
                throw new ApiException(ApiError.Unauthorized);
            }
            catch (ApiException exception)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, exception);
                return ResponseHelper.CreateResponseWithMessage(Request, exception.Error);
            }
            catch (Exception e)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, e);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                _logger.LogTrans(log, Request, RequestContext, "");
            }
        }
        #endregion

        #region Admin user scope

        /// <summary>
        /// Change another user's password
        /// </summary>
        /// <returns></returns>
        [ResponseType(typeof(ResponseModel))]
        [HttpPut, HttpOptions]
        [Authorization(AuthLevel.Composite, "UserManagement", PermLevel.EditPerm)]
        [Route("{version:apiVersion}/{orgId}/users/change-password/{userId}")]
        public HttpResponseMessage ChangePassword(string orgId, string userId, [FromBody] Dictionary<string, string> body)
        {
            // This action creates no log entry, and neither catch block logs. Failures here leave
            // no exception or transaction record, only the response.
            try
            {
                if (string.IsNullOrEmpty(orgId.Trim()) || !_authService.Validator.ValidateOrgId(orgId))
                    throw new ApiException(ApiError.OrgIdMismatch);

                // Only "new-password" is required. Other keys are ignored.
                if (body == null || body.Count < 1 || !body.ContainsKey("new-password"))
                    throw new ApiException(ApiError.ParameterIsNullOrEmpty);

                Guid guid;
                if (string.IsNullOrWhiteSpace(userId) || !Guid.TryParse(userId, out guid))
                    throw new ApiException(ApiError.ParameterValueIsNotValid);

                // This overload takes no current password. It relies on the EditPerm requirement
                // on UserManagement rather than on the old password.
                if (!_authService.ChangeUserPassword(userId, body["new-password"]))
                    throw new ApiException(ApiError.UserPasswordChangeConflict);

                var response = ResponseHelper.CreateResponseWithMessage(Request, ApiError.RequestSuccessful, true);
                return response;
            }
            catch (ApiException exception)
            {
                return ResponseHelper.CreateResponseWithMessage(Request, exception.Error);
            }
            catch (Exception)
            {
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
        }

        [ResponseType(typeof(ResponseModel))]
        [HttpPost, HttpOptions]
        [Authorization(AuthLevel.Composite)]
        [Route("{version:apiVersion}/{orgId}/users/logout")]
        public HttpResponseMessage LogOut()
        {
            // The route has an {orgId} segment, but the action does not bind it, so the log entry
            // has an empty org.
            var log = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), "", _loggedInEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Composite);

            try
            {
                // Thanks to the negated pattern match, principal is definitely assigned on every
                // path past this throw.
                if (!(ActionContext.Request.GetRequestContext().Principal is ClaimsPrincipal principal))
                    throw new ApiException(ApiError.Unauthorized);

                if (!principal.HasClaim(c => c.Type == "id"))
                    throw new ApiException(ApiError.UserIsNotAnAdmin);

                var userId = principal.Claims.Single(c => c.Type == "id")?.Value;
                // The logout is keyed only by the "id" claim's value. A false result becomes
                // UserLogOutFailed.
                if (!_authService.LogOut(userId))
                    throw new ApiException(ApiError.UserLogOutFailed);

                var response = ResponseHelper.CreateResponseWithMessage(Request, ApiError.RequestSuccessful, true);
                return response;
            }
            catch (ApiException exception)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, exception);
                return ResponseHelper.CreateResponseWithMessage(Request, exception.Error);
            }
            catch (Exception e)
            {
                _logger.LogException(log.id, LogLevel.EXCEPTION, e);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                _logger.LogTrans(log, Request, RequestContext, "");
            }
        }

        /// <summary>
        /// Gets the cloud initial configuration for the user.
        /// Register a connected user on the server
        /// </summary>
        [ResponseType(typeof(ResponseModel))]
        [HttpGet, HttpOptions]
        [Authorization(AuthLevel.Composite)]
        [Route("{version:apiVersion}/{orgId}/users-cloud/")]
        public async Task<HttpResponseMessage> GetInitialConfAsync(string orgId)
        {
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), "", _loggedInEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Composite);
            try
            {
                // The "identity" header is required. GetValues throws when it is absent, which
                // ends as InternalServerError, and only its first value is used.
                var userId = Request.Headers.GetValues("identity").First();
                // The "ad_groups" header is optional. Its values go to the service whether or not
                // the header was found.
                Request.Headers.TryGetValues("ad_groups", out var adGroups);

                // The orgId from the route is not checked here before it goes to the service,
                // together with the org service built in the constructor.
                var initialConfs = await _authService.GetInitialConfAsync(orgId, userId, adGroups, _orgsService);

                var response = ResponseHelper.CreateSuccessfulResponse(Request, initialConfs);
                return response;
            }
            catch (ApiException exception)
            {
                _logger.LogException(logEntry.id, LogLevel.EXCEPTION, exception);
                return ResponseHelper.CreateResponseWithMessage(Request, exception.Error);
            }
            catch (Exception e)
            {
                _logger.LogException(logEntry.id, LogLevel.EXCEPTION, e);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, "");
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// The configuration is written only by SetEmailConfiguration and lives as long as this
        /// per-request controller instance.
        /// </summary>
        private Dictionary<string, string> _smtpConfiguration;
        private void SetEmailConfiguration(string htmlMessageText)
        {
            // The parameterless SmtpClient takes its host from the application's mail settings. An
            // empty Host therefore means no SMTP server is configured.
            var client = new SmtpClient();
            // The dictionary holds the one template entry. The blank-value test below can fail
            // only when the localized template resource is an empty or whitespace string.
            _smtpConfiguration = new Dictionary<string, string> { { "HtmlEmailMessage", htmlMessageText } };

            // At least one of the value in the configuration is empty
            if (_smtpConfiguration.Values.Any(string.IsNullOrWhiteSpace) || string.IsNullOrWhiteSpace(client.Host))
                throw new ApiException(ApiError.EmailConfigurationError);
        }
        #endregion
    }
}
