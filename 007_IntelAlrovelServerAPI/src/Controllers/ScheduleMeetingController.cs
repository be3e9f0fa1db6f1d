/*
 * Exposes versioned HTTP endpoints that read, register and delete scheduled meetings, attach a
 * device to a meeting or detach it, and return an org's calendar URI. Each request goes straight
 * to one ScheduleMeetingServices instance held by the controller. Every action has the same shape:
 * create a log entry keyed by a fresh secure GUID, call the service, build the response through
 * ResponseHelper, and write the transaction log in a finally block. An ApiException is answered
 * with the error code it carries, and any other exception is logged and answered as
 * InternalServerError. The device-related calls read the caller's token from a "Token" request
 * header and pass it to the service along with the org and meeting ids.
 */
using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.AuthFilters;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Providers;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.Model;
using System.Linq;
using System.Web.Http;
using Microsoft.Web.Http;

namespace Intel.Alrovel.Server.API.Controllers
{
    /// <summary>
    ///     Schedule Meeting Controller
    /// </summary>
    [ApiVersion("1.0")]
    public class ScheduleMeetingController : ApiController
    {
        /// <summary>
        /// Both the service and the logged-in entity helper are built on this handle, so all three
        /// use the same backend object.
        /// </summary>
        private readonly IDataAccess _dataAccess;
        /// <summary>
        /// Every action in this controller reuses this one scheduling service.
        /// </summary>
        private readonly ScheduleMeetingServices _scheduleMeetingServices;
        private readonly ILog _logger;
        private readonly LoggedInEntityService _loggedinEntity;

        /// <summary>
        ///     Schedule Meeting services
        /// </summary>
        public ScheduleMeetingController()
        {
            // Web API creates a controller for each request, so this set-up runs on every call.
            // The assignment order matters because the service and the entity helper both need
            // _dataAccess to be set first.
            _dataAccess = DataAccessProvider.GetDataAccess();
            _scheduleMeetingServices = new ScheduleMeetingServices(_dataAccess);
            _logger = OnPremLog.Instance;
            _loggedinEntity = new LoggedInEntityService(_dataAccess);
        }

        /// <summary>
        ///     This API returns schedule meeting information whose id is meetingId in the org whose id is orgId
        /// </summary>
        /// <param name="orgId">The org whose meeting is being queried</param>
        /// <param name="meetingId">The id of the meeting</param>
        /// <returns>ApiError if not successful otherwise the schedule meeting</returns>
        [HttpGet]
        [HttpOptions]
        [Route("{version:apiVersion}/{orgId}/meetings/{meetingId}")]
        [Authorization(AuthLevel.UserToken)]
        public object GetMeeting(string orgId, string meetingId)
        {
            // The log entry is created before the try block, so if resolving the device id from
            // the request throws, the exception is not turned into an ApiError response by this
            // action. The entry's id ties the exception logs to the transaction log written in
            // finally.
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetDeviceIdByToken(orgId, Request), AuthLevel.UserToken);
            try
            {
                // The service result goes to CreateSuccessfulResponse unchanged. A missing meeting
                // is reported as an error only if the service throws an ApiException for it.
                var scheduleMeeting = _scheduleMeetingServices.GetMeeting(orgId, meetingId);
                return ResponseHelper.CreateSuccessfulResponse(Request, scheduleMeeting);
            }
            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                // The code carried by the exception decides the response, so the service chooses
                // which ApiError the client sees.
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (System.Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                // Any exception that is not an ApiException is logged in full and answered with
                // the generic InternalServerError.
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // This runs after the return value has been computed, on success and on both
                // failure paths. The meetingId is recorded as the detail of the transaction.
                _logger.LogTrans(logEntry, Request, RequestContext, meetingId);
            }
        }

