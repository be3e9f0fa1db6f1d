/*
 * Exposes an organization's subscriptions over HTTP: a paginated, filtered list, a single
 * subscription, activation of a subscription, and the organization's subscription quantity. Each
 * action creates a correlation id, opens a log entry for the organization and the logged-in user,
 * and delegates to SubscriptionService. ApiException is answered with the error it carries, and
 * any other exception with an internal server error. The transaction log is written in a finally
 * block, so it runs on both success and failure.
 */
using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.AuthFilters;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Providers;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.Model;
using System;
using System.Configuration;
using System.Net;
using System.Web.Http;

namespace Intel.Alrovel.Server.API.Controllers
{
    /// <summary>
    /// Every route is scoped under an organization id, and each action's Authorization attribute
    /// requires organization-level SubscriptionManagement permission: Read for queries and Create
    /// for activation.
    /// </summary>
    public class SubscriptionsController : ApiController
    {
        private readonly ILog _logger;
        private readonly IDataAccess _dataAccess;
        /// <summary>
        /// Cache-backed data layer that wraps _dataAccess; in this controller only
        /// SubscriptionQuantity reads through it.
        /// </summary>
        private readonly IData _data;
        /// <summary>
        /// Shared service built directly on _dataAccess, so the list, get and activate actions
        /// bypass the cache.
        /// </summary>
        private readonly SubscriptionService _subscriptionService;
        /// <summary>
        /// Resolves the logged-in user's name for each log entry.
        /// </summary>
        private readonly LoggedInEntityService _loggedinEntity;

        public SubscriptionsController()
        {
            // The logger and raw data access are set before the try block, so they stay usable for
            // logging even if the later construction fails.
            _logger = OnPremLog.Instance;
            _dataAccess = DataAccessProvider.GetDataAccess();

            try
            {
                // The Redis instance list comes from the redisInstances app setting. If this or
                // either of the next two constructions throws, any fields not yet assigned stay
                // null and the exception is only logged under a fresh id.
                _data = new CacheDataAccess(ConfigurationManager.AppSettings["redisInstances"], _dataAccess, RedisConnection.Instance, new DateTimeWrapper());
                _subscriptionService = new SubscriptionService(_dataAccess);
                _loggedinEntity = new LoggedInEntityService(_dataAccess.GetDbDataAccess());
            }
            catch (Exception ex)
            {
                _logger.LogException(SecureIdentifier.CreateSecureGuid().ToString(), LogLevel.Error, ex);
            }
        }

        /// <summary>
        /// returns subscriptions paginated and filtered
        /// </summary>
        /// <param name="sort">field to order matches by</param>
        /// <param name="ascend">condition to whether to order matches ascending or described by sort, default true</param>
        /// <param name="query">the text to filter key value paires of params</param>
        /// <param name="page">current page number</param>
        /// <param name="limit">current limit of records per page number</param>
        /// <returns>OK 200 with paginated result containing the matching subscriptions</returns>
        /// <returns>InternalServerEror 500</returns>
        // GET /subscriptions
        [HttpGet]
        [Authorization(AuthLevel.Organization, "SubscriptionManagement", PermLevel.Read)]
        [Route("{version:apiVersion}/{orgId}/subscriptions")]
        public object GetByOrgId([FromUri] string orgId, [FromUri] string sort = null, [FromUri] bool? ascend = null, [FromUri] string query = null, [FromUri] int? page = null, [FromUri] int? limit = null)
        {
            string correlationId = SecureIdentifier.CreateSecureGuid().ToString();
            // Every exception logged below is tied to this entry's id, and the finally block hands
            // the same entry to LogTrans.
            LogEntry logEntry = _logger.SetEntry(correlationId, orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Organization);
            try
            {
                // Sort, ascend, query, page and limit are passed to the service exactly as
                // received, including nulls when they are omitted from the query string.
                PaginatedData<AlrovelCloudSubscription> result = _subscriptionService.GetSubscriptionsByOrgId(orgId, sort, ascend, query, page, limit);
                return ResponseHelper.CreateSuccessfulResponse(Request, result);
            }
            catch (ApiException ae)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ae);

