using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Description;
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

namespace Intel.Alrovel.Server.API.Controllers
{
    /// <summary>
    /// Metadata management API
    /// </summary>
    [ApiVersion("1.0")]
    public class MetadataController : ApiController
    {
        
        /// <summary>
        /// The services are built from the data-access provider in the constructor, so every
        /// request gets its own instances.
        /// </summary>
        private readonly ILog _logger;
        private readonly LoggedInEntityService _loggedinEntity;
        private readonly MetadataService _metadataService;

        public MetadataController()
        {
            var dataAccess = DataAccessProvider.GetDataAccess();
            _logger = OnPremLog.Instance;
            _loggedinEntity = new LoggedInEntityService(dataAccess);
            _metadataService = new MetadataService(dataAccess);
        }

        /// <summary>
        /// Returns the list of all available metadata
        /// </summary>
        /// <remarks>
        /// <para>Response: 400 BadRequest if is invalid number of page or limit</para> 
        /// <para>Response: 500 InternalServerError</para> 
        /// </remarks>
        /// <param name="orgId">OrganizationID GUID</param>
        /// <param name="sort">Sort Column name</param>
        /// <param name="ascend">Sort Ascending</param>
        /// <param name="query">Query whole Metatag SearchBox</param>
        /// <param name="page">Page number</param>
        /// <param name="limit">Limit per page</param>
        /// <returns>MetadataModel</returns>
        [HttpGet]
        [HttpOptions]
        [Route("{version:apiVersion}/{orgId}/metadata")]
        [Authorization(AuthLevel.DirectoryAndDirect, "DeviceManagement", PermLevel.ViewLevel)]
        [ResponseType(typeof(ResponseModel))]
        public object GetList([FromUri]string orgId, [FromUri]string sort = null, [FromUri]bool? ascend = null, [FromUri]string query = null, [FromUri]int? page = null, [FromUri]int? limit = null)
        {
            // The log entry is created outside the try block so that failures and the final
            // transaction log share one id. The orgId is recorded exactly as received.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext));
            try
            {
                var currentCulture = HelperMethods.GetCurrentCultureString();
                // Sorting, search and paging pass through unchecked. The service rejects a bad
                // page or limit with an ApiException, which becomes the 400 response below.
                var result = _metadataService.GetDeviceMetadataList(orgId, currentCulture, sort, ascend, query, page, limit);
                return ResponseHelper.CreateSuccessfulResponse(Request, result);
            }
            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                // An ApiException carries its own error code to the client. Any other exception is
                // hidden behind ServerError and only logged.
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
        /// Returns the list of all available metadata values of the device
        /// </summary>
        /// <remarks>
        /// <para>Response: 400 BadRequest if is invalid number of page or limit</para> 
        /// <para>Response: 500 InternalServerError</para> 
        /// </remarks>
        /// <param name="orgId">OrganizationID GUID</param>
		/// <param name="deviceId">Device ID (TargetID)</param>
        /// <param name="sort">Sort Column name</param>
        /// <param name="ascend">Sort Ascending</param>
        /// <param name="query">Query whole Metatag SearchBox</param>
        /// <param name="page">Page number</param>
        /// <param name="limit">Limit per page</param>
        /// <returns>MetadataModel</returns>
        [HttpGet]
        [HttpOptions]
        [Route("{version:apiVersion}/{orgId}/devices/{deviceId}/metadata")]
        [Authorization(AuthLevel.DirectoryAndDirect, "DeviceManagement", PermLevel.ViewLevel)]
        [ResponseType(typeof(ResponseModel))]
        public object GetValueList([FromUri]string orgId, string deviceId, [FromUri]string sort = null, [FromUri]bool? ascend = null, [FromUri]string query = null, [FromUri]int? page = null, [FromUri]int? limit = null)
        {
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext));
            try
            {
                var currentCulture = HelperMethods.GetCurrentCultureString();
                // The same as GetList, but scoped to a single device. The current culture selects
                // the localized text.
                var result = _metadataService.GetDeviceMetadataValueList(orgId, deviceId, currentCulture, sort, ascend, query, page, limit);
                return ResponseHelper.CreateSuccessfulResponse(Request, result);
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
        /// Insert a new metadata
        /// </summary>
        /// <remarks>
        /// <para>Response: 400 BadRequest if is invalid parameter</para> 
        /// <para>Response: 500 InternalServerError</para> 
        /// 
        /// ### Errors
        /// 401 - Duplicate mapping 
        /// 
        /// </remarks>
        /// <param name="orgId">OrganizationID GUID</param>
        /// <param name="metadataInfo">MetadataModel</param>
        /// <returns>MetadataModel</returns>
        [HttpPost]
        [HttpOptions]
        [Route("{version:apiVersion}/{orgId}/metadata")]
        [Authorization(AuthLevel.DirectoryAndDirect, "DeviceManagement", PermLevel.ModifyLevel)]
        [ResponseType(typeof(ResponseModel))]
        public object InsertMetadata(string orgId, MetadataValue metadataInfo)
        {
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext));
            try
            {
                // A missing or unparsable body binds to null. This check turns that into a 400
                // instead of a null dereference inside the service.
                if (metadataInfo == null)
                {
                    throw new ApiException(ApiError.InvalidInputFormat);
                }

                // The id assigned by the service is written back into the posted model, and that
                // model is echoed as the response body.
                metadataInfo.MetadataId = _metadataService.MetadataInsert(orgId, metadataInfo);
                
                return ResponseHelper.CreateSuccessfulResponse(Request, metadataInfo);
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
        /// Update a metadata
        /// </summary>
        /// <remarks>
        /// <para>Response: 400 BadRequest if is invalid parameter</para> 
        /// <para>Response: 500 InternalServerError</para> 
        /// 
        /// ### Errors
        /// None
        /// 
        /// </remarks>
        /// <param name="orgId">OrganizationID GUID</param>
        /// <param name="metadataId">Metadata ID</param>
        /// <param name="metadataInfo">Model</param>
        /// <returns>ResponseModel</returns>
        [HttpPut]
        [HttpOptions]
        [Route("{version:apiVersion}/{orgId}/metadata/{metadataId}")]
        [Authorization(AuthLevel.DirectoryAndDirect, "DeviceManagement", PermLevel.ModifyLevel)]
        [ResponseType(typeof(ResponseModel))]
        public object UpdateMetadata(string orgId, [FromUri]string metadataId, [FromBody]MetadataValue metadataInfo)
        {
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext));
            try
            {
                if (metadataInfo == null)
                {
                    throw new ApiException(ApiError.InvalidInputFormat);
                }
                // The id in the route overrides any id in the body, so the body cannot redirect
                // the update to another record.
                metadataInfo.MetadataId = metadataId;
                var result = _metadataService.MetadataUpdate(orgId, metadataInfo);

                // The service result goes into the message response with code OK, even when the
                // service reports false.
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.OK, result);
                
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
        /// Delete metadata in bulk
        /// </summary>
        /// <remarks>
        /// <para>Response: 400 BadRequest if is invalid parameter</para> 
        /// <para>Response: 401 Unauthorized if a user does not have permission at least one metadata</para> 
        /// <para>Response: 500 InternalServerError</para> 
        /// 
        /// ### Errors
        ///   
        ///  # Success Response Code 200 OK: 
        ///    **200**: The request has succeeded. 
        /// 
        ///  # Partial Success Response Code 199 OK: 
        ///    **199**: Not all parameter update successfully, check the Message content. 
        ///    
        ///  # Bad Request 400 OK: 
        ///    **1**: The requested resource was not found. 
        ///    **401**: Duplicate mapping
        ///    
        /// </remarks>
        /// <param name="orgId">OrganizationID GUID</param>
        /// <param name="metadataListInfo">List of MetadataModel</param>
        /// <returns>ResponseModel</returns>
        [HttpDelete]
        [HttpOptions] 
        [Route("{version:apiVersion}/{orgId}/metadata")]
        [Authorization(AuthLevel.DirectoryAndDirect, "DeviceManagement", PermLevel.ModifyLevel)]
        [ResponseType(typeof(ResponseModel))]
        public object DeleteMetadata(string orgId, [FromBody]List<MetadataValue> metadataListInfo)
        {
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext));
            try
            {
                // The service returns one message per item that was not deleted. An empty list
                // means every item was removed.
                var result = _metadataService.MetadataDeleteInBulk(orgId, metadataListInfo);
                var resource = Localization.ResourceManager;
                bool ignoreResult = false;

                // When nothing failed, a single localized OK message is added. ignoreResult tells
                // the response helper to treat the call as a full success.
                if (result.Count <= 0)
                {
                    result.Add(new MessageModel()
                    {
                        Result = ApiError.OK,
                        Message = resource.GetString(ApiError.OK.ToString())
                    });
                    ignoreResult = true;
                }
                // If every item came back as a failure, the response is NotAuthorized. If only
                // some did, it is NotAllDataHasBeenUpdated, the partial-success code. For example,
                // 3 items with 3 failures gives NotAuthorized, and 3 items with 1 failure gives
                // partial. A null list that produces failures throws here and becomes ServerError.
                return ResponseHelper.CreateMultipleMessageResponse(Request, ignoreResult ? ApiError.OK : 
                                            result.Count == metadataListInfo.Count ? ApiError.NotAuthorized : ApiError.NotAllDataHasBeenUpdated, result, ignoreResult);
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
        /// Update changes all the metadata values of that devices (synonym)
        /// </summary>
        /// <remarks>
        /// <para>Response: 400 BadRequest if is invalid parameter</para> 
        /// <para>Response: 401 Unauthorized if a user does not have permission at least one metadata</para> 
        /// <para>Response: 500 InternalServerError</para> 
        /// 
        /// ### Errors
        ///   
        ///  # Success Response Code 200 OK: 
        ///    **200**: The request has succeeded. 
        /// 
        ///  # Partial Success Response Code 199 OK: 
        ///    **199**: Not all parameter update successfully, check the Message content. 
        ///    
        ///  # Bad Request 400 OK: 
        ///    **1**: The requested resource was not found. 
        ///    
        /// </remarks>
        /// <param name="orgId">OrganizationID GUID</param>
		/// <param name="deviceId">Device ID (TargetID)</param>
        /// <param name="metadataListInfo">MetadataModel</param>
        /// <returns>MetadataModel</returns>
        [HttpPut]
        [HttpOptions]
        [Route("{version:apiVersion}/{orgId}/devices/{deviceId}/metadata")]
        [Authorization(AuthLevel.DirectoryAndDirect, "DeviceManagement", PermLevel.ModifyLevel)]
        [ResponseType(typeof(ResponseModel))]
        public object UpdateDeviceMetadataValue(string orgId, [FromUri]string deviceId, [FromBody]List<MetadataValue> metadataListInfo)
        {
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext));
            try
            {
                // Returns one message per value that could not be set for the device. An empty
                // list means all of them were applied.
                var result = _metadataService.MetadataChangeValueInBulk(orgId, deviceId, metadataListInfo);
                var resource = Localization.ResourceManager;
                bool ignoreResult = false;
                if (result.Count <= 0)
                {
                    result.Add(new MessageModel()
                    {
                        Result = ApiError.OK,
                        Message = resource.GetString(ApiError.OK.ToString())
                    });
                    ignoreResult = true;
                }
                // Uses the same status rule as DeleteMetadata. If every item failed, the response
                // is NotAuthorized. If only some failed, it is NotAllDataHasBeenUpdated. If none
                // failed, it is OK.
                return ResponseHelper.CreateMultipleMessageResponse(Request, ignoreResult ? ApiError.OK :
                    result.Count == metadataListInfo.Count ? ApiError.NotAuthorized : ApiError.NotAllDataHasBeenUpdated, result, ignoreResult);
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
        
    }
}
