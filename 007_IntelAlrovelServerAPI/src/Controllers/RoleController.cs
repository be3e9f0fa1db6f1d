/*
 * Exposes the version-1.0 HTTP endpoints for an organization's roles: listing, reading, creating,
 * updating, deleting one or many, and listing permissions. Every action follows the same shape. It
 * opens a log entry keyed by a fresh secure GUID and the caller's user name, then calls
 * RoleServices, which is built over the IDataAccess from DataAccessProvider, and wraps the result
 * with ResponseHelper. An ApiException becomes a response carrying its own error, any other
 * exception becomes InternalServerError, and a finally block records the transaction with a
 * payload. Create and update also tie a role to an Active Directory group name after checking that
 * the name is not already in use. Bulk delete gathers per-role failures into messages instead of
 * stopping at the first one.
 */
using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.AuthFilters;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Providers;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Globalization;
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.Model;
using Microsoft.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using System.Net.Http;
using System.Web.Http.Results;

namespace Intel.Alrovel.Server.API.Controllers
{
    /// <summary>
    /// Role Controller for handling different kind of role actions
    /// </summary>    
    [ApiVersion("1.0")]
    public class RoleController : ApiController
    {
        #region Data Members
        //instance of access provider - the main architectural component for accessing the database
        private readonly IDataAccess _dataAccess;

        //instance of users related service
        private readonly RoleServices _roleServices;

        // instance of logger
        private readonly ILog _logger;

        /// <summary>
        /// In the shown code this service is used only to read the logged-in user name for each log
        /// entry.
        /// </summary>
        private readonly LoggedInEntityService _loggedinEntity;
        #endregion


        #region Constructor
        
        /// <summary>
        /// on prem version: constructor <para />
        /// Initializes access provider, services and logger
        /// </summary>
        public RoleController()
        {
            // Parameterless, so Web API can build the controller itself; one data access object is
            // obtained here and handed to both services below.
            _dataAccess = DataAccessProvider.GetDataAccess();
            _roleServices = new RoleServices(_dataAccess);
            // The logger comes from the OnPremLog.Instance property rather than being constructed
            // per controller.
            _logger = LogManager.OnPremLog.Instance;

            _loggedinEntity = new LoggedInEntityService(_dataAccess);
        }

        #endregion


        #region Actions

        /// <summary>
        /// endpoint for getting list of roles with optional query filter
        /// </summary>
        /// <param name="orgId">Organization id</param>
        /// <param name="sort">sorting field</param>
        /// <param name="ascend">Indicator of ascending or not</param>
        /// <param name="query">Query filter</param>
        /// <param name="page">Page index</param>
        /// <param name="limit">Number of items per page</param>
        /// <returns></returns>
        [HttpGet, HttpOptions, Route("{version:apiVersion}/{orgId}/roles")]
        [Authorization(AuthLevel.Org, new[] { "RoleManagement", "UserManagement", "ServerManagement" }, new[] { PermLevel.User, PermLevel.Admin, PermLevel.User })]
        public object GetRoles(string orgId, [FromUri]string sort = null, [FromUri]bool? ascend = null, [FromUri]string query = null, [FromUri]int? page = null, [FromUri]int? limit = null)
        {
            // declare log entry
            LogEntry log = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Org);
            // The log entry is created before the try so that both catch blocks and the finally
            // block can use it and its id.
            try
            {
                
                // Sort, direction, query and paging values are passed through unchanged, nulls
                // included; this action does no validation or defaulting of them.
                PaginatedData<Role> roles = _roleServices.GetRoleList(orgId, sort, ascend, query, page, limit);
                return ResponseHelper.CreateSuccessfulResponse(Request, roles);
            }
            catch (ApiException apiEx)
            {
                // An ApiException carries a specific ApiError, which is sent back to the client
                // as-is after being logged under this request's log id.
                _logger.LogException(log.id, LogLevel.Error, apiEx);
                return ResponseHelper.CreateResponseWithMessage(Request, apiEx.Error);
            }
            catch (Exception ex)
            {
                // Any other exception is logged in full, but the client sees only the generic
                // InternalServerError.
                _logger.LogException(log.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The finally block runs on success and on failure, so each request is recorded
                // once; the last argument is the payload stored with it, empty here because a list
                // query has no body.
                _logger.LogTrans(log, Request, RequestContext, "");
            }
        }
        