        /// <summary>
        ///     Get meeting by token.
        /// </summary>
        /// <param name="orgId">The org whose meeting is being queried</param>
        /// <returns>ApiError if not successful otherwise the schedule meeting</returns>
        [HttpGet]
        [HttpOptions]
        [Route("{version:apiVersion}/{orgId}/meetings/device-status")]
        [Authorization(AuthLevel.UserToken)]
        public object GetMeetingByLongToken(string orgId)
        {
            // Web API attribute routing ranks a literal segment above a parameter, so GET requests
            // for device-status reach this action rather than GetMeeting's {meetingId} route.
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetDeviceIdByToken(orgId, Request), AuthLevel.UserToken);
            try
            {
                string token = null;
                // HttpHeaders.GetValues throws when the header is absent, so a request without a
                // Token header falls into the general catch and gets InternalServerError. The
                // count check below only matters when the header is present.
                var tokenValue = Request.Headers.GetValues("Token");
                // If the header is present but has no values, token stays null and null is passed
                // to the service, which decides the outcome.
                if (!tokenValue.Count().Equals(0))
                {
                    // When the header is repeated, only its first value is used: two Token headers
                    // "a" and "b" give token "a".
                    token = tokenValue.First();
                }

                // The meeting is looked up by org and token, not by a meeting id in the path.
                var scheduleMeeting = _scheduleMeetingServices.GetMeetingByLongToken(orgId, token);
                return ResponseHelper.CreateSuccessfulResponse(Request, scheduleMeeting);
            }
            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (System.Exception ex)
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
        /// This API register a meeting
        /// </summary>
        /// <param name="orgId">The org where the meeting is registered</param>
        /// <param name="meetingId">The id of the meeting</param>
        /// <returns>ApiError.OK if successful otherwise ApiError</returns>
        [HttpPost]
        [HttpOptions]
        [Route("{version:apiVersion}/{orgId}/meetings/{meetingId}")]
        [Authorization(AuthLevel.UserToken)]
        public object RegisterMeeting(string orgId, string meetingId)
        {
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetDeviceIdByToken(orgId, Request), AuthLevel.UserToken);
            try
            {
                // The service reports registration as a bool. A false result is not an exception
                // and is answered below with a scheduler error code.
                var isMeetingRegistered = _scheduleMeetingServices.RegisterMeeting(orgId, meetingId);

                if (isMeetingRegistered)
                {
                    // On success the response carries ApiError.OK with the flag set to true, the
                    // same success shape the other write actions here use.
                    return ResponseHelper.CreateResponseWithMessage(Request, ApiError.OK, true);
                }

                // This is reached only when the service returns false without throwing.
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.SchedulerRegisterMeetingGeneralError);
            }
            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (System.Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, meetingId);
            }
        }

        /// <summary>
        /// This API Delete a meeting
        /// </summary>
        /// <param name="orgId">The org where the meeting is deleted</param>
        /// <param name="meetingId">The id of the meeting</param>
        /// <returns>ApiError.OK if successful otherwise ApiError</returns>
        [HttpDelete]
        [HttpOptions]
        [Route("{version:apiVersion}/{orgId}/meetings/{meetingId}")]
        [Authorization(AuthLevel.UserToken)]
        public object DeleteMeeting(string orgId, string meetingId)
        {
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetDeviceIdByToken(orgId, Request), AuthLevel.UserToken);
            try
            {
                // A false result from DeleteMeeting is answered with
                // SchedulerRegisterMeetingGeneralError, the same code RegisterMeeting uses for its
                // false case.
                var isMeetingDeleted = _scheduleMeetingServices.DeleteMeeting(orgId, meetingId);

                if (isMeetingDeleted)
                {
                    return ResponseHelper.CreateResponseWithMessage(Request, ApiError.OK, true);
                }

                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.SchedulerRegisterMeetingGeneralError);
            }
            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (System.Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, meetingId);
            }
        }

        /// <summary>
        /// This API assigns device to meeting
        /// </summary>
        /// <param name="orgId">The org where the meeting is</param>
        /// <param name="meetingId">The id of the meeting</param>
        /// <returns>ApiError.OK if successful otherwise ApiError</returns>
        [HttpPut]
        [HttpOptions]
        [Route("{version:apiVersion}/{orgId}/meetings/{meetingId}/devices/")]
        [Authorization(AuthLevel.UserToken)]
        public object AssignDevice(string orgId, string meetingId)
        {
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetDeviceIdByToken(orgId, Request), AuthLevel.UserToken);
            try
            {
                string token = null;
                // The header is handled as in GetMeetingByLongToken: a missing Token header throws
                // and becomes InternalServerError, an empty one leaves token null, and a repeated
                // one uses its first value.
                var tokenValue = Request.Headers.GetValues("Token");
                if (!tokenValue.Count().Equals(0))
                {
                    token = tokenValue.First();
                }

                // The token is passed to the service together with the org and meeting ids. A
                // false result becomes DeviceNotAssigned.
                var isDeviceAssigned = _scheduleMeetingServices.AssignDeviceToMeeting(orgId, meetingId, token);

                if (isDeviceAssigned)
                {
                    return ResponseHelper.CreateResponseWithMessage(Request, ApiError.OK, true);
                }

                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.DeviceNotAssigned);
            }
            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (System.Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, meetingId);
            }
        }

        /// <summary>
        /// This API is called to delete the device assigned for meeting booking
        /// </summary>
        /// <param name="orgId">The org where the meeting is</param>
        /// <param name="meetingId">The id of the meeting</param>
        /// <returns>ApiError.OK if successful otherwise ApiError</returns>
        [HttpDelete]
        [HttpOptions]
        [Route("{version:apiVersion}/{orgId}/meetings/{meetingId}/devices/")]
        [Authorization(AuthLevel.UserToken)]
        public object DeleteDevice(string orgId, string meetingId)
        {
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetDeviceIdByToken(orgId, Request), AuthLevel.UserToken);
            try
            {
                string token = null;
                // The Token header is read exactly as in AssignDevice.
                var tokenValue = Request.Headers.GetValues("Token");
                if (!tokenValue.Count().Equals(0))
                {
                    token = tokenValue.First();
                }

                // A false result is answered with DeviceNotAssigned, the same code AssignDevice
                // returns when assignment fails.
                var isDeviceDeleted = _scheduleMeetingServices.DeleteDeviceFromMeeting(orgId, meetingId, token);

                if (isDeviceDeleted)
                {
                    return ResponseHelper.CreateResponseWithMessage(Request, ApiError.OK, true);
                }

                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.DeviceNotAssigned);
            }
            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (System.Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, meetingId);
            }
        }


        /// <summary>
        ///     This API returns the calendar URI
        /// </summary>
        /// <param name="orgId">The org whose calendar URI is being queried</param>
        /// <returns>ApiError if not successful otherwise the calendar URI</returns>
        [HttpGet]
        [HttpOptions]
        [Route("{version:apiVersion}/{orgId}/meetings/uri")]
        [Authorization(AuthLevel.None)]
        public object GetMeetingUri(string orgId)
        {
            // The literal "uri" segment takes precedence over {meetingId} in attribute routing.
            // This action requires no authorization, and its log entry records an empty org id
            // even though orgId is in the route.
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), "", _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.None);
            try
            {
                // The route's orgId is the only input passed to the service.
                var scheduleMeetingUri = _scheduleMeetingServices.GetMeetingUri(orgId);
                return ResponseHelper.CreateSuccessfulResponse(Request, scheduleMeetingUri);
            }
            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (System.Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // No meeting id applies to this action, so an empty string is recorded as the
                // detail.
                _logger.LogTrans(logEntry, Request, RequestContext, "");
            }
        }
    }
}
