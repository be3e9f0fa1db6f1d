/*
 * Exposes Active Directory lookups over HTTP: organizational units under a parent, groups matching
 * a name, a connection test, a domain list, and clearing one org's cached groups. Most actions
 * follow the same path. They create a log entry, read the AD settings from app settings, build an
 * ActiveDirectoryDataAccess, wrap it in a new ActiveDirectoryService and return its result through
 * ResponseHelper. An ApiException becomes a response carrying its own error, and any other
 * exception becomes ApplicationError. The finally block writes the transaction log on every path.
 * The cache flush differs: it only edits the group dictionary held in HttpRuntime.Cache.
 */
using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.AuthFilters;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Models;
using Intel.Alrovel.Server.BL.Providers;
using Intel.Alrovel.Server.BL.Settings;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.Model;
using Microsoft.Web.Http;
using System;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Description;

namespace Intel.Alrovel.Server.API.Controllers
{
    /// <summary>
    /// Active Directory Controller
    /// </summary>
    [ApiVersion("1.0")]
    public class ActiveDirectoryController : ApiController
    {
        /// <summary>
        /// Obtained once per controller instance and shared with the logged-in-entity lookup, the
        /// org check in GetOrgUnits and the service built in TestConnection.
        /// </summary>
        readonly IDataAccess _dataAccess;
        /// <summary>
        /// The constructor leaves this null; each action that reads AD assigns a new service to it
        /// just before use.
        /// </summary>
        ActiveDirectoryService _activeDirectoryService;
        private readonly ILog _logger;
        private readonly LoggedInEntityService _loggedinEntity;

        /// <summary>
        /// Constructor
        /// </summary>
        public ActiveDirectoryController()
        {
            _dataAccess = DataAccessProvider.GetDataAccess();
            _logger = OnPremLog.Instance;
            // Every action uses this to resolve the caller's name for its log entry.
            _loggedinEntity = new LoggedInEntityService(_dataAccess);
        }

