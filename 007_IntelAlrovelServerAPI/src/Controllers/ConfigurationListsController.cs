/*
 * Serves HTTP endpoints for an organization's full configuration lists: listing, fetching one,
 * deleting, creating one with its modules, linking modules to an existing version, and reporting
 * the status of such a link. Each action opens a log entry, mostly checks the org id, builds a new
 * ConfigurationListsService over the shared data access object, makes one service call and turns
 * the result into a response through ResponseHelper. An ApiException becomes a response carrying
 * its own error. In the create and link actions, duplicate-key database errors become an "in use"
 * error, and anything else becomes a system error. Inside the try, the finally block writes the
 * transaction log whether the call succeeded or failed.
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
using MySql.Data.MySqlClient;
using System;
using System.Data.SqlClient;
using System.Dynamic;
using System.Net.Http;
using System.Web.Http;

namespace Intel.Alrovel.Server.API.Controllers
{
    /// <summary>
    /// The "{version:apiVersion}" segment in each route below is matched against the version
    /// declared here, so a request must carry "1.0" in that position.
    /// </summary>
    [ApiVersion("1.0")]
    public class ConfigurationListsController : ApiController
    {
        /// <summary>
        /// One data access object serves org validation, the logged-in user lookup and every
        /// service instance the actions create.
        /// </summary>
        private readonly IDataAccess _dataAccess;
        private readonly ILog _logger;
        private readonly LoggedInEntityService _loggedinEntity;

        /// <summary>
        /// Dependencies come from a provider and a singleton logger rather than from constructor
        /// parameters, and the logged-in entity service is built on the same data access object.
        /// </summary>
        public ConfigurationListsController()
        {
            _dataAccess = DataAccessProvider.GetDataAccess();
            _logger = OnPremLog.Instance;
            _loggedinEntity = new LoggedInEntityService(_dataAccess);
        }

        /// <summary>
        /// Lists an organization's full configurations and also answers OPTIONS requests; sort,
        /// ascend, query, page and limit come from the query string and reach the service
        /// unchanged, with null meaning the value was not supplied.
        /// </summary>
        [HttpGet]
        [HttpOptions]
        [Route("{version:apiVersion}/{orgId}/full-configuration-lists")]
        [Authorization(AuthLevel.OrganizationAdmin, "DeviceManagement", PermLevel.ReadOnly)]
        public dynamic RetrievesFullConfigurations(string orgId, [FromUri] string sort = null, 
                [FromUri] bool? ascend = null,
                [FromUri] string query = null, 
                [FromUri] int? page = null, 
                [FromUri] int? limit = null)
        {
            // The new secure GUID identifies this request, so exception logs and the transaction
            // log can be matched. An invalid org returns before the try, so that case writes no
            // transaction log.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.SystemAdmin);

            if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
            {
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InvalidOrgId, false);
            }

            ConfigurationListsService curConfigurationListsService = new ConfigurationListsService(_dataAccess);

            try
            {
                // Paging, sorting and filtering are all left to the service; the controller does
                // no checks on page or limit.
                var dataToReturn = curConfigurationListsService.RetrieveFullConfigurations(orgId, sort, ascend, query, page, limit);

                return ResponseHelper.CreateSuccessfulResponse(Request, dataToReturn);
            }
            catch (ApiException curApiEx)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, curApiEx);
                // The error carried by the ApiException is passed through to the client, so the
                // service chooses the specific error code.
                return ResponseHelper.CreateResponseWithMessage(Request, curApiEx.Error,false);
            }
            catch (Exception curEx)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, curEx);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.SystemError, false);
            }
            finally
            {
                // There is no request body or id to record for a listing, so an empty string is
                // logged as the payload.
                _logger.LogTrans(logEntry, Request, RequestContext, "");
            }
        }

        /// <summary>
        /// Fetches a single full configuration. The id from the URL is not checked here and goes
        /// straight to the service.
        /// </summary>
        [HttpGet]
        [HttpOptions]
        [Route("{version:apiVersion}/{orgId}/full-configuration-lists/{id}")]
        [Authorization(AuthLevel.OrganizationAdmin, "DeviceManagement", PermLevel.ReadOnly)]
        public dynamic RetrievesFullConfiguration(string orgId, string id)
        {
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.OrganizationAdmin);

            if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
            {
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InvalidOrgId, false);
            }

            ConfigurationListsService curConfigurationListsService = new ConfigurationListsService(_dataAccess);

            try
            {
                var dataToReturn = curConfigurationListsService.RetrieveFullConfigurationById(orgId, id);

                return ResponseHelper.CreateSuccessfulResponse(Request, dataToReturn);
            }
            catch (ApiException curApiEx)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, curApiEx);
                return ResponseHelper.CreateResponseWithMessage(Request, curApiEx.Error,false);
            }
            catch (Exception curEx)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, curEx);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.SystemError, false);
            }
            finally
            {
                // The requested id is logged as the payload, so a failed lookup can be traced to
                // the id that caused it.
                _logger.LogTrans(logEntry, Request, RequestContext, id);
            }
        }

        /// <summary>
        /// Delete uses the collection route and takes the configuration id from the request body,
        /// not from the URL.
        /// </summary>
        [HttpDelete]
        [Route("{version:apiVersion}/{orgId}/full-configuration-lists")]
        [Authorization(AuthLevel.OrganizationAdmin, "DeviceManagement", PermLevel.ReadAndModify)]
        public dynamic Delete(string orgId, [FromBody] ConfigurationListsModel configurationInfo)
        {
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.OrganizationAdmin);

            if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
            {
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InvalidOrgId, false);
            }

            // The null-conditional chain sends a missing body, a missing id and a whitespace-only
            // id to the same error. For example, "  " trims to "" and is rejected. Only the check
            // uses the trimmed value; the untrimmed id is what reaches the service.
            if (string.IsNullOrEmpty(configurationInfo?.ConfigurationId?.Trim()))
            {
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.NullOrEmptyFields, false);
            }

            try
            {
                ConfigurationListsService configurationListsService = new ConfigurationListsService(_dataAccess);
                bool successDelete = configurationListsService.DeleteConfiguration(orgId, configurationInfo.ConfigurationId);

                // A false result from the service is reported as ConfigurationUnableDelete, which
                // is separate from the exception paths below.
                return successDelete
                    ? ResponseHelper.CreateResponseWithMessage(Request, ApiError.OkRequest, true)
                    : ResponseHelper.CreateResponseWithMessage(Request, ApiError.ConfigurationUnableDelete, false);
            }
            catch (ApiException curApiEx)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, curApiEx);
                return ResponseHelper.CreateResponseWithMessage(Request, curApiEx.Error,false);
            }
            catch (Exception curEx)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, curEx);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.SystemError, false);
            }
            finally
            {
                // The body is known to be non-null here, because a null body already returned
                // before the try.
                _logger.LogTrans(logEntry, Request, RequestContext, configurationInfo);
            }
        }

        /// <summary>
        /// Replaces the module links of the version named in the URL with those in the body.
        /// </summary>
        [HttpPut]
        [Route("{version:apiVersion}/{orgId}/full-configuration-lists/{versionId}")]
        [Authorization(AuthLevel.OrganizationAdmin, "DeviceManagement", PermLevel.ReadAndModify)]
        public dynamic LinkConfigurationToModules(string orgId, string versionId, [FromBody] FullConfigurationsModel fullConfigurations)
        {
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.OrganizationAdmin);
            // Unlike the read and delete endpoints, the org id is not validated here, so an
            // unknown org reaches the service and fails there or in the database. A false service
            // result is reported to the client as a failed request.
            try
            {
                ConfigurationListsService configurationListsService = new ConfigurationListsService(_dataAccess);
                bool LinkingSuccess = configurationListsService.AssignModulesToConfiguration(orgId, versionId, fullConfigurations);

                return LinkingSuccess
                    ? ResponseHelper.CreateResponseWithMessage(Request, ApiError.OkRequest, true)
                    : ResponseHelper.CreateResponseWithMessage(Request, ApiError.SystemError, false);
            }
            catch (SqlException sqlEx)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, sqlEx);
                // SQL Server error 2627 is a unique-constraint violation, which is reported as the
                // full configuration being in use; any other SQL Server error becomes a system
                // error.
                var error = sqlEx.Number == 2627 ? ApiError.FullConfigurationINUse : ApiError.SystemError;
                return ResponseHelper.CreateResponseWithMessage(Request, error, false);
            }
            catch (MySqlException mySqlEx)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, mySqlEx);
                // MySQL error 1062 is a duplicate entry and gets the same "in use" mapping as SQL
                // Server's 2627, so clients see one error whichever database is behind the data
                // access.
                return mySqlEx.Number == 1062
                    ? ResponseHelper.CreateResponseWithMessage(Request, ApiError.FullConfigurationINUse, false)
                    : ResponseHelper.CreateResponseWithMessage(Request, ApiError.SystemError, false);
            }
            catch (ApiException curApiEx)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, curApiEx);
                return ResponseHelper.CreateResponseWithMessage(Request, curApiEx.Error,false);
            }
            catch (Exception curEx)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, curEx);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.SystemError, false);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, fullConfigurations);
            }
        }

        /// <summary>
        /// Creates a configuration together with its modules and returns the new configuration id.
        /// </summary>
        [HttpPost]
        [Route("{version:apiVersion}/{orgId}/full-configuration-lists")]
        [Authorization(AuthLevel.OrganizationAdmin, "DeviceManagement", PermLevel.ReadAndModify)]
        public dynamic CreateConfigurationAndModules(string orgId, [FromBody] FullConfigurationsModel fullConfigurations)
        {
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.OrganizationAdmin);
            // Unlike the read and delete actions, validation here runs inside the try, so a
            // rejected request still gets a transaction log from the finally block.
            try
            {
                if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
                {
                    return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InvalidOrgId, false);
                }

                // An IsHub of -1 is treated as "not supplied". This check must run before the
                // range check; otherwise -1 would be reported as a bad value instead of a missing
                // field.
                if (fullConfigurations.IsHub==-1)
                {
                    return ResponseHelper.CreateResponseWithMessage(Request, ApiError.NullOrEmptyFields, false);
                }

                // IsHub must be 0 or 1. For example, 2 or -5 gives FullConfigurationBadIsHubValue,
                // while -1 never gets this far.
                if (fullConfigurations.IsHub > 1 || fullConfigurations.IsHub < 0)
                {
                    return ResponseHelper.CreateResponseWithMessage(Request, ApiError.FullConfigurationBadIsHubValue, false);
                }

                // A version name that is null, empty or only whitespace is rejected before the
                // service is called.
                if (string.IsNullOrWhiteSpace(fullConfigurations.VersionName))
                {
                    return ResponseHelper.CreateResponseWithMessage(Request, ApiError.NullOrEmptyFields, false);
                }

                ConfigurationListsService configurationListsService = new ConfigurationListsService(_dataAccess);
                ConfigurationListsModel configurationCreatedResponse = configurationListsService.CreateConfigurationAndModules(orgId, fullConfigurations);
                // An ExpandoObject is built so the response holds only the new id and a message,
                // not the whole model the service returned.
                dynamic myData = new ExpandoObject();
                myData.ConfigurationId = configurationCreatedResponse.ConfigurationId;
                myData.Message = "Success";

                return ResponseHelper.CreateSuccessfulResponse(Request, myData);
            }
            catch (SqlException sqlEx)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, sqlEx);
                // This uses the same duplicate-key mapping as the link action, so creating a
                // configuration whose unique values already exist reports it as in use.
                return sqlEx.Number == 2627
                    ? ResponseHelper.CreateResponseWithMessage(Request, ApiError.FullConfigurationINUse, false)
                    : ResponseHelper.CreateResponseWithMessage(Request, ApiError.SystemError, false);
            }
            catch (MySqlException mySqlEx)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, mySqlEx);
                return mySqlEx.Number == 1062
                    ? ResponseHelper.CreateResponseWithMessage(Request, ApiError.FullConfigurationINUse, false)
                    : ResponseHelper.CreateResponseWithMessage(Request, ApiError.SystemError, false);
            }
            catch (ApiException curApiEx)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, curApiEx);
                return ResponseHelper.CreateResponseWithMessage(Request, curApiEx.Error,false);
            }
            catch (Exception curEx)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, curEx);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.SystemError, false);
            }
            finally
            {
                _logger.LogTrans(logEntry, Request, RequestContext, fullConfigurations);
            }
        }

        /// <summary>
        /// Returns the migration status the service works out for linking the given modules to the
        /// version. It accepts OPTIONS requests, and it neither checks the org id nor maps
        /// duplicate-key errors.
        /// </summary>
        [HttpPost]
        [HttpOptions]
        [Route("{version:apiVersion}/{orgId}/full-configuration-lists/{versionId}/versionupdated-status")]
        [Authorization(AuthLevel.OrganizationAdmin, "DeviceManagement", PermLevel.ReadAndModify)]        
        public dynamic GetStatusByLinkConfigurationToModules(string orgId, string versionId, [FromBody] FullConfigurationsModel fullConfigurations)
        {
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext), AuthLevel.OrganizationAdmin);
            try
            {
                ConfigurationListsService configurationListsService = new ConfigurationListsService(_dataAccess);
                PropertiesMigrationStatus propPropertiesMigrationStatus = configurationListsService.GetStatusByAssignModulesToConfiguration(orgId, versionId, fullConfigurations);

            // The status object is returned whole as the success payload.
            return ResponseHelper.CreateSuccessfulResponse(Request, propPropertiesMigrationStatus);
            }
            catch (ApiException curApiEx)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, curApiEx);
                return ResponseHelper.CreateResponseWithMessage(Request, curApiEx.Error, false);
            }
            catch (Exception curEx)
            {
                _logger.LogException(logEntry.id, LogLevel.Error, curEx);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.SystemError, false);
            }
            finally
            {
              // Only the version id is logged, not the body, unlike the link action, which logs
              // the full model.
              _logger.LogTrans(logEntry, Request, RequestContext, versionId);
            }
        }
    }
}