                return ResponseHelper.CreateResponseWithMessage(Request, ae.Error, false);
            }
            catch (Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError, false);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, "");
            }
        }

        /// <summary>
        /// returns subscription 
        /// </summary>
        /// <param name="id">id of the subscription</param>
        /// <returns>OK 200 with with the subscription</returns>
        /// <returns>InternalServerEror 500</returns>
        // GET /subscriptions/{id}
        [HttpGet]
        [Authorization(AuthLevel.Organization, "SubscriptionManagement", PermLevel.Read)]
        [Route("{version:apiVersion}/{orgId}/subscriptions/{id}")]
        public object GetSubscriptionById([FromUri] string orgId, [FromUri] string id)
        {
            string correlationId = SecureIdentifier.CreateSecureGuid().ToString();
            LogEntry logEntry = _logger.SetEntry(correlationId, orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Organization);
            try
            {
                // The organization id goes to the service along with the subscription id, so the
                // lookup is made within that organization.
                var result = _subscriptionService.GetSubscription(orgId, id);
                return ResponseHelper.CreateSuccessfulResponse(Request, result);
            }
            catch (ApiException ae)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ae);

                return ResponseHelper.CreateResponseWithMessage(Request, ae.Error, false);
            }
            catch (Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError, false);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, "");
            }
        }

        /// <summary>
        /// activate a subscription
        /// </summary>
        /// <param name="orgId">orgId</param>
        /// <param name="subscriptionModel">subscription</param>
        /// <returns>OK 200 with with the subscription id</returns>
        /// <returns>InternalServerEror 500</returns>
        // PUT /subscriptions
        [HttpPut]
        [Authorization(AuthLevel.Organization, "SubscriptionManagement", PermLevel.Create)]
        [Route("{version:apiVersion}/{orgId}/subscriptions")]
        public object ActivateSubscription([FromUri] string orgId, [FromBody] AlrovelCloudSubscription subscriptionModel)
        {
            string correlationId = SecureIdentifier.CreateSecureGuid().ToString();
            LogEntry logEntry = _logger.SetEntry(correlationId, orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Organization);
            try
            {
                // Activation takes the body model as given; any checks on it happen inside the
                // service.
                var id = _subscriptionService.ActivateSubscription(orgId, subscriptionModel);
                // The response body is an object with a single id property holding the value the
                // service returned.
                return ResponseHelper.CreateSuccessfulResponse(Request, new { id });
            }
            catch (ApiException ae)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ae);

                return ResponseHelper.CreateResponseWithMessage(Request, ae.Error, false);
            }
            catch (Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError, false);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, "");
            }
        }

        /// <summary>
        /// returns the subscription quantity of the organization
        /// </summary>
        /// <param name="orgId">orgId</param>
        /// <returns>OK 200 with the subscription quantity</returns>
        /// <returns>InternalServerEror 500</returns>
        // GET /subscriptions/quantity
        [HttpGet]
        [Authorization(AuthLevel.Organization, "SubscriptionManagement", PermLevel.Read)]
        [Route("{version:apiVersion}/{orgId}/subscriptions/quantity")]
        public object SubscriptionQuantity([FromUri] string orgId)
        {
            string correlationId = SecureIdentifier.CreateSecureGuid().ToString();
            LogEntry logEntry = _logger.SetEntry(correlationId, orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.Organization);
            try
            {
                // Unlike the other actions, this builds a new service per call over the
                // cache-backed _data instead of the shared service over _dataAccess.
                SubscriptionService ss = new SubscriptionService(_data);
                // The false flag is forwarded unchanged to GetSubscriptionQuantity.
                AlrovelCloudSubscriptionQuantity result = ss.GetSubscriptionQuantity(orgId, false);
                return ResponseHelper.CreateSuccessfulResponse(Request, result);
            }
            catch (ApiException ae)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ae);

                return ResponseHelper.CreateResponseWithMessage(Request, ae.Error, false);
            }
            catch (Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError, false);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, "");
            }
        }
    }
}