        /// <summary>
        /// Return organizational Units
        /// </summary>
        [HttpGet, HttpOptions]
        [Route("{version:apiVersion}/{orgId}/ad-ous/{parentOu}")]
        [Authorization(AuthLevel.App, "DeviceManagement", PermLevel.View)]
        public object GetOrgUnits(string orgId, string parentOu)
        {
            // The call id and log entry are created before the try, so entry is available to both
            // catch blocks and to LogTrans in finally. An exception raised here, or while
            // resolving the user name, is not turned into an ApiError response.
            var methodCallId = SecureIdentifier.CreateSecureGuid().ToString();
            LogEntry entry = _logger.SetEntry(methodCallId, orgId, _loggedinEntity.GetLoggedInUserName(this.Request, this.RequestContext), AuthLevel.App);
            try
            {
                // A null or empty orgId gives BadRequest before any lookup, and an orgId the
                // database does not know gives OrgNotFound.
                if (string.IsNullOrEmpty(orgId))
                {
                    throw new ApiException(ApiError.BadRequest);
                }

                if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
                {
                    throw new ApiException(ApiError.OrgNotFound);
                }

                var setting = new AppSettingSerializer();
                // The server setting holds one or more addresses separated by '|'. A missing
                // setting counts as empty, and empty pieces are dropped, so "dc1||dc2|" yields
                // ["dc1","dc2"]. Pieces made only of spaces are kept.
                var serverAddresses = ((string) setting.Deserialize(new AppSettingInfo{keyName = BLConstants.ActiveDirectoryConfigKeys.Server}) ?? string.Empty).Split(new []{'|'}, StringSplitOptions.RemoveEmptyEntries);
                // Each cast assumes the setting is stored as a string; any other type throws
                // InvalidCastException, which the generic catch reports as ApplicationError.
                var globalCatalogPort = (string) setting.Deserialize(new AppSettingInfo { keyName = BLConstants.ActiveDirectoryConfigKeys.GlobalCatalog });
                var username = (string)setting.Deserialize(new AppSettingInfo {keyName = BLConstants.ActiveDirectoryConfigKeys.Username});
                var password = (string)setting.Deserialize(new AppSettingInfo { keyName = BLConstants.ActiveDirectoryConfigKeys.Password });
                // A missing or unparsable UseSsl value leaves useSsl false, so SSL is requested
                // only when the setting parses as true, in any letter case.
                bool.TryParse((string)setting.Deserialize(new AppSettingInfo { keyName = BLConstants.ActiveDirectoryConfigKeys.UseSsl }), out bool useSsl);

                // Either a server address or a global catalog port is enough to pass. Only when
                // both are missing is AdConfigInvalid thrown; for example, no servers with port
                // "3268" passes.
                if (serverAddresses.Length == 0 && string.IsNullOrWhiteSpace(globalCatalogPort))
                {
                    throw new ApiException(ApiError.AdConfigInvalid);
                }
                var adDataAccess = new ActiveDirectoryDataAccess(serverAddresses, globalCatalogPort, username, password, useSsl);

                _activeDirectoryService = new ActiveDirectoryService(adDataAccess);
                // parentOu is passed to the service exactly as bound from the route segment.
                var ret = _activeDirectoryService.GetOrgUnitsFromParent(parentOu);
                return ResponseHelper.CreateSuccessfulResponse(this.Request, ret);
            }
            catch (ApiException ex)
            {
                // An ApiException carries its own error code, which is returned to the caller
                // unchanged.
                _logger.LogException(entry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(this.Request, ex.Error);
            }
            catch (Exception ex)
            {
                // Any other failure is logged in full but reported to the caller only as
                // ApplicationError.
                _logger.LogException(entry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(this.Request, ApiError.ApplicationError);
            }
            finally
            {
                // Runs after success and after either catch, so every request reaches the
                // transaction log, with the route value as extra detail.
                _logger.LogTrans(entry, this.Request, this.RequestContext, parentOu);
            }
        }

        /// <summary>
        /// Return matching Active Directory groups
        /// </summary>
        [HttpGet, HttpOptions]
        [Route("{version:apiVersion}/{orgId}/ad-groups/{group}")]
        [Authorization(AuthLevel.App, "RoleManagement", PermLevel.View)]
        public object GetGroup(string orgId, string group)
        {
            // Here orgId is used only to tag the log entry; it is not checked against the
            // database.
            var methodCallId = SecureIdentifier.CreateSecureGuid().ToString();
            LogEntry entry = _logger.SetEntry(methodCallId, orgId, _loggedinEntity.GetLoggedInUserName(this.Request, this.RequestContext), AuthLevel.App);

            try
            {
                // The same settings block appears in GetOrgUnits and TestConnection, while
                // GetDomains reads only the server list.
                var setting = new AppSettingSerializer();
                var serverAddresses = ((string)setting.Deserialize(new AppSettingInfo { keyName = BLConstants.ActiveDirectoryConfigKeys.Server }) ?? string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                var globalCatalogPort = (string)setting.Deserialize(new AppSettingInfo { keyName = BLConstants.ActiveDirectoryConfigKeys.GlobalCatalog });
                var username = (string)setting.Deserialize(new AppSettingInfo { keyName = BLConstants.ActiveDirectoryConfigKeys.Username });
                var password = (string)setting.Deserialize(new AppSettingInfo { keyName = BLConstants.ActiveDirectoryConfigKeys.Password });
                bool.TryParse((string)setting.Deserialize(new AppSettingInfo { keyName = BLConstants.ActiveDirectoryConfigKeys.UseSsl }), out bool useSsl);

                if (serverAddresses.Length == 0 && string.IsNullOrWhiteSpace(globalCatalogPort))
                {
                    throw new ApiException(ApiError.AdConfigInvalid);
                }
                var adDataAccess = new ActiveDirectoryDataAccess(serverAddresses, globalCatalogPort, username, password, useSsl);

                _activeDirectoryService = new ActiveDirectoryService(adDataAccess);
                var adGroups = _activeDirectoryService.FindMatchingActiveDirectoryGroup(group);
                return ResponseHelper.CreateSuccessfulResponse(this.Request, adGroups);
            }
            catch (ApiException ex)
            {
                _logger.LogException(entry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(this.Request, ex.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(entry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(this.Request, ApiError.ApplicationError);
            }
            finally
            {
                _logger.LogTrans(entry, this.Request, this.RequestContext, group);
            }
        }

        /// <summary>
        /// Test connection
        /// </summary>
        [HttpGet, HttpOptions]
        [Route("{version:apiVersion}/{orgId}/ad-test-connection/")]
        [Authorization(AuthLevel.App, "ServerManagement", PermLevel.View)]
        public object TestConnection(string orgId)
        {
            var methodCallId = SecureIdentifier.CreateSecureGuid().ToString();
            LogEntry entry = _logger.SetEntry(methodCallId, orgId, _loggedinEntity.GetLoggedInUserName(this.Request, this.RequestContext), AuthLevel.App);
            try
            {
                var setting = new AppSettingSerializer();
                var serverAddresses = ((string)setting.Deserialize(new AppSettingInfo { keyName = BLConstants.ActiveDirectoryConfigKeys.Server }) ?? string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                var globalCatalogPort = (string)setting.Deserialize(new AppSettingInfo { keyName = BLConstants.ActiveDirectoryConfigKeys.GlobalCatalog });
                var username = (string)setting.Deserialize(new AppSettingInfo { keyName = BLConstants.ActiveDirectoryConfigKeys.Username });
                var password = (string)setting.Deserialize(new AppSettingInfo { keyName = BLConstants.ActiveDirectoryConfigKeys.Password });
                bool.TryParse((string)setting.Deserialize(new AppSettingInfo { keyName = BLConstants.ActiveDirectoryConfigKeys.UseSsl }), out bool useSsl);

                if (serverAddresses.Length == 0 && string.IsNullOrWhiteSpace(globalCatalogPort))
                {
                    throw new ApiException(ApiError.AdConfigInvalid);
                }
                var adDataAccess = new ActiveDirectoryDataAccess(serverAddresses, globalCatalogPort, username, password, useSsl);

                // This service also receives the relational data access, and its TestConnection
                // gets the orgId, which the other AD calls do not pass.
                _activeDirectoryService = new ActiveDirectoryService(adDataAccess,_dataAccess);
                _activeDirectoryService.TestConnection(orgId);
                // Success with true is returned only when the service call returns without
                // throwing; any failure reaches the caller through the catch blocks.
                return ResponseHelper.CreateResponseWithMessage(this.Request, ApiError.Success, true);
            }
            catch (ApiException ex)
            {
                _logger.LogException(entry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(this.Request, ex.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(entry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(this.Request, ApiError.ApplicationError);
            }
            finally
            {
                _logger.LogTrans(entry, this.Request, this.RequestContext);
            }
        }

        /// <summary>
        /// Flush Active Directory cache
        /// </summary>
        [HttpDelete, HttpOptions]
        [Route("{version:apiVersion}/{orgId}/ad-cache-flush/")]
        [Authorization(AuthLevel.App, "ServerManagement", PermLevel.Admin)]
        public object FlushActiveDirectoryCache(string orgId)
        {
            var methodCallId = SecureIdentifier.CreateSecureGuid().ToString();
            LogEntry entry = _logger.SetEntry(methodCallId, orgId, _loggedinEntity.GetLoggedInUserName(this.Request, this.RequestContext), AuthLevel.App);

            try
            {
                // HttpRuntime.Cache returns null for a missing key, and then a new empty
                // dictionary is used and never stored, so the call changes nothing yet reports
                // success. The outer key is the orgId. If the entry holds another type, the cast
                // fails and the caller gets ApplicationError.
                var adGroups = (System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, CachedActiveDirectoryGroups>>)HttpRuntime.Cache["CachedActiveDirectoryGroups"] ?? new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, CachedActiveDirectoryGroups>>();
                if (adGroups.ContainsKey(orgId))
                {
                    // The org's inner dictionary is replaced inside the cached object itself, so
                    // later readers of that cache entry see no groups for this org. Other orgs are
                    // untouched, and an org with no entry is not added.
                    adGroups[orgId] = new System.Collections.Generic.Dictionary<string, CachedActiveDirectoryGroups>();
                }
                return ResponseHelper.CreateResponseWithMessage(this.Request, ApiError.Success, true);
            }
            catch (ApiException ex)
            {
                _logger.LogException(entry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(this.Request, ex.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(entry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(this.Request, ApiError.ApplicationError);
            }
            finally
            {
                _logger.LogTrans(entry, this.Request, this.RequestContext);
            }
        }

        /// <summary>
        /// Return AD domains
        /// </summary>
        [HttpGet, HttpOptions]
        [Route("{version:apiVersion}/{orgId}/ad-domains/")]
        [ResponseType(typeof(ResponseModel))]
        [Authorization(AuthLevel.App, "DeviceManagement", PermLevel.Admin)]
        public object GetDomains(string orgId)
        {
            var methodCallId = SecureIdentifier.CreateSecureGuid().ToString();
            LogEntry entry = _logger.SetEntry(methodCallId, orgId, _loggedinEntity.GetLoggedInUserName(this.Request, this.RequestContext), AuthLevel.App);
            try
            {
                var setting = new AppSettingSerializer();
                // This split keeps empty pieces, and the next line drops null, empty and
                // whitespace-only ones, so "a| |b" gives ["a","b"] where the other actions would
                // keep " ". The global catalog port is not read, so a port alone does not satisfy
                // this check.
                var serverAddresses = ((string)setting.Deserialize(new AppSettingInfo { keyName = BLConstants.ActiveDirectoryConfigKeys.Server }) ?? string.Empty).Split(new[] { '|' });
                var sanitized = serverAddresses.Where(s => !string.IsNullOrWhiteSpace(s)).ToArray();
                if (sanitized.Length == 0)
                {
                    throw  new ApiException(ApiError.AdConfigInvalid);
                }
                // Only the addresses are supplied: port, user name and password are null, and SSL
                // is set on regardless of the UseSsl setting.
                var data = new ActiveDirectoryDataAccess(sanitized, null, null, null, true);
                _activeDirectoryService = new ActiveDirectoryService(data);

                return ResponseHelper.CreateSuccessfulResponse(this.Request, _activeDirectoryService.GetAdDomains());
            }
            catch (ApiException ex)
            {
                _logger.LogException(entry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ex.Error);
            }
            catch (Exception ex)
            {
                _logger.LogException(entry.id, LogLevel.Error, ex);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.ApplicationError);
            }
            finally
            {
                _logger.LogTrans(entry, this.Request, this.RequestContext);
            }
        }
    }
}
