using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// The tree of nodes that groups the devices of an org (one root for hubs, one for clients): nodes, the devices in
   /// them, the configuration (version) each node has or inherits, and the property values set on nodes and devices.
   /// A change that gives nodes or devices another configuration first moves their custom property values to the
   /// same properties of the new configuration (values that it lacks are dropped); the *Status calls tell beforehand
   /// which values a change affects.
   /// </summary>
   public class TreeChildrenService
   {
      private const string NodeType = "node";
      private const string DeviceType = "device";

      private readonly IData _data;
      private readonly IDataAccess _dataAccess;

      public TreeChildrenService(IData data)
      {
         _data = data;
         _dataAccess = data.GetDbDataAccess();
      }

      public List<TreeChildrenModel> RetrieveTree(string orgId)
      {
         return _dataAccess.GetTrees(orgId);
      }

      public List<TreeChildrenModel> RetrieveTreeChildren(string orgId, string nodeId)
      {
         return _dataAccess.GetTreeChildren(orgId, nodeId);
      }

      public NodesModel GetNodeById(string orgId, string nodeId)
      {
         return _dataAccess.GetNodeDetailsById(orgId, new NodesModel { NodeId = nodeId });
      }

      /// <summary>
      /// A new node under an existing parent, of the parent's type, with a name no other node of that type has.
      /// </summary>
      public List<NodesModel> CreateNode(string orgId, NodesModel node)
      {
         ValidateNodeName(node?.NodeName);
         var parent = GetExistingNode(orgId, node.ParentId);
         if (_dataAccess.GetNodeByName(orgId, new NodesModel { NodeName = node.NodeName, IsHub = parent.IsHub }).NodeId != null)
            throw new ApiException(ApiError.NodeNameAlreadyExist);
         var created = _dataAccess.PostNodeInsert(orgId, node);
         if (created.Count == 0)
            throw new ApiException(ApiError.NodeNotCreated);
         return created;
      }

      public NodesModel UpdateNode(string orgId, NodesModel node)
      {
         var current = GetExistingNode(orgId, node?.NodeId);
         ValidateNodeName(node.NodeName);
         var sameName = _dataAccess.GetNodeByName(orgId, new NodesModel { NodeName = node.NodeName, IsHub = current.IsHub });
         if (sameName.NodeId != null && sameName.NodeId != current.NodeId)
            throw new ApiException(ApiError.NodeNameAlreadyExist);
         return _dataAccess.PutNodeUpdate(orgId, node);
      }

      /// <summary>
      /// Moves a node (not a root) under another node of its type that is not inside it.
      /// </summary>
      public void SetNodeAssignParentSingle(string orgId, NodesModel parent, NodesModel node)
      {
         var current = _dataAccess.GetNodeDetailsById(orgId, node);
         if (current.NodeId == null)
            throw new ApiException(ApiError.ErrorGettingGroupNode);
         if (current.ParentId == null)
            throw new ApiException(ApiError.NodeIsRoot);
         var target = GetExistingNode(orgId, parent?.NodeId);
         if (target.IsHub != current.IsHub)
            throw new ApiException(ApiError.IncompatibleTypes);
         for (var above = target; above.NodeId != null; above = GetNodeById(orgId, above.ParentId))
         {
            if (above.NodeId == current.NodeId)
               throw new ApiException(ApiError.DestinationIsASubNode);
         }
         _dataAccess.MigrateAffectedCustomPropertiesByNewParent(orgId, current.NodeId, target.NodeId);
         if (!_dataAccess.PutNodeAssignParentSingle(orgId, target, current))
            throw new ApiException(ApiError.NodeIdDoesNotExist);
         _dataAccess.UpdateConfigurationCache(orgId);
      }

      /// <summary>
      /// Deletes a node (not a root); its child nodes and devices move up to its parent.
      /// </summary>
      public void DeleteNode(string orgId, NodesModel node)
      {
         var current = _dataAccess.GetNodeDetailsById(orgId, node);
         if (current.NodeId == null)
            throw new ApiException(ApiError.ErrorGettingGroupNode);
         if (current.ParentId == null)
            throw new ApiException(ApiError.NodeIsRoot);
         _dataAccess.MigrateAffectedCustomPropertiesByNodeRemoved(orgId, current.NodeId);
         if (_dataAccess.PostNodeDelete(orgId, current).Count == 0)
            throw new ApiException(ApiError.NodeIdDoesNotExist);
         _dataAccess.UpdateConfigurationCache(orgId);
      }

      public PaginatedData<DeviceInfo> RetrieveNodeDevices(string orgId, NodesModel node, string sort, bool? ascend, string query, int? page, int? limit)
      {
         return _data.GetNodeDevices(orgId, GetExistingNode(orgId, node?.NodeId), sort, ascend, query, page, limit);
      }

      /// <summary>
      /// Puts a device of the org into a node of its type.
      /// </summary>
      public void AssignDeviceToNode(string orgId, NodesModel node, Device device)
      {
         var target = GetExistingNode(orgId, node?.NodeId);
         var current = _dataAccess.GetDeviceDetailsById(orgId, device);
         if (current.DeviceId == null)
            throw new ApiException(ApiError.DeviceIdDoesNotExist);
         if (current.IsHub != target.IsHub)
            throw new ApiException(ApiError.DeviceTypeIncorrect);
         _dataAccess.MigrateAffectedCustomPropertiesByDeviceMoved(orgId, target.NodeId, current.DeviceId);
         if (_dataAccess.PutAssignDeviceToNode(orgId, target, current).Count == 0)
            throw new ApiException(ApiError.DeviceIdDoesNotExist);
         _dataAccess.UpdateConfigurationCache(orgId);
      }

      /// <summary>
      /// The configuration that applies to the node, its own or inherited (IsInherit).
      /// </summary>
      public ConfigurationsModel RetrieveNodeVersion(string orgId, NodesModel node)
      {
         return _dataAccess.GetNodeVersion(orgId, GetExistingNode(orgId, node?.NodeId), HelperMethods.GetCurrentCultureString());
      }

      public List<ConfigurationsModel> AssignVersionToNode(string orgId, NodesModel node, ConfigurationsModel version)
      {
         var target = GetExistingNode(orgId, node?.NodeId);
         var details = _dataAccess.GetVersionDetails(orgId, version?.VersionId, HelperMethods.GetCurrentCultureString());
         if (details.VersionId == null)
            throw new ApiException(ApiError.VersionIdDoesNotExist);
         if (details.IsHub != target.IsHub)
            throw new ApiException(ApiError.IncompatibleTypes);
         _dataAccess.MigrateAffectedCustomPropertiesByNewVersion(orgId, target.NodeId, details.VersionId);
         var assigned = _dataAccess.PutAssignVersionToNode(orgId, target, details);
         if (assigned.Count == 0)
            throw new ApiException(ApiError.NodeVersionAssignFail);
         _dataAccess.UpdateConfigurationCache(orgId);
         return assigned;
      }

      /// <summary>
      /// The node then inherits the configuration of its parent.
      /// </summary>
      public NodesModel RemoveNodeVersion(string orgId, NodesModel node)
      {
         var target = GetExistingNode(orgId, node?.NodeId);
         _dataAccess.MigrateAffectedCustomPropertiesByVersionRemoved(orgId, target.NodeId);
         var result = _dataAccess.DeleteNodeVersion(orgId, target);
         _dataAccess.UpdateConfigurationCache(orgId);
         return result;
      }

      /// <summary>
      /// The properties of the node's or device's configuration with the values that apply to it.
      /// </summary>
      public List<PropertiesModel> RetrieveChildProperties(string orgId, string childId, string type)
      {
         var language = HelperMethods.GetCurrentCultureString();
         return IsDevice(orgId, childId, type)
            ? _dataAccess.GetDeviceProperties(orgId, childId, language)
            : _dataAccess.GetNodeProperties(orgId, childId, language);
      }

      /// <summary>
      /// Sets the child's own value of a property of its configuration. The value must match the property's
      /// expression (or its data type's), and be empty only where the property allows it.
      /// </summary>
      public void OverwriteChildProperty(string orgId, string childId, string type, PropertiesModel property, string userId)
      {
         var isDevice = IsDevice(orgId, childId, type);
         var definition = RetrieveChildProperties(orgId, childId, type).FirstOrDefault(p => p.PropertyId == property?.PropertyId);
         if (definition == null)
            throw new ApiException(ApiError.PropertyIdDoesNotExist);
         var pattern = string.IsNullOrEmpty(definition.PropertyRegex) ? definition.DataTypeRegexp : definition.PropertyRegex;
         if (string.IsNullOrEmpty(property.PropertyValue)
               ? !definition.PropertyAllowEmpty
               : !string.IsNullOrEmpty(pattern) && !Regex.IsMatch(property.PropertyValue, pattern))
            throw new ApiException(ApiError.PropertyValueIncorrect);
         if (_dataAccess.PutChildProperty(orgId, childId, isDevice ? 1 : 0, property, userId).Count == 0)
            throw new ApiException(ApiError.PropertyIdDoesNotExist);
         _dataAccess.UpdateConfigurationCache(orgId);
      }

      /// <summary>
      /// Drops the child's own value, so the inherited one (or the default) applies again.
      /// </summary>
      public void RevertChildProperty(string orgId, string childId, string type, PropertiesModel property)
      {
         var isDevice = IsDevice(orgId, childId, type);
         if (_dataAccess.DeleteChildProperty(orgId, childId, isDevice ? 1 : 0, property).Count == 0)
            throw new ApiException(ApiError.PropertyIdDoesNotExist);
         _dataAccess.UpdateConfigurationCache(orgId);
      }

      public PropertiesMigrationStatus GetStatusByAssignsVersionToNode(string orgId, NodesModel node, ConfigurationsModel version)
      {
         return Status(_dataAccess.GetAffectedCustomPropertiesByNewVersion(orgId, node?.NodeId, version?.VersionId, HelperMethods.GetCurrentCultureString()));
      }

      public PropertiesMigrationStatus GetStatusByPutNodeAssignParent(string orgId, string parentId, NodesModel node)
      {
         return Status(_dataAccess.GetAffectedCustomPropertiesByNewParent(orgId, node?.NodeId, parentId, HelperMethods.GetCurrentCultureString()));
      }

      public PropertiesMigrationStatus GetStatusByRemoveNodeVersion(string orgId, NodesModel node)
      {
         return Status(_dataAccess.GetAffectedCustomPropertiesByVersionRemoved(orgId, node?.NodeId, HelperMethods.GetCurrentCultureString()));
      }

      public PropertiesMigrationStatus GetStatusByDeleteNodeBulk(string orgId, NodesModel node)
      {
         return Status(_dataAccess.GetAffectedCustomPropertiesByNodeRemoved(orgId, node?.NodeId, HelperMethods.GetCurrentCultureString()));
      }

      public PropertiesMigrationStatus GetStatusByAssignDevicesToNode(string orgId, NodesModel node, List<Device> devices)
      {
         var xml = new XElement("Devices", (devices ?? new List<Device>()).Select(d => new XElement("Device", new XAttribute("device_id", d.DeviceId ?? ""))));
         return Status(_dataAccess.GetAffectedCustomPropertiesByDevicesMoved(orgId, xml.ToString(SaveOptions.DisableFormatting), node?.NodeId, HelperMethods.GetCurrentCultureString()));
      }

      /// <summary>
      /// MigrationStatus: every affected value has its property in the new configuration, so none is lost.
      /// </summary>
      internal static PropertiesMigrationStatus Status(List<AffectedCustomProperty> affected)
      {
         return new PropertiesMigrationStatus { MigrationStatus = affected.All(p => p.Found), AffectedCustomProperties = affected };
      }

      private NodesModel GetExistingNode(string orgId, string nodeId)
      {
         var node = nodeId == null ? new NodesModel() : GetNodeById(orgId, nodeId);
         if (node.NodeId == null)
            throw new ApiException(ApiError.NodeIdDoesNotExist);
         return node;
      }

      private static void ValidateNodeName(string name)
      {
         if (string.IsNullOrWhiteSpace(name))
            throw new ApiException(ApiError.InvalidNodeName);
      }

      /// <summary>
      /// Whether the child is a device ("device") or a node ("node") of the org; throws when it is neither.
      /// </summary>
      private bool IsDevice(string orgId, string childId, string type)
      {
         if (type == DeviceType)
         {
            if (_dataAccess.GetDeviceDetailsById(orgId, new Device { DeviceId = childId }).DeviceId == null)
               throw new ApiException(ApiError.DeviceIdDoesNotExist);
            return true;
         }
         if (type != NodeType)
            throw new ApiException(ApiError.ChildTypeIncorrect);
         GetExistingNode(orgId, childId);
         return false;
      }
   }
}