        /// <summary>
        /// endpoint for getting single role details
        /// </summary>
        /// <param name="orgId">Organization id</param>
        /// <param name="roleId">Role id</param>
        /// <returns></returns>        
        [HttpGet, HttpOptions, Route("{version:apiVersion}/{orgId}/roles/{roleId}")]
        [Authorization(AuthLevel.Org, "RoleManagement", PermLevel.User)]
        public object Get(string orgId, string roleId)
        {
            // declare log entry
            LogEntry log = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Org);
            // Same pattern as GetRoles, except that the role id is the payload logged in the
            // finally block.
            try
            {
                //get details of existing role
                Role role = _roleServices.GetRole(orgId, roleId);
                // Whatever GetRole returns is wrapped as a success; this action adds no not-found
                // check of its own.
                return ResponseHelper.CreateSuccessfulResponse(Request, role);
            }
            catch (ApiException apiEx)
            {
                _logger.LogException(log.id, LogLevel.Error, apiEx);
                return ResponseHelper.CreateResponseWithMessage(Request, apiEx.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(log.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                _logger.LogTrans(log, Request, RequestContext, roleId);
            }
        }
        
        /// <summary>
        /// endpoint for adding new role object
        /// </summary>
        /// <param name="orgId">Organization id</param>
        /// <param name="body">Request body object</param>
        /// <returns></returns>        
        [HttpPost, Route("{version:apiVersion}/{orgId}/roles/")]
        [Authorization(AuthLevel.Org, "RoleManagement", PermLevel.Admin)]
        public object Post(string orgId, [FromBody] Dictionary<string, string> body)
        {
            // declare log entry
            LogEntry log = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Org);
            // role_name is the only required key; any other keys in the body are ignored apart
            // from group_name.
            try
            {
                // check if body object is valid
                if (body == null || body.Count == 0 || !body.ContainsKey("role_name"))
                    throw new ApiException(ApiError.MissingParameters);

                // check if group name exists and already mapped
                string activeDirectoryGroupName = body.ContainsKey("group_name") ? body["group_name"].Trim() : null;

                // The group name is checked and mapped only when the key is present; a value that
                // trims to an empty string is still non-null and goes through both steps.
                if(activeDirectoryGroupName != null)
                {
                    // An empty role id is passed because the new id has not been generated yet;
                    // the check runs before RegisterRole, so a taken group name stops the request
                    // before any role is registered.
                    if (_roleServices.GroupNameAlreadyExists(orgId, string.Empty, activeDirectoryGroupName))
                    {
                        throw new ApiException(ApiError.ActiveDirectoryGroupNameAlreadyExists);
                    }
                }                

                //generate new role id
                string newRoleId = Guid.NewGuid().ToString();
                // The name is trimmed before registering, so " Admins " is stored as "Admins"; a
                // false result from RegisterRole is reported as DuplicateRoleFound.
                string newRoleName = body["role_name"].Trim();

                //add new role
                if (!_roleServices.RegisterRole(orgId, newRoleId, newRoleName))
                    throw new ApiException(ApiError.DuplicateRoleFound);

                // Mapping happens only after registration has succeeded, because it needs the
                // newly generated role id.
                if(activeDirectoryGroupName != null)
                {
                    _roleServices.MapActiveDirectoryGroup(orgId, newRoleId, activeDirectoryGroupName);
                }                

                // The reply carries only the generated role_id, which the client needs for later
                // calls on this role.
                return ResponseHelper.CreateSuccessfulResponse(Request, new { role_id = newRoleId });                
            }
            catch (ApiException apiEx)
            {
                _logger.LogException(log.id, LogLevel.Error, apiEx);
                return ResponseHelper.CreateResponseWithMessage(Request, apiEx.Error);
            }
            catch (Exception ex)
            {                
                _logger.LogException(log.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The whole request body dictionary is stored as the logged payload.
                _logger.LogTrans(log, Request, RequestContext, body);
            }
        }

        /// <summary>
        /// endpoint for updating role details
        /// </summary>
        /// <param name="orgId">Organization id</param>
        /// <param name="roleId">Role id</param>
        /// <param name="body">Request body object</param>
        /// <returns></returns>        
        [HttpPut, Route("{version:apiVersion}/{orgId}/roles/{roleId}")]
        [Authorization(AuthLevel.Org, "RoleManagement", PermLevel.Admin)]
        public object Put(string orgId, string roleId, [FromBody] Dictionary<string, object> body)
        {
            // declare log entry
            LogEntry log = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Org);
            try
            {
                // check if body object is valid
                if (body == null || body.Count == 0 || !body.ContainsKey("role_name"))
                    throw new ApiException(ApiError.MissingParameters);
                
                // A body without permissions is refused with InsufficientPermissionsForRolechange
                // rather than MissingParameters.
                if(!body.ContainsKey("permissions"))
                    throw new ApiException(ApiError.InsufficientPermissionsForRolechange);

                // With Json.NET, a JSON array inside a Dictionary<string, object> arrives as a
                // JArray and text arrives as a string; the "as" casts turn a missing, null or
                // differently typed value into null instead of throwing.
                string roleName = (body["role_name"] as string)?.Trim();
                JArray permissions = body["permissions"] as JArray;

                // Check if active directory group name param is present or not in request body
                string activeDirectoryGroupName = body.ContainsKey("group_name") ? (body["group_name"] as string)?.Trim() : null;

                // Unlike in Post, this check runs even when no group name was sent, and it
                // receives the id of the role being edited.
                if (_roleServices.GroupNameAlreadyExists(orgId, roleId, activeDirectoryGroupName))
                {
                    throw new ApiException(ApiError.ActiveDirectoryGroupNameAlreadyExists);
                }
                                
                //update role details
                bool isUpdated = _roleServices.UpdateRole(orgId, roleId, roleName, permissions);

                // A false result from UpdateRole stops the request before any group mapping runs.
                if (!isUpdated)
                    throw new ApiException(ApiError.RoleCouldNotBeUpdated);

                // When no group_name is sent, no group call is made, so any existing mapping is
                // left as it is.
                if(activeDirectoryGroupName == null)
                {
                    if (!isUpdated)
                        throw new ApiException(ApiError.RoleCouldNotBeUpdated);
                }
                else
                {
                    //Check for update/ insert Active Directory Group Name or not
                    Role role = _roleServices.GetRole(orgId, roleId);
                    // GetRole is read after UpdateRole; a role with no group yet gets a new
                    // mapping, and one that already has a group has it updated.
                    if(role.GroupName == null)
                    {
                        _roleServices.MapActiveDirectoryGroup(orgId, roleId, activeDirectoryGroupName);
                    }
                    else
                    {
                        _roleServices.UpdateActiveDirectoryGroup(orgId, roleId, activeDirectoryGroupName);
                    }
                }                

                // A successful update returns an OK message with the success flag set, not the
                // updated role.
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.OK, true);
            }
            catch (ApiException apiEx)
            {
                _logger.LogException(log.id, LogLevel.Error, apiEx);
                return ResponseHelper.CreateResponseWithMessage(Request, apiEx.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(log.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                _logger.LogTrans(log, Request, RequestContext, body);
            }
        }
        
        /// <summary>
        /// endpoint for deleting role
        /// </summary>
        /// <param name="orgId">Organization id</param>
        /// <param name="roleId">Role id</param>
        /// <returns></returns>        
        [HttpDelete, Route("{version:apiVersion}/{orgId}/roles/{roleId}")]
        [Authorization(AuthLevel.Org, "RoleManagement", PermLevel.Admin)]
        public object Delete(string orgId, string roleId)
        {
            // declare log entry
            LogEntry log = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Org);
            try
            {
                // A false result from DeleteRole becomes RoleCanNotDeleted, while exceptions from
                // it go to the catch blocks below.
                if (_roleServices.DeleteRole(orgId, roleId))
                    return ResponseHelper.CreateResponseWithMessage(Request, ApiError.OK, true);
                else
                    return ResponseHelper.CreateResponseWithMessage(Request, ApiError.RoleCanNotDeleted);
            }
            catch (ApiException apiEx)
            {
                _logger.LogException(log.id, LogLevel.Error, apiEx);
                return ResponseHelper.CreateResponseWithMessage(Request, apiEx.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(log.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The role id is the logged payload for this request.
                _logger.LogTrans(log, Request, RequestContext, roleId);
            }
        }
        
        /// <summary>
        /// endpoint for deleting multiple roles
        /// </summary>
        /// <param name="orgId">Organization id</param>
        /// <param name="roles">Roles</param>
        /// <returns></returns>        
        [HttpDelete, Route("{version:apiVersion}/{orgId}/roles")]
        [Authorization(AuthLevel.Org, "RoleManagement", PermLevel.Admin)]
        public HttpResponseMessage DeleteBulk(string orgId, [FromBody]List<Role> roles)
        {
            // declare log entry
            LogEntry log = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Org);
            try
            {
                // An empty org id or an empty or null list is rejected before any database lookup.
                if (string.IsNullOrEmpty(orgId) || (roles == null || roles.Count <= 0))
                    throw new ApiException(ApiError.MissingParameters);

                // The organization is validated once for the whole batch, not once per role.
                if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
                    throw new ApiException(ApiError.OrganizationNotFound);

                List<MessageModel> messages = new List<MessageModel>();
                var resourceManager = Localization.ResourceManager;
                foreach (Role role in roles)
                {
                    // Each role has its own try, so an ApiException on one role is recorded and
                    // the loop moves on. Other exception types are not caught here; they end the
                    // whole request through the outer catch, and roles deleted earlier in the loop
                    // stay deleted.
                    try
                    {
                        if (!_roleServices.DeleteRole(orgId, role.Id))
                        {
                            // Role cannot be deleted because mapped to users.
                            throw new ApiException(ApiError.RoleCanNotDeleted);
                        }
                    }
                    catch (ApiException ae)
                    {
                        Role tmpRole = null;

                        // For RoleCanNotDeleted the lookup is skipped, so ItemName stays null.
                        // Other errors call GetRole to fill in RoleKey, and anything thrown by
                        // that lookup escapes to the outer handlers because it sits inside the
                        // catch block.
                        if (ae.Error != ApiError.RoleCanNotDeleted)
                        {
                            tmpRole = _roleServices.GetRole(orgId, role.Id);
                        }

                        // Message is the localized resource text looked up by the ApiError name.
                        messages.Add(new MessageModel
                        {
                            Result = ae.Error,
                            Id = role.Id,
                            ItemName = tmpRole?.RoleKey,
                            Message = resourceManager.GetString(ae.Error.ToString())
                        });
                    }
                }

                bool isSuccess = false;
                // No messages means every deletion succeeded, so a single OK message is added and
                // the response is marked successful.
                if (messages.Count <= 0)
                {
                    messages.Add(new MessageModel
                    {
                        Result = ApiError.OK,
                        Message = resourceManager.GetString(ApiError.OK.ToString()),
                    });
                    isSuccess = true;
                }

                // Example: with 3 roles and 1 failure there is 1 message, which is not equal to 3,
                // so the result is SomeUnprocessedInput. With 3 failures it is UnprocessedInput,
                // and with 0 failures it is OK.
                return ResponseHelper.CreateMultipleMessageResponse(Request,
                    isSuccess
                        ? ApiError.OK
                        : (messages.Count == roles.Count
                            ? ApiError.UnprocessedInput
                            : ApiError.SomeUnprocessedInput),
                    messages, isSuccess);
            }
            catch (ApiException apiEx)
            {
                _logger.LogException(log.id, LogLevel.Error, apiEx);
                return ResponseHelper.CreateResponseWithMessage(Request, apiEx.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(log.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The submitted role list is stored as the logged payload.
                _logger.LogTrans(log, Request, RequestContext, roles);
            }
        }        

        /// <summary>
        /// endpoint for getting list of permissions
        /// </summary>
        /// <param name="orgId">Organization id</param>
        /// <param name="sort">sorting field</param>
        /// <param name="ascend">Indicator for ascending order</param>
        /// <param name="query">Query filter</param>
        /// <param name="page">Page index</param>
        /// <param name="limit">Number of items per page</param>
        /// <returns></returns>
        [HttpGet, HttpOptions, Route("{version:apiVersion}/{orgId}/permissions")]
        [Authorization(AuthLevel.Org, "RoleManagement", PermLevel.User)]
        public object GetPermissions(string orgId,[FromUri]string sort = null, [FromUri]bool? ascend = null, [FromUri]string query=null, [FromUri]int? page = null, [FromUri]int? limit = null)
        {
            // declare log entry
            LogEntry log = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Org);
            try
            {
                // Unlike GetRoles, the lookup also receives the current culture string, read when
                // the request runs, along with the pass-through paging arguments.
                PaginatedData<Permission> permissions = _roleServices.GetExistingPermissionList(orgId, HelperMethods.GetCurrentCultureString(),sort, ascend, query, page, limit);
                return ResponseHelper.CreateSuccessfulResponse(Request, permissions);
            }
            catch (ApiException apiEx)
            {
                _logger.LogException(log.id, LogLevel.Error, apiEx);
                return ResponseHelper.CreateResponseWithMessage(Request, apiEx.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(log.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // As with GetRoles, the list query has no body, so an empty payload is logged.
                _logger.LogTrans(log, Request, RequestContext, "");
            }
        }                

        #endregion

    }
}
