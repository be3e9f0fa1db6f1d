#region Using directives

using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.AuthFilters;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Providers;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.BL.Wrappers;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Globalization;
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.Model;
using Microsoft.Web.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Resources;
using System.Security.Claims;
using System.Web.Http;

#endregion

namespace Intel.Alrovel.Server.API.Controllers
{
    /// <summary>
    ///     Controller containing API methods for interaction with groups of devices.
    /// </summary>
    [ApiVersion("1.0")]
    public class TreesController : ApiController
    {
        #region Members

        /// <summary>
        /// Data access shared by every TreeChildrenService this controller creates and by the
        /// HelperMethods.ValidateOrgId checks.
        /// </summary>
        private readonly IData _dataAccess;

        /// <summary>
        /// Logger used for the per-request entry, exception logging at DEBUG level and the final
        /// transaction log.
        /// </summary>
        private readonly ILog _logger;

        /// <summary>
        /// Resolves the user name written into each request's log entry from the request and its
        /// context.
        /// </summary>
        private readonly LoggedInEntityService _loggedinEntity;

        /// <summary>
        /// Injectable response builder; in this class only AssignDevicesToNode builds its responses
        /// through it, while the other actions call the static ResponseHelper directly.
        /// </summary>
        private readonly IResponseHelper _request;

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Default constructor.
        /// </summary>
        public TreesController()
        {
            // The logger is taken from the shared OnPremLog instance rather than created per
            // controller.
            _logger = OnPremLog.Instance;
            // Data access comes from DataAccessProvider; the next line depends on it being
            // assigned first, because LoggedInEntityService is built over this same instance.
            _dataAccess = DataAccessProvider.GetDataAccess();
            // Must run after _dataAccess is set, otherwise the service would receive null.
            _loggedinEntity = new LoggedInEntityService(_dataAccess);
            // Default response builder, used only by AssignDevicesToNode in this class.
            _request = new ResponseHelperWrapper();
        }

        /// <summary>
        /// Consturctor with DataAccess and Logger as parameter for testing purpose.
        /// </summary>
        /// <param name="dataAccess"></param>
        /// <param name="logger"></param>
        public TreesController(IDataAccess dataAccess, ILog logger, LoggedInEntityService loggedEntityService, IResponseHelper request)
        {
            // Dependencies are stored as given with no null checks, so a missing logger or entity
            // service fails at the SetEntry call that opens every action, which sits outside that
            // action's try block.
            _dataAccess = dataAccess;
            _logger = logger;
            _loggedinEntity = loggedEntityService;
            _request = request;
        }
        #endregion

        #region API Methods

