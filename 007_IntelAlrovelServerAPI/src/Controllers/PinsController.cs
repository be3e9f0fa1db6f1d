/*
 * Serves the organisation-scoped pin endpoints of API version 1.0. Devices can look up or request
 * a pin with their token, and admins can reserve a pin, bulk-reserve from an uploaded CSV, list
 * devices by pin, get a free pin, or reset a pin. Each action follows the same pattern: open a log
 * entry under a new secure id, hand the work to a DevicePinService built over the shared data
 * access, map an ApiException to its own error code and any other exception to
 * Internal_Server_Error, and write the transaction log in a finally block. Only the bulk action
 * reads orgs and devices directly through the data access and replies through the injected
 * response helper; the other actions use the static ResponseHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;

using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.AuthFilters;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Wrappers;
using Intel.Alrovel.Server.BL.Providers;

using Microsoft.Web.Http;

using Intel.Alrovel.Server.Globalization;
using System.Resources;

namespace Intel.Alrovel.Server.API.Controllers
{
    /// <summary>
    /// Binds every route below to version 1.0 through the {version:apiVersion} segment at the start
    /// of each route template.
    /// </summary>
    [ApiVersion("1.0")]
    public class PinsController : ApiController
    {
        /// <summary>
        /// Both constructors build the pin service from this same instance, so the service and the
        /// direct lookups in the bulk action read the same data source.
        /// </summary>
        private IData _dataAccess;
        private readonly ILog _logger;
        private readonly LoggedInEntityService _loggedinEntity;
        /// <summary>
        /// Only the bulk endpoint replies through this instance; every other endpoint calls the
        /// static ResponseHelper, so swapping this in tests affects only the bulk responses.
        /// </summary>
        private readonly IResponseHelper _request;
        /// <summary>
        /// Never injected: both constructors create it from whatever data access they received.
        /// </summary>
        private readonly DevicePinService _dps;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public PinsController()
        {
            // Takes the shared logger singleton and the provider's data access, then builds both
            // services from that one data access.
            _logger = OnPremLog.Instance;
            _dataAccess = DataAccessProvider.GetDataAccess();
            _dps = new DevicePinService(_dataAccess);
            _loggedinEntity = new LoggedInEntityService(_dataAccess);
            // The wrapper is assigned here so the bulk endpoint can call the same instance methods
            // as it does with a test double.
            _request = new ResponseHelperWrapper();
        }

        /// <summary>
        /// Constructor with dependency injections
        /// </summary>
        /// <param name="dataAccess">Leveraged for unit testing</param>
        /// <param name="logger">Leveraged for unit testing</param>
        /// <param name="loggedEntityService">Leveraged for unit testing</param>
        /// <param name="request">Leveraged for unit testing</param>
        public PinsController(IData dataAccess, ILog logger, LoggedInEntityService loggedEntityService, IResponseHelper request)
        {
            _dataAccess = dataAccess;
            _logger = logger;
            _loggedinEntity = loggedEntityService;
            _request = request;
            // The pin service is built from the injected data access rather than passed in, so
            // tests steer it through the IData they supply.
            _dps = new DevicePinService(dataAccess);
        }

        #region Endpoints

        // GET /{orgId}/pins/{pin}
        /// <summary>
        /// Gets device properties by providing pin
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="pin"></param>
        /// <returns></returns>
        [ResponseType(typeof(ResponseModel))]
        [Authorization(AuthLevel.Device)]
        [HttpGet, HttpOptions, Route("{version:apiVersion}/{orgId}/pins/{pin:int}")]
        public HttpResponseMessage LookupPin(string orgId, int pin)
        {

            // Runs before the try block, so an exception from resolving the device id here reaches
            // the caller without the error mapping or the finally logging below. The generated id
            // ties the LogException calls and the LogTrans call of this request together.
            LogEntry methodCall = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetDeviceIdByToken(orgId, Request), AuthLevel.Device);
            // Stays null when the request has no Token header, and the service then receives a
            // null device.
            Device device = null;

            // get the device token
            if (Request.Headers.Contains("Token"))
            {
                // Only the first value of the Token header is used if several are sent.
                device = new Device
                {
                    LongToken = Request.Headers.GetValues("Token").First()
                };

            }

            // If the lookup returns null, reading dp.Properties throws a NullReferenceException,
            // which the general catch turns into Internal_Server_Error.
            try
            {
                // lookup pin
                DeviceProperties dp = _dps.LookupPin(orgId, device, pin);
                // A result with a null or empty property set is reported as Invalid_Pin with
                // success false, not as a successful empty result.
                if (dp.Properties == null || dp.Properties.Count == 0)
                {
                    return ResponseHelper.CreateResponseWithMessage(Request, ApiError.Invalid_Pin, false);
                }
                // Only the property collection goes to the client, not the wrapping
                // DeviceProperties object.
                return ResponseHelper.CreateSuccessfulResponse(Request, dp.Properties);
            }
            catch (ApiException apiException)
            {
                // ApiExceptions carry their own error code, and that code is sent back to the
                // client in place of a generic server error.
                _logger.LogException(methodCall.id, LogLevel.Critical, apiException);
                return ResponseHelper.CreateResponseWithMessage(Request, apiException.Error, false);
            }
            catch (Exception exception)
            {
                _logger.LogException(methodCall.id, LogLevel.Critical, exception);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.Internal_Server_Error, false);
            }
            finally
            {
                // Runs on every exit path, including the early Invalid_Pin return, and records the
                // requested pin with the transaction.
                _logger.LogTrans(methodCall, Request, RequestContext, pin);
            }
        }

        // POST /{orgId}/pins/{pin} body: device-reserve-pin
        /// <summary>
        /// Reserves a pin to a device
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="pin"></param>
        /// <param name="device"></param>
        /// <returns></returns>
        [ResponseType(typeof(ResponseModel))]
        [Authorization(AuthLevel.Admin, "DeviceManagement", PermLevel.Write)]
        [HttpPost, Route("{version:apiVersion}/{orgId}/pins/{pin:int}")]        
        public HttpResponseMessage ReservePin(string orgId, int pin, [FromBody] DeviceReservePin device)
        {
            // For admin endpoints the log entry is keyed to the logged-in user name rather than to
            // a device id.
            LogEntry methodCall = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Admin);
            try
            {
                // The pin from the route overrides any pin in the body. For example, POST
                // .../pins/1234 with a body pin of 99 reserves 1234. A missing body is passed on
                // as null without any check here.
                if (device != null)
                {
                    device.Pin = pin;
                }

                // The whole DeviceProperties result is returned, unlike LookupPin, which unwraps
                // the property set.
                DeviceProperties dp = _dps.ReservePin(orgId, device);

                return ResponseHelper.CreateSuccessfulResponse(Request, dp);
            }
            catch (ApiException apiException)
            {
                _logger.LogException(methodCall.id, LogLevel.Critical, apiException);
                return ResponseHelper.CreateResponseWithMessage(Request, apiException.Error, false);
            }
            catch (Exception exception)
            {
                _logger.LogException(methodCall.id, LogLevel.Critical, exception);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.Internal_Server_Error, false);
            }
            finally
            {
                // Logs the body object after the route pin has been copied into it.
                _logger.LogTrans(methodCall, Request, RequestContext, device);
            }
        }

        // POST /{orgId}/pins-bulk
        /// <summary>
        /// Reserves a pin to a device - Bulk task
        /// every row / record in csv file is executed
        /// </summary>
        /// <param name="orgId"></param>
        /// <returns>MultipleMessage Response</returns>
        [ResponseType(typeof(ResponseModel))]
        [Authorization(AuthLevel.Admin, "DeviceManagement", PermLevel.Write)]
        [HttpPost, Route("{version:apiVersion}/{orgId}/pins-bulk")]
        public HttpResponseMessage ReservePin(string orgId)
        {
            // The bulk variant has the same route prefix as the single reserve but no pin segment;
            // it reads its input from a multipart upload.
            LogEntry methodCall = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Admin);
            try
            {
                // sanity check if orgId is provided
                if (string.IsNullOrEmpty(orgId))
                {
                    // Checked before any database access, so an empty org id never reaches
                    // GetOrgDetailsById.
                    throw new ApiException(ApiError.Invalid_query);
                }

                // check if the org is valid
                Org org = new Org
                {
                    OrgId = orgId
                };
                // The lookup result replaces the probe object. Both a null result and an org with
                // no name count as unknown and lead to No_such_org.
                org = _dataAccess.GetOrgDetailsById(org);

                if (org?.OrgName == null)
                {
                    throw new ApiException(ApiError.No_such_org); // not valid org
                }

                // the uploaded file is the part "UploadedFile" of the request's multipart content
                var uploadedFile = Request.Content.IsMimeMultipartContent() ? Request.Content.ReadAsMultipartAsync().Result.Contents.FirstOrDefault(c => c.Headers.ContentDisposition?.Name?.Trim('"') == "UploadedFile") : null;

                // check if uploaded file is empty
                if (uploadedFile == null)
                {
                    // Also reached when the request is not multipart at all, because the
                    // expression above yields null in that case. Both the multipart read and the
                    // stream read below block on .Result.
                    throw new ApiException(ApiError.Invalid_query);
                }

                // check if uploaded file is a csv
                if (!"text/csv".Equals(uploadedFile.Headers.ContentType?.MediaType) &&
                    !"application/vnd.ms-excel".Equals(uploadedFile.Headers.ContentType?.MediaType))
                {
                    // Only the declared media type is checked, not the content. A part with no
                    // Content-Type header fails both comparisons and is rejected.
                    throw new ApiException(ApiError.Invalid_CSV_Format);
                }

                // read the file
                string csv;
                // The whole file is read into memory as one string before parsing.
                using (System.IO.StreamReader reader = new System.IO.StreamReader(uploadedFile.ReadAsStreamAsync().Result))
                {
                    csv = reader.ReadToEnd();
                }

                // A file that parses to null or to zero records is rejected as a whole before any
                // row is processed.
                IEnumerable<DeviceCsvReservePin> enumerationOfInputFromCsv = CsvHelper.ReadCsv<DeviceCsvReservePin>(csv);
                if (enumerationOfInputFromCsv == null || !enumerationOfInputFromCsv.Any())
                {
                    throw new ApiException(ApiError.CSV_File_Invalid_Content);
                }
                // Materialised once so that the loop and the later count comparison use the same
                // records.
                List<DeviceCsvReservePin> csvRecords = enumerationOfInputFromCsv.ToList();

                // a place to store error messages
                DevicePinService _dps = new DevicePinService(_dataAccess);
                // Collects one entry for each rejected row; it stays empty when every row
                // succeeds.
                var AllMessages = new List<MessageModel>();

                // Message texts come from the resource manager, keyed by the enum name of the
                // error; for example, ApiError.Invalid_Pin is looked up as "Invalid_Pin".
                var manager = Localization.ResourceManager;

                // Rows run one after another and stay independent: an ApiException in one row is
                // recorded and the loop moves on. Any other exception leaves the loop and is
                // answered as Internal_Server_Error, and this method does not undo rows it has
                // already handled.
                foreach (DeviceCsvReservePin record in csvRecords)
                {
                    // A fresh object for each row keeps a previous row's DeviceId or Pin from
                    // carrying over into this row's call or error message.
                    DeviceReservePin device = new DeviceReservePin();

                    // Only ApiException is caught per row, so only those failures become entries
                    // in the message list.
                    try
                    {
                        // make sure a row is not missing any values
                        if (string.IsNullOrWhiteSpace(record?.Fqdn) || string.IsNullOrWhiteSpace(record.Pin))
                        {
                            // A null record, a blank Fqdn or a blank Pin cell rejects only this
                            // row.
                            throw new ApiException(ApiError.Invalid_query);
                        }
                        // we will need the deviceId
                        device.DeviceId = _dataAccess.GetDeviceByFqdn(new Device { OrgId = orgId, Fqdn = record.Fqdn })?.DeviceId;
                        // The device is looked up by FQDN within this org, so an FQDN that belongs
                        // to another org comes back as No_such_device.
                        if (string.IsNullOrEmpty(device.DeviceId))
                        {
                            throw new ApiException( ApiError.No_such_device );
                        }
                        // Reset Pin
                        if (record.Pin.Trim() == "*")
                        {
                            // A pin cell of "*" (surrounding spaces allowed) clears the device's
                            // pin instead of reserving one. The reset receives a dictionary
                            // holding only the deviceId key.
                            _dps.ResetPin(orgId, new Dictionary<string, string>() { { "deviceId", device.DeviceId } });

                        // set the pin
                        }
                        else { 
                            int result;
                            // Hyphens are removed before parsing, so "12-34" becomes "1234" and
                            // reserves 1234. Text that is still not an integer, such as "12a4",
                            // rejects this row with Invalid_Pin.
                            if (!int.TryParse(record.Pin.Replace("-", ""), out result)) //  Remove automatically added separators    
                            {                            
                                throw new ApiException(ApiError.Invalid_Pin);
                            }
                            device.Pin = result;
                            _dps.ReservePin(orgId, device);
                        }
                    }


                    catch (ApiException apiException)
                    {
                        _logger.LogException(methodCall.id, LogLevel.Critical, apiException);
                        // The entry identifies the row by FQDN. Id is still null when the row
                        // failed before its device was resolved, for example on a blank pin or an
                        // unknown FQDN.
                        AllMessages.Add(new MessageModel() { Result = apiException.Error, Id = device.DeviceId, ItemName = record?.Fqdn, Message = manager.GetString(apiException.Error.ToString())});
                    }
                }

                // make sure we say 'success' if there are no error messages
                bool success = false;
                // With no rejected rows, a single Success entry is added so the response always
                // carries at least one message.
                if (AllMessages.Count <= 0)
                {
                    AllMessages.Add(new MessageModel() { Result = ApiError.Success, Message = manager.GetString(ApiError.Success.ToString()) });
                    success = true;
                }

                // The overall code depends on how many rows failed. Zero failures gives Success.
                // If every row failed (for example 5 of 5), the code is Failure. A partial
                // failure, such as 2 of 5, gives Bulk_Upload_Rejected with success false, even
                // though the other 3 rows were processed.
                return _request.CreateMultipleMessageResponse(Request, success ? ApiError.Success :
                    AllMessages.Count == csvRecords.Count ? ApiError.Failure : ApiError.Bulk_Upload_Rejected,
                    AllMessages, success);
            }
            catch (ApiException apiException)
            {
                _logger.LogException(methodCall.id, LogLevel.Critical, apiException);
                // Failures outside the row loop, such as an unknown org, a missing file or bad CSV
                // content, reject the whole upload with one message.
                return _request.CreateResponseWithMessage(Request, apiException.Error, false);
            }
            catch (Exception exception)
            {
                _logger.LogException(methodCall.id, LogLevel.Critical, exception);
                return _request.CreateResponseWithMessage(Request, ApiError.Internal_Server_Error, false);
            }
            finally
            {
                // An empty string is logged in place of the uploaded CSV content.
                _logger.LogTrans(methodCall, Request, RequestContext, "");
            }
        }

        // GET /{orgId}/pins/random
        /// <summary>
        /// Gets random pin
        /// </summary>
        /// <param name="orgId"></param>
        /// <returns></returns>
        [ResponseType(typeof(ResponseModel))]
        [Authorization(AuthLevel.Admin, "DeviceManagement", PermLevel.Write)]
        [HttpGet, HttpOptions, Route("{version:apiVersion}/{orgId}/pins/random")]
        public HttpResponseMessage GetFreePin(string orgId)
        {
            // Gated by the DeviceManagement write permission even though it is a GET, as are
            // reserve and reset.
            LogEntry methodCall = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Admin);
            try
            {                    
                // The service picks the pin for this org; the controller only wraps its result.
                DeviceProperties dp = _dps.GetFreePin(orgId);
                return ResponseHelper.CreateSuccessfulResponse(Request, dp);
            }
            catch (ApiException apiException)
            {
                _logger.LogException(methodCall.id, LogLevel.Critical, apiException);
                return ResponseHelper.CreateResponseWithMessage(Request, apiException.Error, false);
            }
            catch (Exception exception)
            {
                _logger.LogException(methodCall.id, LogLevel.Critical, exception);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.Internal_Server_Error, false);
            }
            finally
            {
                _logger.LogTrans(methodCall, Request, RequestContext, "");
            }
        }

        // GET /{orgId}/pins
        /// <summary>
        /// Gets all devices by pins
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="hasPin"></param>
        /// <param name="isReserved"></param>
        /// <param name="unassigned"></param>
        /// <param name="sort"></param>
        /// <param name="ascend"></param>
        /// <param name="query"></param>
        /// <param name="page"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        [ResponseType(typeof(ResponseModel))]
        [Authorization(AuthLevel.Admin, "DeviceManagement", PermLevel.Read)]
        [HttpGet, HttpOptions, Route("{version:apiVersion}/{orgId}/pins")]
        public HttpResponseMessage GetAllDevicesByPins(string orgId, [FromUri] bool? hasPin = null, [FromUri] bool? isReserved = null, [FromUri]bool? unassigned = null,  [FromUri] string sort = null, [FromUri] bool? ascend = null, [FromUri] string query = null, [FromUri] int? page = null, [FromUri] int? limit = null)
        {
            // Needs only read permission, unlike the other admin pin actions.
            LogEntry methodCall = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Admin);
            try
            {
                // The filter, sort and paging values pass through unchanged and may each be null;
                // the service decides how to treat missing values.
                PaginatedData<DevicePin> list = _dps.GetAllDevicesByPins(orgId, hasPin, isReserved, sort, ascend, query, page, limit);
                return ResponseHelper.CreateSuccessfulResponse(Request, list);
            }
            catch (ApiException apiException)
            {
                _logger.LogException(methodCall.id, LogLevel.Critical, apiException);
                return ResponseHelper.CreateResponseWithMessage(Request, apiException.Error, false);
            }
            catch (Exception exception)
            {
                _logger.LogException(methodCall.id, LogLevel.Critical, exception);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.Internal_Server_Error, false);
            }
            finally
            {
                _logger.LogTrans(methodCall, Request, RequestContext, "");
            }
        }

        // POST /{orgId}/pins body : fqdn
        /// <summary>
        /// Request Pin
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        [ResponseType(typeof(ResponseModel))]
        [Authorization(AuthLevel.Device)]
        [HttpPost, Route("{version:apiVersion}/{orgId}/pins")]
        public HttpResponseMessage RequestPin(string orgId, [FromBody] Dictionary<string, dynamic> body)
        {
            // The device id used for logging is resolved from the token before the try block, so a
            // failure there skips the error mapping and the finally logging.
            LogEntry methodCall = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetDeviceIdByToken(orgId, Request), AuthLevel.Device);
            Device device = null;

            // As in LookupPin, a missing Token header leaves the device null, and the service is
            // called anyway.
            if (Request.Headers.Contains("Token"))
            {
                // the device token is fetched here, only to look for a pin
                device = new Device
                {
                    LongToken = Request.Headers.GetValues("Token").First()
                };
            }

            try
            {
                // The untyped body dictionary goes to the service as is; no keys are read or
                // checked here.
                DeviceProperties pin = _dps.RequestPin(orgId, device, body);
                return ResponseHelper.CreateSuccessfulResponse(Request, pin);
            }
            catch (ApiException apiException)
            {
                _logger.LogException(methodCall.id, LogLevel.Critical, apiException);
                return ResponseHelper.CreateResponseWithMessage(Request, apiException.Error, false);
            }
            catch (Exception exception)
            {
                _logger.LogException(methodCall.id, LogLevel.Critical, exception);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.Internal_Server_Error, false);
            }
            finally
            {
                // The raw request body is written to the transaction log.
                _logger.LogTrans(methodCall, Request, RequestContext, body);
            }
        }

        // PUT /{orgId}/pins body : deviceId
        /// <summary>
        /// Reset pin
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        [ResponseType(typeof(ResponseModel))]
        [Authorization(AuthLevel.Admin, "DeviceManagement", PermLevel.Write)]
        [HttpPut, Route("{version:apiVersion}/{orgId}/pins")]
        public HttpResponseMessage ResetPin(string orgId, [FromBody] Dictionary<string, string> body)
        {
            // Admin reset of a single device's pin, named in the body; the bulk "*" rows reach the
            // same service call.
            LogEntry methodCall = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Admin);
            try
            {
                // The body is copied into a case-insensitive dictionary, so "DeviceId" and
                // "deviceId" both match the service's lookup. A null body makes the Dictionary
                // constructor throw ArgumentNullException, which is answered as
                // Internal_Server_Error.
                _dps.ResetPin(orgId, new Dictionary<string, string>(body, StringComparer.OrdinalIgnoreCase));
                // On success only a Success message is returned, with no device data.
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.Success, true);
            }
            catch (ApiException apiException)
            {
                _logger.LogException(methodCall.id, LogLevel.Critical, apiException);
                return ResponseHelper.CreateResponseWithMessage(Request, apiException.Error, false);
            }
            catch (Exception exception)
            {
                _logger.LogException(methodCall.id, LogLevel.Critical, exception);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.Internal_Server_Error, false);
            }
            finally
            {
                // Logs the body as the client sent it, not the case-insensitive copy.
                _logger.LogTrans(methodCall, Request, RequestContext, body);
            }
        }
        #endregion
    }
}
