/*
 * Exposes versioned HTTP endpoints for reading, filtering, enabling and deleting an organization's
 * devices, and for reading a device's properties and version. Most actions follow one path: create
 * a log entry keyed by a new secure GUID and the logged-in user name, hand the route and query
 * values to a new DevicesService built on the shared data-access object, and wrap the result with
 * ResponseHelper. Service failures raised as ApiException return their own error code, while any
 * other exception becomes ApiGeneralFailure. The delete endpoint reads the raw body and routes it
 * to either a hub-based deletion helper or a per-device bulk deletion helper.
 */
using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.AuthFilters;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Providers;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.Globalization;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.Model;
using Microsoft.Web.Http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

namespace Intel.Alrovel.Server.API.Controllers
{
    /// <summary>
    /// Every action carries the Authorization attribute at UserAdmin level for DeviceManagement;
    /// the PUT and DELETE actions also require PermLevel.Edit.
    /// </summary>
    [ApiVersion("1.0")]
    public class DevicesController : ApiController
    {
        /// <summary>
        /// Obtained once per controller instance and passed to every DevicesService and to the
        /// logged-in-entity service, so all of them work against the same data-access object.
        /// </summary>
        private readonly IData _dataAccess;
        private readonly ILog _logger;
        /// <summary>
        /// Resolves the user name that each log entry is tagged with from the current request and
        /// request context.
        /// </summary>
        private readonly LoggedInEntityService _loggedinEntity;
        /// <summary>
        /// The parameterless constructor pulls its collaborators from DataAccessProvider and the
        /// OnPremLog singleton rather than receiving them as arguments.
        /// </summary>
        public DevicesController()
        {
            _dataAccess = DataAccessProvider.GetDataAccess();
            _logger = OnPremLog.Instance;
            _loggedinEntity = new LoggedInEntityService(_dataAccess);
        }

        /// <summary>
        /// get device info 
        /// </summary>
        /// <param name="version"></param>
        /// <param name="orgId"></param>
        /// <param name="deviceId"></param>
        /// <returns></returns>

        [HttpGet]
        [HttpOptions]
        [Route("{version:apiVersion}/{orgId}/devices/{deviceId}")]        
        [Authorization(AuthLevel.UserAdmin, ManagementType.DeviceManagement)]
        public HttpResponseMessage GetDevice(string orgId, [FromUri] string deviceId)
        {
            // A new GUID per request identifies this call's log entry; exceptions are logged under
            // logEntry.id so they can be matched with the transaction record written in finally.
            string guid = SecureIdentifier.CreateSecureGuid().ToString();
            LogEntry logEntry = _logger.SetEntry(guid, orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext));

            // Only DeviceId is set on the device; orgId travels to the service as a separate
            // argument to scope the lookup.
            Device device = new Device { DeviceId = deviceId };

