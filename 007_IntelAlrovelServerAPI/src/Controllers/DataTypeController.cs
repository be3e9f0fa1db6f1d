using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.AuthFilters;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Providers;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.Model;
using System;
using System.Web.Http;
using Microsoft.Web.Http;

namespace Intel.Alrovel.Server.API.Controllers
{
    /// <summary>
    ///     DataType controller.
    /// </summary>
    [ApiVersion("1.0")]
    public class DataTypeController : ApiController
    {
        private readonly IDataAccess _dataAccess;
        private readonly ILog _logger;
        private readonly LoggedInEntityService _loggedinEntity;

        /// <summary>
        ///     Constructor getting access to the backend
        /// </summary>
        public DataTypeController()
        {
            _dataAccess = DataAccessProvider.GetDataAccess();
            _logger = OnPremLog.Instance;
            _loggedinEntity = new LoggedInEntityService(_dataAccess);
        }

        /// <summary>
        ///     Gets all the data types for the specified org. The user needs to have the Device Management read permission
        /// </summary>
        /// <param name="orgId">The id of the org whose data types are being queried</param>
        /// <returns>ApiError if not successful otherwise a list of data types</returns>
        [HttpGet]
        [Route("{version:apiVersion}/{orgId}/data-types")]
        [Authorization(AuthLevel.OrganizationToken, PermEntity.DeviceManagement, PermLevel.Read)]
        public object Get([FromUri] string orgId)
        {
            // The org id and user name are recorded before the work starts, so a failure in the
            // lookups below is still logged against them.
            var logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.OrganizationToken);
            try
            {
                // A new service is created for each request over the shared data access object.
                var dataTypeService = new DataTypeService(_dataAccess);

                // The result is returned as it comes from the service. No filtering or paging is
                // done here.
                var dataTypes = dataTypeService.GetDataTypes(orgId);

                return ResponseHelper.CreateSuccessfulResponse(Request, dataTypes);
            }
            catch (ApiException ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, ex);
                // Any exception that is not an ApiException reaches the client only as
                // InternalServerError. The detail goes to the log under logEntry.id.
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // An empty string is logged as the request detail because this route reads no
                // resource id.
                _logger.LogTrans(logEntry, Request, RequestContext, "");
            }
        }
    }
}
