/*
 * Serves HTTP endpoints that read and update an org's server properties, plus an admin-level read
 * of the setup properties. Each action opens a log entry under a new secure GUID, builds a fresh
 * ServerPropertiesService over the shared data access object and a new TelemetryHelper, makes the
 * service call, and wraps the outcome with ResponseHelper. An ApiException is answered with its
 * own error code, and any other exception is answered with InternalServerError; both are logged
 * against the entry id. The finally block records the transaction whatever the outcome. The bulk
 * update applies items one by one and collects per-item failures instead of stopping at the first.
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
using System;
using System.Collections.Generic;
using System.Resources;
using System.Web.Http;
using Microsoft.Web.Http;

namespace Intel.Alrovel.Server.API.Controllers
{
    /// <summary>
    ///     Server Properties controller.
    /// </summary>
    [ApiVersion("1.0")]
    public class ServerPropertiesController : ApiController
    {
        /// <summary>
        /// Obtained once in the constructor and passed to every service and helper the actions
        /// create, so all of them work against the same backend object.
        /// </summary>
        private readonly IDataAccess _dataAccess;
        private readonly ILog _logger;
        /// <summary>
        /// Used only to resolve the caller's user name for the log entry; GetProperties does not
        /// use it.
        /// </summary>
        private readonly LoggedInEntityService _loggedinEntity;

        /// <summary>
        ///     Constructor getting access to the backend
        /// </summary>
        public ServerPropertiesController()
        {
            _dataAccess = DataAccessProvider.GetDataAccess();
            _logger = OnPremLog.Instance;
            _loggedinEntity = new LoggedInEntityService(_dataAccess);
        }

        /// <summary>
        ///     Gets all the Server properties. The user needs to have the Server Management read permission
        /// </summary>
        /// <returns>ApiError if not successful otherwise an array of Server properties</returns>
        [HttpGet]
        [Route("{version:apiVersion}/{orgId}/server-properties")]
        [Authorization(AuthLevel.OrganizationToken, PermEntity.ServerManagement, PermLevel.Read)]
        public object Get([FromUri] string orgId, [FromUri] string sort = null, [FromUri] bool? ascend = null, [FromUri] string query = null, [FromUri] int? page = null, [FromUri] int? limit = null)
        {
            // The entry's id links the exception log below with the transaction log in finally, so
            // one request's records can be matched.
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.OrganizationToken);
            try
            {
                // A new service is built for each request. It shares the data access object with
                // the TelemetryHelper.
                var serverPropertiesService = new ServerPropertiesService(_dataAccess, new TelemetryHelper(_dataAccess));

                // The sort, ascend, query, page and limit values are passed through as received,
                // nulls included; the service decides how to apply them.
                var serverProperties = serverPropertiesService.GetServerProperties(orgId, sort, ascend, query, page, limit);

                return ResponseHelper.CreateSuccessfulResponse(Request, serverProperties);
            }
            catch (ApiException ex)
            {
                // ApiException carries a specific ApiError, which is returned to the caller as is
                // rather than being collapsed into a generic failure.
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (Exception ex)
            {
                // Any other exception is logged in full, but the caller only receives
                // InternalServerError.
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // Runs after success and after either catch, so the transaction is logged even
                // when the call failed. An empty string is the logged payload for this read.
                _logger.LogTrans(logEntry, Request, RequestContext, "");
            }
        }

        /// <summary>
        ///     Gets Server Property by Key. The user needs to have the Server Management read permission
        /// </summary>
        /// <param name="orgId">The org whose Server Property is being queried</param>
        /// <param name="serverPropertyKey">The Server Property key in the org</param>
        /// <returns>ApiError if not successful otherwise an object of Server Property</returns>
        [HttpGet]
        [Route("{version:apiVersion}/{orgId}/server-properties/{serverPropertyKey}")]
        [Authorization(AuthLevel.OrganizationToken, PermEntity.ServerManagement, PermLevel.Read)]
        public object GetById([FromUri] string orgId, [FromUri] string serverPropertyKey)
        {
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.OrganizationToken);
            try
            {
                var serverPropertiesService = new ServerPropertiesService(_dataAccess, new TelemetryHelper(_dataAccess));

                // The serverPropertyKey from the route identifies the property within the org.
                var serverProperty = serverPropertiesService.GetServerPropertyByKey(orgId, serverPropertyKey);

                return ResponseHelper.CreateSuccessfulResponse(Request, serverProperty);
            }
            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, "");
            }
        }



        /// <summary>
        ///     Update Server Property. The user needs to have the Server Management write permission
        /// </summary>
        /// <param name="orgId">The org where the Server Property is being updated</param>
        /// <param name="serverPropertyUpdate">an object containing key, value, serverPropertyTitle and serverPropertyType</param>
        /// <returns>An ApiError with the response</returns>
        [HttpPut]
        [Route("{version:apiVersion}/{orgId}/server-properties")]
        [Authorization(AuthLevel.OrganizationToken, PermEntity.ServerManagement, PermLevel.Write)]
        public object Put([FromUri] string orgId, [FromBody] ServerPropertyUpdateModel serverPropertyUpdate)
        {
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.OrganizationToken);
            try
            {
                var serverPropertiesService = new ServerPropertiesService(_dataAccess, new TelemetryHelper(_dataAccess));

                serverPropertiesService.UpdateServerProperty(orgId, serverPropertyUpdate);

                // On success the caller gets an OK message with the success flag set, not the
                // updated property.
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.OK, true);
            }
            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The request body is logged as the transaction payload, even when the update
                // failed.
                _logger.LogTrans(logEntry, Request, RequestContext, serverPropertyUpdate);
            }
        }


        /// <summary>
        ///     Update Server Properties in bulk. The user needs to have the Server Management write permission
        /// </summary>
        /// <param name="orgId">The org where the Server Properties are being updated</param>
        /// <param name="serverPropertiesUpdate">a list of Server Property updates</param>
        /// <returns>ApiError.ok if successful otherwise apiError</returns>
        [HttpPut]
        [Route("{version:apiVersion}/{orgId}/server-properties-bulk")]
        [Authorization(AuthLevel.OrganizationToken, PermEntity.ServerManagement, PermLevel.Write)]
        public object PutInBulk([FromUri] string orgId, [FromBody] List<ServerPropertyUpdateModel> serverPropertiesUpdate)
        {
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.OrganizationToken);
            try
            {
                // Receives one entry for each update that failed with an ApiException; successful
                // items add nothing.
                var errors = new List<MessageModel>();
                // Failure messages are looked up in the localization resources, using the ApiError
                // name as the key.
                var resourceManager = Localization.ResourceManager;
                var serverPropertiesService = new ServerPropertiesService(_dataAccess, new TelemetryHelper(_dataAccess));

                // A null body makes this loop throw, and the outer general catch turns that into
                // InternalServerError.
                foreach (var update in serverPropertiesUpdate)
                {
                    // The inner catch keeps one failing item from stopping the rest. It handles
                    // only ApiException; any other exception escapes to the outer catch, which
                    // abandons the remaining items.
                    try
                    {
                        serverPropertiesService.UpdateServerProperty(orgId, update);
                    }
                    catch (ApiException ex)
                    {
                        ServerPropertyModel propData = null;

                        // When the key was not found there is no name to fetch, so ItemName stays
                        // null. If this lookup throws, the exception leaves the loop through the
                        // outer catch.
                        if (ex.Error != ApiError.ServerPropertyNotFound)
                        {
                            // get Server Property name
                            propData = serverPropertiesService.GetServerPropertyByKey(orgId, update.Key);
                        }

                        // The key doubles as the entry's Id, so the caller can see which item
                        // failed even when no name could be found.
                        errors.Add(new MessageModel
                        {
                            Result = ex.Error,
                            Id = update.Key,
                            ItemName = propData?.ServerPropertyName,
                            Message = resourceManager.GetString(ex.Error.ToString())
                        });
                    }
                }

                // Becomes true only when no item failed. In that case the list holds just the
                // single OK message added below.
                bool status = false;
                if (errors.Count <= 0)
                {
                    errors.Add(new MessageModel
                    {
                        Result = ApiError.OK,
                        Message = resourceManager.GetString(ApiError.OK.ToString())
                    });
                    status = true;
                }

                // The result code is chosen from the failure count. With 5 updates and 2 failures
                // it is UserBulkUpdateSomeFailed; with 5 of 5 failing it is
                // UserBulkUpdateAllFailed; with none failing it is OK. An empty list also ends
                // with OK, because errors stays empty until the OK entry is added. Each failed
                // item adds exactly one entry, so comparing the counts is enough.
                return ResponseHelper.CreateMultipleMessageResponse(Request, status ? ApiError.OK : errors.Count == serverPropertiesUpdate.Count ? ApiError.UserBulkUpdateAllFailed : ApiError.UserBulkUpdateSomeFailed, errors, status);
            }

            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The whole list of updates is logged as the payload, including items that
                // succeeded.
                _logger.LogTrans(logEntry, Request, RequestContext, serverPropertiesUpdate);
            }
        }

        /// <summary>
        ///     Gets setup Server properties.
        /// </summary>
        /// <param name="orgId">The org.</param>
        /// <returns>Server Properties list.</returns>
        [HttpGet]
        [HttpOptions]
        [Route("{version:apiVersion}/{orgId}/server-properties/setup")]
        [Authorization(AuthLevel.Admin)]
        public object GetProperties(string orgId)
        {
            // This action is authorized at Admin level, so no logged-in user is looked up and the
            // entry records an empty user name.
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, string.Empty, AuthLevel.Admin);
            try
            {
                var serverPropertiesService = new ServerPropertiesService(_dataAccess, new TelemetryHelper(_dataAccess));

                // This action calls the setup-specific service method, not the paged query used by
                // Get.
                var serverProperties = serverPropertiesService.GetSetupServerProperties(orgId);

                return ResponseHelper.CreateSuccessfulResponse(Request, serverProperties);
            }
            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The org id serves as the logged payload for this read.
                _logger.LogTrans(logEntry, Request, RequestContext, orgId);
            }
        }
    }
}
