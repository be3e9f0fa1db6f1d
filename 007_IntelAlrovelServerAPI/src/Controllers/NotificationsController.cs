/*
 * Serves a versioned GET endpoint that returns the notification list in the current culture's
 * language, filtered by the active flag. Each request gets a log entry keyed by a new secure
 * identifier and the logged-in user name, which the error handlers and the closing transaction log
 * reuse. Known API errors are answered with their own error, and other exceptions with a generic
 * server error.
 */
using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.AuthFilters;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Providers;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.Model;
using Microsoft.Web.Http;
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace Intel.Alrovel.Server.API.Controllers
{
    [ApiVersion("1.0")]
    public class NotificationsController : ApiController
    {
        private readonly IData _dataAccess;
        private readonly ILog _logger;
        private readonly LoggedInEntityService _loggedInEntity;

        public NotificationsController()
        {
            _logger = OnPremLog.Instance;
            _dataAccess = DataAccessProvider.GetDataAccess();
            // The logged-in entity service shares the same data access object as the notification
            // lookup.
            _loggedInEntity = new LoggedInEntityService(_dataAccess);
        }

        [HttpGet]
        [Route("{version:apiVersion}/notifications")]
        [Authorization(AuthLevel.DirectoryAndDirect)]
        public object Get([FromUri] bool active = true)
        {
            // Created before the try block so catch and finally can use it, but an exception
            // thrown here is not wrapped into a response.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), string.Empty,
               _loggedInEntity.GetLoggedInUserName(Request, RequestContext));

            try
            {
                var dataNotification = new NotificationService(_dataAccess);
                var lang = HelperMethods.GetCurrentCultureString();
                var result = dataNotification.GetNotificationList(lang, active);

                return ResponseHelper.CreateSuccessfulResponse(Request, result);
            }
            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error, false);
            }
            catch (Exception ex)
            {
                // The exception detail is only logged, not returned to the caller.
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.ServerError, false);
            }
            finally
            {
                // Runs after success or either failure, so every handled request is logged.
                _logger.LogTrans(logEntry, Request, RequestContext);
            }
        }
    }
}
