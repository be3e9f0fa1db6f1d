/*
 * Gives service-level callers read access to all global properties or to one by id, and lets them
 * update one property's value by key. Each action creates a GlobalPropertiesService over the
 * shared data access and logs under the fixed name "Service Admin" with an empty org id. Like the
 * other controllers, it returns an ApiException's own code or InternalError for any other failure,
 * and writes the transaction log in finally.
 */
using System;
using System.Net.Http;
using System.Web.Http;
using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.AuthFilters;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Providers;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.API.Controllers
{
    public class GlobalPropertiesController : ApiController
    {
        /// <summary>
        /// Both are set once in the constructor. No logged-in entity lookup is kept, because the
        /// logged name is a fixed string.
        /// </summary>
        private readonly DA.IDataAccess _dataAccess;
        private readonly ILog _logger;
        public GlobalPropertiesController()
        {
            _dataAccess = DataAccessProvider.GetDataAccess();
            _logger = OnPremLog.Instance;
        }

        /// <summary>
        /// GET api/v{version}/global-properties
        /// </summary>
        /// <returns> 200 OK</returns>
        [Authorization(AuthLevel.ServiceLevel)]
        [HttpGet]
        [Route("{version:apiVersion}/global-properties")]
        public HttpResponseMessage Get()
        {
            // The org id is empty because these routes carry no organization, and the same
            // "Service Admin" name is written for every caller.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), string.Empty, "Service Admin", AuthLevel.Partner);

            try
            {
                GlobalPropertiesService globalPropertiesServices = new GlobalPropertiesService(_dataAccess);
                var globalPropertyList = globalPropertiesServices.GetGlobalProperties();
                // The service's list is returned whole; no paging or filtering is applied here.
                return ResponseHelper.CreateSuccessfulResponse(Request, globalPropertyList);
            }
            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error, false);
            }
            catch (Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalError, false);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, string.Empty);
            }
        }

        /// <summary>
        /// GET api/v{version}/global-properties/{propertyId}
        /// </summary>
        /// <returns> 200 OK</returns>
        [Authorization(AuthLevel.ServiceLevel)]
        [HttpGet]
        [Route("{version:apiVersion}/global-properties/{propertyId}")]
        public HttpResponseMessage GetById(string propertyId)
        {
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), string.Empty, "Service Admin", AuthLevel.Partner);

            try
            {
                GlobalPropertiesService globalPropertiesServices = new GlobalPropertiesService(_dataAccess);
                // propertyId comes straight from the route, and any ApiException the service
                // raises for it reaches the catch below with its own code.
                var globalProperty = globalPropertiesServices.GetGlobalPropertyById(propertyId);
                return ResponseHelper.CreateSuccessfulResponse(Request, globalProperty);
            }
            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error, false);
            }
            catch (Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalError, false);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, string.Empty);
            }
        }

        /// <summary>
        /// PUT api/v{version}/global-properties/
        /// </summary>
        /// <returns> 200 OK</returns>
        [Authorization(AuthLevel.ServiceLevel)]
        [HttpPut]
        [Route("{version:apiVersion}/global-properties/")]
        public HttpResponseMessage Put([FromBody]GlobalPropertyModel globalProperty)
        {
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), string.Empty, "Service Admin", AuthLevel.Partner);

            try
            {
                GlobalPropertiesService globalPropertiesServices = new GlobalPropertiesService(_dataAccess);
                // Only the key and value of the body are used. A null body throws
                // NullReferenceException here and is answered with InternalError.
                globalPropertiesServices.UpdateGlobalProperty(globalProperty.GlobalPropertyKey, globalProperty.GlobalPropertyValue);
                // Success returns an OK message, not the stored property.
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.OK, true);
            }
            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error, false);
            }
            catch (Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalError, false);
            }
            finally
            {
                // The update's body is not logged; an empty string is recorded as the payload, as
                // for the reads.
                _logger.LogTrans(logEntry, Request, RequestContext, string.Empty);
            }
        }
    }
}