            try
            {
                DevicesService ds = new DevicesService(_dataAccess);
                Device devicesReturned = ds.GetDevice(orgId, device);
                return ResponseHelper.CreateSuccessfulResponse(Request, devicesReturned);
            }
            catch (ApiException ex)
            {
                // ApiException has to be caught before Exception, since C# rejects a specific
                // catch placed after a general one; its Error code is sent back to the client
                // unchanged.
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error, false);
            }
            catch (Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                // Any non-API exception is reported only as ApiGeneralFailure; its details go to
                // the log, not to the client.
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.ApiGeneralFailure, false);
            }
            finally
            {
                // finally runs after success and after both failure paths, so every call records
                // its transaction, with the requested deviceId as the logged detail.
                _logger.LogTrans(logEntry, Request, RequestContext, deviceId);
            }
        }


        /// <summary>
        /// get device info 
        /// </summary>
        /// <param name="version"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        [HttpGet]
        [HttpOptions]
        [Route("{version:apiVersion}/{orgId}/devices")]        
        [Authorization(AuthLevel.UserAdmin, ManagementType.DeviceManagement)]
        public HttpResponseMessage GetDevices(string orgId, [FromUri] bool? unassigned = null, [FromUri] string sort = null, [FromUri] bool? ascend = null, [FromUri] string query = null, [FromUri] int? page = null, [FromUri] int? limit = null)
        {

            string guid = SecureIdentifier.CreateSecureGuid().ToString();
            LogEntry logEntry = _logger.SetEntry(guid, orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext));

            try
            {
                DevicesService ds = new DevicesService(_dataAccess);
                // Every query value is optional and is forwarded as given; with none supplied, the
                // service receives orgId followed by nulls.
                var result= ds.RetrievesDevices( orgId,  unassigned, sort,  ascend,  query,  page,  limit);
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
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.ApiGeneralFailure, false);
            }
            finally
            {
                // A list request has no single item to record, so an empty string is logged as the
                // detail.
                _logger.LogTrans(logEntry, Request, RequestContext, "");
            }
        }

        /// <summary>
        /// Shares the route and verb of GetDevices, but also takes deviceType from the query string
        /// and forwards it to the RetrievesDevices overload that accepts a device type.
        /// </summary>
        [HttpGet]
        [HttpOptions]
        [Route("{version:apiVersion}/{orgId}/devices")]
        [Authorization(AuthLevel.UserAdmin, ManagementType.DeviceManagement)]
        public HttpResponseMessage GetDevicesWithFilters(string orgId, [FromUri] int? deviceType, [FromUri] bool? unassigned = null, [FromUri] string sort = null, [FromUri] bool? ascend = null, [FromUri] string query = null, [FromUri] int? page = null, [FromUri] int? limit = null)
        {

            string guid = SecureIdentifier.CreateSecureGuid().ToString();
            LogEntry logEntry = _logger.SetEntry(guid, orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext));
            // A missing deviceType is answered with InvalidParameter before the try block, so this
            // path reaches no service call and writes no transaction record.
            if (deviceType == null) {
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InvalidParameter, false);

            }

            try
            {
                DevicesService ds = new DevicesService(_dataAccess);
                // The null check above guarantees a value for this cast.
                var result = ds.RetrievesDevices(orgId, unassigned, (int) deviceType, sort, ascend, query, page, limit);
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
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.ApiGeneralFailure, false);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, "");
            }
        }

        /// <summary>
        /// Takes a whole Device body, but the reply is built from the device that
        /// SetDeviceIsEnabled returns, not from the body.
        /// </summary>
        [HttpPut]
        [HttpOptions]
        [Route("{version:apiVersion}/{orgId}/devices/{deviceId}")]        
        [Authorization(AuthLevel.UserAdmin, ManagementType.DeviceManagement, PermLevel.Edit)]
        public HttpResponseMessage PutDeviceIsEnabled(string orgId, [FromUri] string deviceId, [FromBody] Device device)
        {
            string guid = SecureIdentifier.CreateSecureGuid().ToString();
            LogEntry logEntry = _logger.SetEntry(guid, orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext));

            // The route's deviceId overwrites any DeviceId in the body, so the URL decides which
            // device is changed; a null body is forwarded to the service as null.
            if (device != null)
            {
                device.DeviceId = deviceId;
            }

            try
            {
                var devicesService = new DevicesService(_dataAccess);

                // The service receives the body device with the route id applied and returns the
                // device that the reply below is built from.
                var deviceResponse = devicesService.SetDeviceIsEnabled(orgId, device);

                // The reply is an ExpandoObject holding a chosen subset of the returned device's
                // fields plus Message "Success", so a new Device field appears in this response
                // only if it is copied here.
                dynamic response = new ExpandoObject();
                response.DeviceId = deviceResponse.DeviceId;
                response.OrgId = deviceResponse.OrgId;
                response.NodeId = deviceResponse.NodeId;
                response.OuId = deviceResponse.OuId;
                response.Fqdn = deviceResponse.Fqdn;
                response.FriendlyName = deviceResponse.FriendlyName;
                response.LongToken = deviceResponse.LongToken;
                response.IsPaired = deviceResponse.IsPaired;
                response.LastCheckinUtc = deviceResponse.LastCheckinUtc;
                response.ExpireDatetimeUtc = deviceResponse.ExpireDatetimeUtc;
                response.ShortCode = deviceResponse.ShortCode;
                response.IsHub = deviceResponse.IsHub;
                response.Owner = deviceResponse.Owner;
                response.IsEnabled = deviceResponse.IsEnabled;
                response.Message = "Success";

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
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.ApiGeneralFailure, false);
            }
            finally
            {
                // Logs the request body with the route id applied, not the device returned by the
                // service.
                _logger.LogTrans(logEntry, Request, RequestContext, device);
            }
        }

        /// <summary>
        /// delete devices
        /// </summary>
        /// <param name="version"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>

        [HttpDelete]
        [Route("{version:apiVersion}/{orgId}/devices")]        
        [Authorization(AuthLevel.UserAdmin, ManagementType.DeviceManagement, PermLevel.Edit)]
        public async Task<HttpResponseMessage> Delete(string orgId)
        {
            string guid = SecureIdentifier.CreateSecureGuid().ToString();
            LogEntry logEntry = _logger.SetEntry(guid, orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext));

            HubModel hubInfo = null;
            List<Device> devices = null;

            // The body is read once as text so that it can be tried against two JSON shapes in
            // turn.
            string jsonRequest = await Request.Content.ReadAsStringAsync();

            try
            {
                // A JSON object deserializes as a HubModel, while a JSON array makes this call
                // throw and falls through to the list attempt; for example "{...}" ends in hubInfo
                // and "[{...},{...}]" ends in devices.
                hubInfo = JsonConvert.DeserializeObject<Model.HubModel>(jsonRequest);
            }
            catch
            {
                try
                {
                    devices = JsonConvert.DeserializeObject<List<Device>>(jsonRequest);
                }
                catch
                {
                    // A body that matches neither shape is reported as MissingMandatoryParameter.
                    return ResponseHelper.CreateResponseWithMessage(Request, ApiError.MissingMandatoryParameter, false);
                }
            }

            try
            {
                // The hub form is checked first; both values cannot be set, because the list is
                // parsed only after the hub parse failed. If both are null,
                // MissingMandatoryParameter is returned.
                if (hubInfo != null) return DeleteDevice(orgId, hubInfo);
                if (devices != null) return DeleteDeviceBulk(orgId, devices);
                else return ResponseHelper.CreateResponseWithMessage(Request, ApiError.MissingMandatoryParameter, false);
            }
            catch (ApiException ex)
            {
                // Unlike the other actions, Delete writes no transaction record; only exceptions
                // that reach these catch blocks are logged.
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error, false);
            }
            catch (Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.ApiGeneralFailure, false);
            }

        }

        /// <summary>
        /// Bulk delete devices by hub model.
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="hubInfo"></param>
        /// <returns></returns>
        private HttpResponseMessage DeleteDevice(string orgId, HubModel hubInfo)
        {
            // Every failure is turned into a response inside this helper, so exceptions from hub
            // deletion never reach Delete's catch blocks and are not logged. Success is reported
            // with a plain Success message.
            try
            {
                var service = new DevicesService(_dataAccess);
                var list = service.DeleteDevice(orgId, hubInfo);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.Success, true);
            }
            catch (ApiException apiEx)
            {
                return ResponseHelper.CreateResponseWithMessage(Request, apiEx.Error, false);
            }
            catch (Exception)
            {
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.ApiGeneralFailure, false);
            }
        }

        /// <summary>
        /// Bulk delete devices.
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="devices"></param>
        /// <returns></returns>
        private HttpResponseMessage DeleteDeviceBulk(string orgId, List<Device> devices)
        {
            try
            {
                var service = new DevicesService(_dataAccess);
                // Holds one MessageModel for each device that failed; successful deletions add
                // nothing.
                List<MessageModel> messages = new List<MessageModel>();

                // Message texts come from the localized resources, keyed by the ApiError name.
                var messageResources = Localization.ResourceManager;
                foreach (var device in devices)
                {
                    try
                    {
                        // Each device is deleted in its own try block, so one failure does not
                        // stop the rest of the batch.
                        service.DeleteDevice(orgId, device);
                    }
                    catch (ApiException apiEx)
                    {
                        // For DeviceNotFound, the name shown is the FriendlyName supplied in the
                        // request body; for other errors, the stored device is read to get its
                        // FriendlyName. An exception from that lookup leaves the loop, is answered
                        // by the outer catch blocks, and the messages gathered so far are dropped.
                        var friendlyName = device;
                        if (apiEx.Error != ApiError.DeviceNotFound)
                        {
                            friendlyName = service.GetDevice(orgId, device);
                        }

                        messages.Add(new MessageModel
                        {
                            Result = apiEx.Error,
                            Id = device.DeviceId,
                            ItemName = friendlyName?.FriendlyName,
                            Message = messageResources.GetString(apiEx.Error.ToString())
                        });
                    }
                }
                bool success = false;
                // With no failures, one Success message is added so the reply always carries at
                // least one message; an empty device list also reaches this branch and counts as
                // success.
                if (messages.Count <= 0)
                {
                    messages.Add(new MessageModel
                    {
                        Result = ApiError.Success,
                        Message = messageResources.GetString(ApiError.Success.ToString())
                    });
                    success = true;
                }
                // The overall code comes from the failure count. For 3 devices: 0 failures gives
                // Success, 3 failures give TargetNotFound (messages.Count == devices.Count), and 1
                // failure gives PartialFailure.
                return ResponseHelper.CreateMultipleMessageResponse(Request, success ? ApiError.Success : (messages.Count == devices.Count ? ApiError.TargetNotFound : ApiError.PartialFailure), messages, success);
            }
            catch (ApiException apiEx)
            {
                // Reached only by exceptions raised outside the per-device try, such as the
                // FriendlyName lookup.
                return ResponseHelper.CreateResponseWithMessage(Request, apiEx.Error, false);
            }
            catch (Exception)
            {
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.ApiGeneralFailure, false);
            }
        }


        /// <summary>
        /// get Device supported properties
        /// </summary>
        /// <param name="version"></param>
        /// <param name="orgId"></param>
        /// <param name="onlyPublic">if flase will bring also private device Profile</param>
        /// <returns>properties that have data value only!</returns>
        [HttpGet]
        [HttpOptions]
        [Route("{version:apiVersion}/{orgId}/devices-properties/{deviceId}")]
        [Authorization(AuthLevel.UserAdmin, ManagementType.DeviceManagement)]
        public HttpResponseMessage GetDeviceProperties(string orgId, [FromUri] string deviceId, [FromUri] bool onlyPublic = true)
        {
            string guid = SecureIdentifier.CreateSecureGuid().ToString();
            LogEntry logEntry = _logger.SetEntry(guid, orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext));

            // OrgId is set on the device as well as passed separately, and the whole device object
            // is what the finally block logs.
            Device device = new Device { DeviceId = deviceId, OrgId= orgId };
            var ds = new DevicesService(_dataAccess);

            try
            {
                // onlyPublic is true unless the query string sets it.
                var deviceProps = ds.GetDeviceProperties(orgId, device, onlyPublic);
                return ResponseHelper.CreateSuccessfulResponse(Request, deviceProps);
            }
            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error, false);
            }
            catch (Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.ApiGeneralFailure, false);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, device);
            }
        }


        [HttpGet]
        [HttpOptions]
        [Route("{version:apiVersion}/{orgId}/devices-version/{deviceId}")]        
        [Authorization(AuthLevel.UserAdmin, ManagementType.DeviceManagement)]
        public HttpResponseMessage GetDeviceVersion(string orgId, [FromUri] string deviceId)
        {
            string guid = SecureIdentifier.CreateSecureGuid().ToString();
            LogEntry logEntry = _logger.SetEntry(guid, orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext));

            Device device = new Device { DeviceId= deviceId };
            var ds = new DevicesService(_dataAccess);

            try
            {
                // Whatever GetDeviceVersion returns is serialized directly as the success payload.
                var version = ds.GetDeviceVersion(orgId, device);
                return ResponseHelper.CreateSuccessfulResponse(Request, version);
            }
            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error, false);
            }
            catch (Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.ApiGeneralFailure, false);
            }
            finally
            {
                // Like GetDevice, this action logs the requested deviceId as the transaction
                // detail, whatever the outcome.
                _logger.LogTrans(logEntry, Request, RequestContext, deviceId);
            }
        }
    }
}