        /// <summary>
        ///     API returns all the children of the requested node
        /// </summary>
        /// <param name="orgId">Organization id of the requesting user</param>
        /// <param name="id">the id of the selected node</param>
        /// <returns></returns>
        [System.Web.Http.HttpGet]
        [System.Web.Http.HttpOptions]
        [System.Web.Http.Route("{version:apiVersion}/{orgId}/trees/{id}/children")]
        [Authorization(AuthLevel.User, APIPermissions.DeviceManagement, PermLevel.Read)]
        public HttpResponseMessage RetrieveTree(string orgId, string id)
        {
            // Created before the try block so that the catch and finally blocks can use
            // logEntry.id; an exception thrown while resolving the user name here escapes the
            // action's handlers instead of becoming an API error response.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId,
                _loggedinEntity.GetLoggedInUserName(Request, RequestContext));
            try
            {
                // A new service instance per request; nothing from it is kept on the controller.
                TreeChildrenService treeChildrenService = new TreeChildrenService(_dataAccess);
                // The id from the route selects the node whose children are returned as a list.
                List<TreeChildrenModel> children = treeChildrenService.RetrieveTreeChildren(orgId, id);

                // The children list is sent as the response body.
                return ResponseHelper.CreateSuccessfulResponse(Request, children);
            }
            catch (ApiException exc)
            {
                // ApiException carries its own ApiError, which is passed straight into the error
                // response after logging.
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, exc.Error);
            }
            catch (Exception exc)
            {
                // Any other exception is logged but reported only as InternalServerError, hiding
                // its details from the caller.
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // Runs on success and on both failure paths, so each call leaves exactly one
                // transaction log, here with the requested node id as payload.
                _logger.LogTrans(logEntry, Request, RequestContext, id);
            }
        }



        /// <summary>
        /// Creates a node from the request body and returns the created node's key fields, or
        /// ErrorCreatingGroupNode when the service returns nothing.
        /// </summary>
        [System.Web.Http.HttpPost]
        [System.Web.Http.HttpOptions]
        [System.Web.Http.Route("{version:apiVersion}/{orgId}/trees/nodes")]
        [Authorization(AuthLevel.User, APIPermissions.DeviceManagement, PermLevel.ReadWrite)]
        public HttpResponseMessage CreateNode(string orgId, [System.Web.Http.FromBody] NodesModel node)
        {
            // Same log-entry setup as every action; its id ties later exception and transaction
            // logs together.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId,
                _loggedinEntity.GetLoggedInUserName(Request, RequestContext));

            try
            {
                TreeChildrenService treeChildrenService = new TreeChildrenService(_dataAccess);

                // The service returns a collection; only its first element is used, and an empty
                // collection yields null, handled below.
                NodesModel response = treeChildrenService.CreateNode(orgId, node)
                    .FirstOrDefault();
                // An ExpandoObject lets the response carry a chosen set of node fields plus a
                // Message without a dedicated response type.
                dynamic result = new System.Dynamic.ExpandoObject();

                // A null first element means no node came back from the create call.
                if (response == null)
                {
                    // Thrown inside the try, so it is caught by this method's own ApiException
                    // handler and returned as an error response.
                    throw new ApiException(ApiError.ErrorCreatingGroupNode);
                }
                // Only these five node fields and the Message below are copied into the response
                // body.
                result.ParentId = response.ParentId;
                result.NodeId = response.NodeId;
                result.NodeName = response.NodeName;
                result.IsEnabled = response.IsEnabled;
                result.OrgunitName = response.OrgunitName;
                result.Message = "Success";

                // The shaped object, not the raw NodesModel, becomes the response body.
                return ResponseHelper.CreateSuccessfulResponse(Request, result);
            }
            catch (ApiException exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, exc.Error);
            }
            catch (Exception exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The transaction log records the submitted node body.
                _logger.LogTrans(logEntry, Request, RequestContext, node);
            }
        }

        /// <summary>
        /// Updates a node from the request body; success is reported whenever the service call
        /// returns without throwing, since its result is not read.
        /// </summary>
        [System.Web.Http.HttpPut]
        [System.Web.Http.Route("{version:apiVersion}/{orgId}/trees/nodes")]
        [Authorization(AuthLevel.User, APIPermissions.DeviceManagement, PermLevel.ReadWrite)]
        public HttpResponseMessage UpdatesNode(string orgId, [System.Web.Http.FromBody] NodesModel node)
        {
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId,
                _loggedinEntity.GetLoggedInUserName(Request, RequestContext));

            try
            {
                TreeChildrenService treeChildrenService = new TreeChildrenService(_dataAccess);
                // Any validation or lookup failure must surface as an exception from the service,
                // because nothing else here decides the outcome.
                treeChildrenService.UpdateNode(orgId, node);

                // A fixed Success message is returned; no node data is echoed back.
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.Success, true);
            }
            catch (ApiException exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, exc.Error);
            }
            catch (Exception exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The submitted node body is logged for the transaction.
                _logger.LogTrans(logEntry, Request, RequestContext, node);
            }
        }
        /// <summary>
        /// Move one or more nodes to the same parent
        /// </summary>
        /// <param name="orgId">the id of the organization to retrieve</param>
        /// <param name="parentId">New parent node Id</param>
        /// <param name="nodes">list of nodes to move to new parent</param>
        /// <returns></returns>
        [System.Web.Http.HttpPut]
        [System.Web.Http.HttpOptions]
        [System.Web.Http.Route("{version:apiVersion}/{orgId}/trees/nodes/{parentId}")]
        [Authorization(AuthLevel.User, APIPermissions.DeviceManagement, PermLevel.ReadWrite)]
        public HttpResponseMessage PutNodeAssignParent(string orgId, [System.Web.Http.FromUri] string parentId, List<NodesModel> nodes)

        {
            // Opened before the parent wrapper and the try block, so logging covers the whole
            // request.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId,
                 _loggedinEntity.GetLoggedInUserName(Request, RequestContext));
            // Stays null when no parentId is supplied and is then passed to the service as a null
            // parent.
            NodesModel parentNode = null;

            if (parentId != null)
            {
                // The raw id is wrapped in a NodesModel with only NodeId set, the shape
                // SetNodeAssignParentSingle takes.
                parentNode = new NodesModel
                {
                    NodeId = parentId
                };
                 
            }
            try
            {
                // This instance performs the moves; a second instance below is used only for name
                // lookups of failed nodes.
                TreeChildrenService treeChildrenService = new TreeChildrenService(_dataAccess);

                // Validation sits inside the try so that an empty org id, a null list or an empty
                // list becomes a RequiredParamMissing response.
                if (string.IsNullOrEmpty(orgId) || nodes == null  || nodes.Count <= 0 )
                {
                    throw new ApiException(ApiError.RequiredParamMissing);
                }

                // The org id is checked against the data access; failure becomes
                // InvalidOrganizationIDFormat before any node is touched.
                if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
                {
                    throw new ApiException(ApiError.InvalidOrganizationIDFormat);
                }

                //results object
                List<MessageModel> result = new List<MessageModel>();
                // Second service over the same data access, used only inside the per-node catch
                // block to fetch node names.
                TreeChildrenService treeChildrenNodes = new TreeChildrenService(_dataAccess);
                // Resource manager that turns each ApiError's enum name into the message text.
                var localization = Localization.ResourceManager;

                // Each node is moved on its own, so one failing node does not stop the rest; only
                // ApiException is caught here, so any other exception aborts the loop and the
                // whole request returns InternalServerError after earlier nodes were already
                // processed.
                foreach (var node in nodes)
                {
                    // Every node moves under the same parentNode instance built above.
                    try
                    {
                        treeChildrenService.SetNodeAssignParentSingle(orgId, parentNode, node);
                    }
                    catch (ApiException exc)
                    {
                        //Add the error to the list of message
                        NodesModel nodeSingle = null;

                        // For ErrorGettingGroupNode the name lookup is skipped and ItemName stays
                        // null; for other errors the node is fetched by id, and an exception
                        // thrown by that lookup escapes to the outer handlers.
                        if (exc.Error != ApiError.ErrorGettingGroupNode)
                        {
                            nodeSingle = treeChildrenNodes.GetNodeById(orgId, node.NodeId);
                        }

                        // Exactly one entry is added per failed node, which keeps result.Count
                        // equal to the number of failures for the final status choice; the message
                        // text is looked up by the error's enum name.
                        result.Add(new MessageModel()
                        {
                            Result = exc.Error,
                            Id = node.NodeId,
                            ItemName = nodeSingle?.NodeName,
                            Message = localization.GetString(exc.Error.ToString())
                        });
                    }


                }

                // True only when no node failed.
                bool resultFinal = false;

                // With no failures a single Success entry is added, so the response list is never
                // empty.
                if (result.Count <= 0)
                {
                    result.Add(new MessageModel()
                    {
                        Result = ApiError.Success,
                        Message = localization.GetString(ApiError.Success.ToString())
                    });

                    // Marks the request as fully successful for the status choice below.
                    resultFinal = true;
                }

                // Status rule: for 4 nodes, 0 failures gives Success, 4 failures gives
                // AccessRejected and 1 to 3 failures give PartialContent; duplicate nodes in the
                // input count as separate items on both sides of the comparison.
                return ResponseHelper.CreateMultipleMessageResponse(Request,
                    resultFinal ? ApiError.Success
                    : (result.Count == nodes.Count) ? ApiError.AccessRejected : ApiError.PartialContent, result, resultFinal);
            }
            catch (ApiException exc)
            {
                // Reached for validation failures and for exceptions from the name lookup, not for
                // per-node ApiExceptions, which the inner catch absorbs.
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, exc.Error);
            }
            catch (Exception exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The whole submitted node list is logged, whatever the outcome.
                _logger.LogTrans(logEntry, Request, RequestContext, nodes);
            }
        }

        /// <summary>
        /// Deletes the node bulk.
        /// </summary>
        /// <param name="orgId">The org identifier.</param>
        /// <param name="nodes">The nodes.</param>
        /// <returns></returns>
        [System.Web.Http.HttpDelete]
        [System.Web.Http.Route("{version:apiVersion}/{orgId}/trees/nodes")]
        [Authorization(AuthLevel.User, APIPermissions.DeviceManagement, PermLevel.ReadWrite)]
        public HttpResponseMessage DeleteNodeBulk(string orgId, [System.Web.Http.FromBody] List<NodesModel> nodes)
        {
            // Log entry opened before validation so that rejected requests are logged too.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId,
                _loggedinEntity.GetLoggedInUserName(Request, RequestContext));

            try
            {
                // An empty org id, a null list or an empty list is rejected as
                // RequiredParamMissing before any delete.
                if (string.IsNullOrEmpty(orgId) || nodes == null || nodes.Count <= 0)
                {
                    throw new ApiException(ApiError.RequiredParamMissing);
                }

                // The org id must pass ValidateOrgId before any node is deleted.
                if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
                {
                    throw new ApiException(ApiError.InvalidOrganizationIDFormat);
                }

                //results object
                List<MessageModel> result = new List<MessageModel>();
                // A single service instance both deletes nodes and looks up names of nodes that
                // failed.
                TreeChildrenService treeChildrenService = new TreeChildrenService(_dataAccess);
                // Localized texts for the per-node messages, looked up by ApiError name.
                var localization = Localization.ResourceManager;

                // Deletes are attempted one node at a time; a per-node ApiException is recorded
                // and the loop continues, while any other exception type aborts the request after
                // earlier deletes have already been attempted.
                foreach (var node in nodes)
                {
                    try
                    {
                        // Each node is passed as received from the body.
                        treeChildrenService.DeleteNode(orgId, node); 
                    }
                    catch (ApiException exc)
                    {
                        //Add the error to the list of message
                        NodesModel nodeSingle = null;

                        // ErrorGettingGroupNode skips the name lookup and leaves ItemName null;
                        // otherwise the node is fetched by id, and a failure of that fetch escapes
                        // to the outer handlers.
                        if (exc.Error != ApiError.ErrorGettingGroupNode)
                        {
                            nodeSingle = treeChildrenService.GetNodeById(orgId, node.NodeId);
                        }

                        // One entry per failed node, carrying the error, the requested NodeId, the
                        // fetched name if any and the localized text.
                        result.Add(new MessageModel()
                        {
                            Result = exc.Error,
                            Id = node.NodeId,
                            ItemName = nodeSingle?.NodeName,
                            Message = localization.GetString(exc.Error.ToString())
                        });

                    }
                }

                // Stays false unless every delete succeeded.
                bool resultFinal = false;
                
                // No failures means one Success entry is added so the caller always receives at
                // least one message.
                if (result.Count <= 0)
                {
                    result.Add(new MessageModel()
                    {
                        Result = ApiError.Success,
                        Message = localization.GetString(ApiError.Success.ToString())
                    });

                    // Marks the full success case for the status choice below.
                    resultFinal = true;
                }

                // For example, 5 nodes with 2 failures give PartialContent, with 5 failures
                // AccessRejected and with none Success.
                return ResponseHelper.CreateMultipleMessageResponse(Request, 
                    resultFinal ? ApiError.Success
                                : (result.Count == nodes.Count) ? ApiError.AccessRejected : ApiError.PartialContent, result, resultFinal);
                
            }
            catch (ApiException exc)
            {
                // Covers validation errors and exceptions raised outside the per-node catch.
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, exc.Error);
            }
            catch (Exception exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The submitted list is logged for the transaction.
                _logger.LogTrans(logEntry, Request, RequestContext, nodes);
            }
        }

        /// <summary>
        /// Retrieves the devices attached to the node
        /// </summary>
        /// <param name="orgId">Organization context</param>
        /// <param name="node">Node object</param>
        /// <param name="sort">sort option to act on</param>
        /// <param name="ascend">order to sort</param>
        /// <param name="query">query to filter devices</param>
        /// <param name="page">Page number</param>
        /// <param name="limit">number of devices per page</param>
        /// <returns></returns>
        [System.Web.Http.HttpGet]
        [System.Web.Http.HttpOptions]
        [System.Web.Http.Route("{version:apiVersion}/{orgId}/trees/nodes/{nodeId}/devices")]
        [Authorization(AuthLevel.User, APIPermissions.DeviceManagement, PermLevel.Read)]
        public HttpResponseMessage RetrievesDevices(string orgId, [System.Web.Http.FromUri] NodesModel node,
            [System.Web.Http.FromUri] string sort = null, [System.Web.Http.FromUri] bool? ascend = null,
            [System.Web.Http.FromUri] string query = null, [System.Web.Http.FromUri] int? page = null, [System.Web.Http.FromUri] int? limit = null)
        {
            // Log entry set up first, as in every action.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId,
                _loggedinEntity.GetLoggedInUserName(Request, RequestContext));
            try
            {
                // New service per request.
                TreeChildrenService treeChildrenService = new TreeChildrenService(_dataAccess);
                // Sort, direction, query, page and limit are passed through unchanged and are null
                // when absent; node is bound from the URI, so its NodeId can come from the
                // {nodeId} route value.
                var devices = treeChildrenService.RetrieveNodeDevices(orgId, node, sort, ascend, query, page, limit);

                // Whatever the service returns is sent as the body.
                return ResponseHelper.CreateSuccessfulResponse(Request, devices);
            }
            catch (ApiException exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, exc.Error);
            }
            catch (Exception exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The node bound from the URI is logged.
                _logger.LogTrans(logEntry, Request, RequestContext, node);
            }
        }

        /// <summary>
        /// Assigns each device in the body to the node taken from the URI, reporting per-device
        /// failures in the same Success, PartialContent or AccessRejected scheme as the other bulk
        /// actions.
        /// </summary>
        [System.Web.Http.HttpPut]
        [System.Web.Http.HttpOptions]
        [System.Web.Http.Route("{version:apiVersion}/{orgId}/trees/nodes/{nodeId}/devices-bulk")]
        [Authorization(AuthLevel.User, APIPermissions.DeviceManagement, PermLevel.ReadWrite)]
        public HttpResponseMessage AssignDevicesToNode(string orgId, [System.Web.Http.FromUri] NodesModel node, [System.Web.Http.FromBody] List<Device> devices)
        {
            // Unlike the other actions, the service, result list and localization are created
            // before the try block, so an exception while constructing them is not turned into an
            // API error response.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId, _loggedinEntity.GetLoggedInUserName(Request, RequestContext));
            TreeChildrenService treeChildrenService = new TreeChildrenService(_dataAccess);
            DevicesService deviceService = new DevicesService(_dataAccess.GetDbDataAccess());
            // Failures are collected here, one entry per device whose assignment threw an
            // ApiException.
            List<MessageModel> result = new List<MessageModel>();
            // Localized message texts keyed by ApiError name.
            ResourceManager localization = Localization.ResourceManager;
            try
            {
                // An empty org id, a null device list or an empty device list is rejected as
                // RequiredParamMissing.
                if (string.IsNullOrEmpty(orgId) || devices == null || devices.Count <= 0)
                {
                    throw new ApiException(ApiError.RequiredParamMissing);
                }


                // Org id must pass ValidateOrgId before any device is assigned.
                if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
                {
                    throw new ApiException(ApiError.InvalidOrganizationIDFormat);
                }

                // Devices are assigned one at a time; a failing device does not stop the others,
                // but only ApiException is caught per device.
                foreach (Device device in devices)
                {
                    try
                    {
                        // Each device is assigned to the same node bound from the URI.
                        treeChildrenService.AssignDeviceToNode(orgId, node, device);
                    }
                    catch (ApiException exp)
                    {
                        //Add the error to the list of message
                        Device deviceSingle = null;

                        // Id is the requested DeviceId and Message is the localized text for the
                        // error.
                        result.Add(new MessageModel()
                        {
                            Result = exp.Error,
                            Id = device.DeviceId,
                            ItemName = deviceSingle?.FriendlyName,
                            Message = localization.GetString(exp.Error.ToString())
                        });

                        // Unlike the other bulk actions, each per-device failure is also written
                        // to the exception log under this request's log id.
                        _logger.LogException(logEntry.id, LogLevel.DEBUG, exp);
                    }

                }

                // True only when no device failed.
                bool resultFinal = false;
                // Assigned below once resultFinal is known.
                ApiError apiError;
                //Final result
                if (result.Count <= 0)
                {
                    // A single Success entry ensures the response list is never empty.
                    result.Add(new MessageModel()
                    {
                        Result = ApiError.Success,
                        Message = localization.GetString(ApiError.Success.ToString())
                    });

                    // Marks the all-succeeded case.
                    resultFinal = true;
                }

                // For 3 devices: no failures give Success, 3 failures give AccessRejected, 1 or 2
                // failures give PartialContent.
                apiError = resultFinal ? ApiError.Success
                                : (result.Count == devices.Count) ? ApiError.AccessRejected : ApiError.PartialContent;

                // Built through the injected IResponseHelper, which the second constructor lets
                // callers supply.
                return _request.CreateMultipleMessageResponse(Request, apiError, result, resultFinal);
            }
            catch (ApiException exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                // Error responses in this action also go through the injected builder.
                return _request.CreateResponseWithMessage(Request, exc.Error);
            }
            catch (Exception exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return _request.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The submitted device list is logged for the transaction.
                _logger.LogTrans(logEntry, Request, RequestContext, devices);
            }
        }

        /// <summary>
        /// Retrieves the configurations assigned to a group node
        /// </summary>
        /// <param name="orgId">Organization ID</param>
        /// <param name="node">Nodes</param>
        /// <returns></returns>
        [System.Web.Http.HttpGet]
        [System.Web.Http.HttpOptions]
        [System.Web.Http.Route("{version:apiVersion}/{orgId}/trees/nodes/{nodeId}/versions")]
        [Authorization(AuthLevel.User, APIPermissions.DeviceManagement, PermLevel.Read)]
        public HttpResponseMessage RetrievesNodeVersion(string orgId, [System.Web.Http.FromUri] NodesModel node)
        {
            // Log entry opened before the service call.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId,
                _loggedinEntity.GetLoggedInUserName(Request, RequestContext));
            try
            {
                TreeChildrenService treeChildrenService = new TreeChildrenService(_dataAccess);
                // Returns a single ConfigurationsModel for the node bound from the URI.
                ConfigurationsModel version = treeChildrenService.RetrieveNodeVersion(orgId, node);

                // The configuration is returned as received from the service.
                return ResponseHelper.CreateSuccessfulResponse(Request, version);
            }
            catch (ApiException exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, exc.Error);
            }
            catch (Exception exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The node bound from the URI is logged.
                _logger.LogTrans(logEntry, Request, RequestContext, node);
            }
        }

        /// <summary>
        /// Assigns the version to the node.
        /// </summary>
        /// <param name="orgId">Organization ID</param>
        /// <param name="node">Node parameters</param>
        /// <param name="version">Version paramater</param>
        /// <returns></returns>
        [System.Web.Http.HttpPut]
        [System.Web.Http.Route("{version:apiVersion}/{orgId}/trees/nodes/{nodeId}/versions")]
        [Authorization(AuthLevel.User, APIPermissions.DeviceManagement, PermLevel.ReadWrite)]
        public HttpResponseMessage AssignsVersionToNode(string orgId, [System.Web.Http.FromUri] NodesModel node, [System.Web.Http.FromBody] ConfigurationsModel version)
        {
            // Log entry opened before the service call.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId,
                _loggedinEntity.GetLoggedInUserName(Request, RequestContext));

            try
            {
                TreeChildrenService treeChildrenService = new TreeChildrenService(_dataAccess);
                // Only the first configuration returned by the assignment is used; an empty result
                // gives null and the ErrorAssignVersionNode below.
                ConfigurationsModel configuration = treeChildrenService.AssignVersionToNode(orgId, node, version).FirstOrDefault();
                // Dynamic object so the response carries selected configuration fields plus a
                // Message.
                dynamic result = new System.Dynamic.ExpandoObject();

                // Null means the assignment returned no configuration.
                if (configuration == null)
                {
                    // Caught by this method's own ApiException handler and returned as an error
                    // response.
                    throw new ApiException(ApiError.ErrorAssignVersionNode);
                }
                // Only these five configuration fields are copied into the response.
                result.VersionId = configuration.VersionId;
                result.VersionName = configuration.VersionName;
                result.Modules = configuration.Modules;
                result.IsHub = configuration.IsHub;
                result.InUse = configuration.InUse;
                result.Message = "Success";

                return ResponseHelper.CreateSuccessfulResponse(Request, result);
            }
            catch (ApiException exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, exc.Error);
            }
            catch (Exception exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The configuration from the body is logged, not the node.
                _logger.LogTrans(logEntry, Request, RequestContext, version);
            }
        }

        /// <summary>
        /// Deletes the nodeversion.
        /// </summary>
        /// <param name="orgId">Organization ID</param>
        /// <param name="node">Node Parameters</param>
        /// <returns></returns>
        [System.Web.Http.HttpDelete]
        [System.Web.Http.Route("{version:apiVersion}/{orgId}/trees/nodes/{nodeId}/versions")]
        [Authorization(AuthLevel.User, APIPermissions.DeviceManagement, PermLevel.ReadWrite)]
        public HttpResponseMessage RemoveNodeVersion(string orgId, [System.Web.Http.FromUri] NodesModel node)
        {
            // Log entry opened before the service call.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId,
                _loggedinEntity.GetLoggedInUserName(Request, RequestContext));
            try
            {
                TreeChildrenService treeChildrenService = new TreeChildrenService(_dataAccess);
                // The service returns one node rather than a collection, so no FirstOrDefault is
                // needed here.
                NodesModel nodeResponse = treeChildrenService.RemoveNodeVersion(orgId, node);
                dynamic result = new System.Dynamic.ExpandoObject();

                // A null node is reported with ErrorAssignVersionNode, the same error the
                // assignment action uses.
                if (nodeResponse == null)
                {
                    throw new ApiException(ApiError.ErrorAssignVersionNode);
                }
                // Only the node id and a Success message are echoed back.
                result.NodeId = nodeResponse.NodeId;
                result.Message = "Success";

                return ResponseHelper.CreateSuccessfulResponse(Request, result);
            }
            catch (ApiException exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, exc.Error);
            }
            catch (Exception exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The node bound from the URI is logged.
                _logger.LogTrans(logEntry, Request, RequestContext, node);
            }
        }

        /// <summary>
        ///     Retrieves the properties of the specified child
        /// </summary>
        /// <param name="orgId">ID of the current organization</param>
        /// <param name="childId">ID of the child to get</param>
        /// <param name="type">node or device</param>
        /// <returns></returns>
        [System.Web.Http.HttpGet]
        [System.Web.Http.HttpOptions]
        [System.Web.Http.Route("{version:apiVersion}/{orgId}/trees/children/{childId}/properties")]
        [Authorization(AuthLevel.User, APIPermissions.DeviceManagement, PermLevel.Read)]
        public HttpResponseMessage RetrievesChildProperties(string orgId, string childId, [System.Web.Http.FromUri] string type)
        {
            // Log entry opened before the service call.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId,
                _loggedinEntity.GetLoggedInUserName(Request, RequestContext));
            try
            {
                TreeChildrenService treeChildrenService = new TreeChildrenService(_dataAccess);
                // childId and the type query value are passed to the service unchanged.
                List<PropertiesModel> properties = treeChildrenService.RetrieveChildProperties(orgId, childId, type);

                // The list of properties becomes the response body.
                return ResponseHelper.CreateSuccessfulResponse(Request, properties);
            }
            catch (ApiException exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, exc.Error);
            }
            catch (Exception exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The child id is logged as the payload.
                _logger.LogTrans(logEntry, Request, RequestContext, childId);
            }
        }

        /// <summary>
        ///     API returns list of all renderable folders from root
        /// </summary>
        /// <param name="orgId">Org ID of the current token</param>
        /// <returns></returns>
        [System.Web.Http.HttpGet]
        [System.Web.Http.HttpOptions]
        [System.Web.Http.Route(("{version:apiVersion}/{orgId}/trees/roots"))]
        [Authorization(AuthLevel.User, APIPermissions.DeviceManagement, PermLevel.Read)]
        public HttpResponseMessage RetrievesRootNodes(string orgId)
        {
            // Log entry opened before the service call.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId,
                _loggedinEntity.GetLoggedInUserName(Request, RequestContext));
            try
            {
                // New service per request.
                TreeChildrenService treeChildrenService = new TreeChildrenService(_dataAccess);

                // RetrieveTree runs here, but the Where filter is lazy and runs whenever the
                // sequence is enumerated; it keeps entries with no parent whose Type equals
                // exactly "node", a case-sensitive comparison.
                var rootNodes = treeChildrenService.RetrieveTree(orgId)
                    .Where(a => a.ParentId == null && a.Type == "node");
                // The filtered sequence is passed as the body without being materialized first.
                return ResponseHelper.CreateSuccessfulResponse(Request, rootNodes);
            }
            catch (ApiException exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, exc.Error);
            }
            catch (Exception exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // An empty string is logged because this request carries nothing beyond the org
                // id.
                _logger.LogTrans(logEntry, Request, RequestContext, "");
            }
        }

        /// <summary>
        ///     Overwrites the property for the given child
        /// </summary>
        /// <param name="orgId">ID of the current organization</param>
        /// <param name="childId">ID of the child to get</param>
        /// <param name="type">node or device</param>
        /// <returns></returns>
        [System.Web.Http.HttpPut]
        [System.Web.Http.Route("{version:apiVersion}/{orgId}/trees/children/{childId}/properties-bulk")]
        [Authorization(AuthLevel.User, APIPermissions.DeviceManagement, PermLevel.ReadWrite)]
        public object OverwritesChildPropertyInBulk(string orgId, string childId, [System.Web.Http.FromUri] string type,
            [System.Web.Http.FromBody] List<PropertiesModel> properties)
        {
            // Log entry opened before the credential check.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId,
                _loggedinEntity.GetLoggedInUserName(Request, RequestContext));


            try
            {
                // The caller's user id is needed because every property overwrite below is
                // attributed to it.
                ClaimsPrincipal claimsPrincipal;
                // A principal that is missing or not a ClaimsPrincipal yields InvalidCredentials
                // before any input is validated.
                if ((claimsPrincipal = Request.GetRequestContext().Principal as ClaimsPrincipal) == null)
                {
                    throw new ApiException(ApiError.InvalidCredentials);
                }

                // Filled from the claims below.
                string userId = "";
                // A "sub" claim takes precedence; the "id" claim is used only when no "sub" claim
                // exists.
                if (claimsPrincipal.HasClaim(c => c.Type == "sub"))
                {
                    // Single throws if more than one "sub" claim is present, which ends in an
                    // InternalServerError response.
                    userId =
                        claimsPrincipal.Claims.Single(
                                c => c.Type == "sub")
                            ?.Value;
                }
                else
                {
                    // Single throws when there is no "id" claim or more than one, which also
                    // becomes InternalServerError.
                    userId =
                        claimsPrincipal.Claims.Single(
                                c => c.Type == "id")
                            ?.Value;
                }

                // New service per request.
                TreeChildrenService treeChildrenService = new TreeChildrenService(_dataAccess);

                // Checked after the credential lookup, so a request with bad credentials is
                // rejected as such even when its body is empty.
                if (string.IsNullOrEmpty(orgId) || properties == null || properties.Count <= 0)
                {
                    throw new ApiException(ApiError.RequiredParamMissing);
                }


                // Org id must pass ValidateOrgId before any property is changed.
                if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
                {
                    throw new ApiException(ApiError.InvalidOrganizationIDFormat);
                }

                // The child's properties are read once, before any overwrite, and used only to
                // name properties that fail.
                List<PropertiesModel> propertiesSingle = treeChildrenService.RetrieveChildProperties(orgId, childId, type);

                //results object
                List<MessageModel> result = new List<MessageModel>();
                // Localized message texts keyed by ApiError name.
                var localization = Localization.ResourceManager;

                // Properties are overwritten one at a time; an ApiException on one property is
                // recorded and the rest still run.
                foreach (var property in properties)
                {
                    try
                    {
                        // userId from the claims is passed with every overwrite.
                        treeChildrenService.OverwriteChildProperty(orgId, childId, type, property, userId);
                    }
                    catch (ApiException exc)
                    {
                        //Add the error to the list of message
                        PropertiesModel propertySingle = propertiesSingle.FirstOrDefault(p => p.PropertyId == property.PropertyId);

                        // ItemName comes from the snapshot taken before the loop, matched by
                        // PropertyId, and is null when no property matched.
                        result.Add(new MessageModel()
                        {
                            Result = exc.Error,
                            Id = property.PropertyId,
                            ItemName = propertySingle?.PropertyName,
                            Message = localization.GetString(exc.Error.ToString())
                        });
                    }
                }

                // Stays false unless every overwrite succeeded.
                bool resultFinal = false;

                // No failures means one Success entry is added so the response list is never
                // empty.
                if (result.Count <= 0)
                {
                    result.Add(new MessageModel()
                    {
                        Result = ApiError.Success,
                        Message = localization.GetString(ApiError.Success.ToString())
                    });

                    // Marks the all-succeeded case.
                    resultFinal = true;
                }


                // For 6 properties, 0 failures give Success, 6 give AccessRejected and 1 to 5 give
                // PartialContent.
                return ResponseHelper.CreateMultipleMessageResponse(Request,
                    resultFinal ? ApiError.Success
                    : (result.Count == properties.Count) ? ApiError.AccessRejected : ApiError.PartialContent, result, resultFinal);
            }
            catch (ApiException exc)
            {
                // Reached for credential, parameter and org id failures and for errors outside the
                // per-property catch.
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, exc.Error);
            }
            catch (Exception exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The submitted property list is logged for the transaction.
                _logger.LogTrans(logEntry, Request, RequestContext, properties);
            }
        }

        /// <summary>
        ///     Removes the property for the given child
        /// </summary>
        /// <param name="orgId">ID of the current organization</param>
        /// <param name="childId">ID of the child to get</param>
        /// <param name="type">node or device</param>
        /// <param name="property">ID of the particular property</param>
        /// <returns></returns>
        [System.Web.Http.HttpDelete]
        [System.Web.Http.Route("{version:apiVersion}/{orgId}/trees/children/{childId}/properties")]
        [Authorization(AuthLevel.User, APIPermissions.DeviceManagement, PermLevel.ReadWrite)]
        public HttpResponseMessage RevertsChildProperty(string orgId, string childId, [System.Web.Http.FromUri] string type, [System.Web.Http.FromBody] PropertiesModel property)
        {
            // Log entry opened before the service call.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId,
                _loggedinEntity.GetLoggedInUserName(Request, RequestContext));
            try
            {
                // New service per request.
                TreeChildrenService treeChildrenService = new TreeChildrenService(_dataAccess);
                // The property to revert arrives in the body of the DELETE request, along with
                // childId and type.
                treeChildrenService.RevertChildProperty(orgId, childId, type, property);

                // A fixed Success message; no property data is returned.
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.Success, true);
            }
            catch (ApiException exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, exc.Error);
            }
            catch (Exception exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The submitted property is logged.
                _logger.LogTrans(logEntry, Request, RequestContext, property);
            }
        }

        /// <summary>
        /// Get details and status for assigned a version to node
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="node"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        [System.Web.Http.HttpOptions]
        [System.Web.Http.Route("{version:apiVersion}/{orgId}/trees/nodes/{nodeId}/newversionassined-status")]
        [Authorization(AuthLevel.User, APIPermissions.DeviceManagement, PermLevel.ReadWrite)]
        public HttpResponseMessage GetStatusByAssignsVersionToNode(string orgId, [System.Web.Http.FromUri] NodesModel node, [System.Web.Http.FromBody] ConfigurationsModel version)
        {
            // Log entry opened before the service call.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId,
                _loggedinEntity.GetLoggedInUserName(Request, RequestContext));
            try
            {
                // New service per request.
                TreeChildrenService treeChildrenService = new TreeChildrenService(_dataAccess);
                // Takes the same node and configuration inputs as AssignsVersionToNode and returns
                // the PropertiesMigrationStatus the service computes for them.
                PropertiesMigrationStatus result = treeChildrenService.GetStatusByAssignsVersionToNode(orgId, node, version);

                // The status object is returned unchanged.
                return ResponseHelper.CreateSuccessfulResponse(Request, result);
            }
            catch (ApiException exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, exc.Error);
            }
            catch (Exception exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The configuration body is logged.
                _logger.LogTrans(logEntry, Request, RequestContext, version);
            }
        }

        /// <summary>
        /// Get the status of put assign parent for node(s).
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="parentId"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        [System.Web.Http.HttpOptions]
        [System.Web.Http.Route("{version:apiVersion}/{orgId}/trees/nodes/{parentId}/nodemoved-status")]
        [Authorization(AuthLevel.User, APIPermissions.DeviceManagement, PermLevel.ReadWrite)]
        public HttpResponseMessage GetStatusByPutNodeAssignParent(string orgId, [System.Web.Http.FromUri] string parentId, [System.Web.Http.FromBody] NodesModel node)
        {
            // Log entry opened before the service call.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId,
                _loggedinEntity.GetLoggedInUserName(Request, RequestContext));
            try
            {
                // New service per request.
                TreeChildrenService treeChildrenService = new TreeChildrenService(_dataAccess);
                // Takes a parent id and one node, like a single entry of PutNodeAssignParent, and
                // returns the service's PropertiesMigrationStatus.
                PropertiesMigrationStatus result = treeChildrenService.GetStatusByPutNodeAssignParent(orgId, parentId, node);
                
                // The status object is returned unchanged.
                return ResponseHelper.CreateSuccessfulResponse(Request, result);
            }
            catch (ApiException exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, exc.Error);
            }
            catch (Exception exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // Only the parent id is logged, not the node body.
                _logger.LogTrans(logEntry, Request, RequestContext, parentId);
            }
        }

        /// <summary>
        /// Get the status of remove node version
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        [System.Web.Http.HttpOptions]
        [System.Web.Http.Route("{version:apiVersion}/{orgId}/trees/nodes/{nodeId}/versiondeleted-status")]
        [Authorization(AuthLevel.User, APIPermissions.DeviceManagement, PermLevel.ReadWrite)]
        public HttpResponseMessage GetStatusByRemoveNodeVersion(string orgId, [System.Web.Http.FromUri] NodesModel node)
        {
            // Log entry opened before the service call.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId,
                _loggedinEntity.GetLoggedInUserName(Request, RequestContext));
            try
            {
                // New service per request.
                TreeChildrenService treeChildrenService = new TreeChildrenService(_dataAccess);
                // Takes the same node input as RemoveNodeVersion and returns the service's
                // PropertiesMigrationStatus.
                PropertiesMigrationStatus result = treeChildrenService.GetStatusByRemoveNodeVersion(orgId, node);

                // The status object is returned unchanged.
                return ResponseHelper.CreateSuccessfulResponse(Request, result);
            }
            catch (ApiException exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, exc.Error);
            }
            catch (Exception exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The node bound from the URI is logged.
                _logger.LogTrans(logEntry, Request, RequestContext, node);
            }
        }

        /// <summary>
        /// Gets the status by deleting nodes.
        /// </summary>
        /// <param name="orgId">The org identifier.</param>
        /// <param name="node">The node.</param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        [System.Web.Http.HttpOptions]
        [System.Web.Http.Route("{version:apiVersion}/{orgId}/trees/nodes/{nodeId}/nodedeleted-status")]
        [Authorization(AuthLevel.User, APIPermissions.DeviceManagement, PermLevel.ReadWrite)]
        public HttpResponseMessage GetStatusByDeleteNodeBulk(string orgId, [System.Web.Http.FromUri] NodesModel node)
        {
            // Log entry opened before the service call.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId,
                _loggedinEntity.GetLoggedInUserName(Request, RequestContext));
            try
            {
                // New service per request.
                TreeChildrenService treeChildrenService = new TreeChildrenService(_dataAccess);
                // Takes a single node from the URI and returns the PropertiesMigrationStatus the
                // service computes for deleting it.
                PropertiesMigrationStatus result = treeChildrenService.GetStatusByDeleteNodeBulk(orgId, node);

                // The status object is returned unchanged.
                return ResponseHelper.CreateSuccessfulResponse(Request, result);
            }
            catch (ApiException exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, exc.Error);
            }
            catch (Exception exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // node.NodeId is read in the finally block, so if node were null an exception
                // thrown here would replace whatever response the try or catch blocks produced.
                _logger.LogTrans(logEntry, Request, RequestContext, node.NodeId);
            }
        }

        /// <summary>
        /// Get the status of assgn devices to node
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="node"></param>
        /// <param name="devices"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        [System.Web.Http.HttpOptions]
        [System.Web.Http.Route("{version:apiVersion}/{orgId}/trees/nodes/{nodeId}/devicesmoved-status")]
        [Authorization(AuthLevel.User, APIPermissions.DeviceManagement, PermLevel.ReadWrite)]
        public HttpResponseMessage GetStatusByAssignDevicesToNode(string orgId, [System.Web.Http.FromUri] NodesModel node, [System.Web.Http.FromBody] List<Device> devices)
        {
            // Log entry opened before the service call.
            LogEntry logEntry = _logger.SetEntry(SecureIdentifier.CreateSecureGuid().ToString(), orgId,
                _loggedinEntity.GetLoggedInUserName(Request, RequestContext));
            try
            {
                // New service per request.
                TreeChildrenService treeChildrenService = new TreeChildrenService(_dataAccess);
                // Takes the same node and device list as AssignDevicesToNode; unlike that action,
                // the list is not checked here before it reaches the service.
                PropertiesMigrationStatus result = treeChildrenService.GetStatusByAssignDevicesToNode(orgId, node, devices); 

                // The status object is returned unchanged.
                return ResponseHelper.CreateSuccessfulResponse(Request, result);
            }
            catch (ApiException exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, exc.Error);
            }
            catch (Exception exc)
            {
                _logger.LogException(logEntry.id, LogLevel.DEBUG, exc);
                return ResponseHelper.CreateResponseWithMessage(Request, ApiError.InternalServerError);
            }
            finally
            {
                // The submitted device list is logged.
                _logger.LogTrans(logEntry, Request, RequestContext, devices);
            }
        }

        #endregion
    }
}
