/*
 * Maps device, tree-node, module-property, org-unit and configuration-version operations onto
 * MySQL stored procedure calls. Each method gathers its inputs into MySqlParameter values named
 * after the procedure's arguments. It wraps them with the procedure name in a StoredProcedure and
 * hands that to one of the class's shared executors, which return rows, a paginated page, a scalar
 * or configuration data. Bulk operations first serialise their item identifiers into a small XML
 * document that travels as a single string argument. Single-item lookups mostly reduce the result
 * list to its first row and substitute an empty model when no row comes back, though the org-unit
 * lookups return null instead.
 */
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.Model;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;

namespace Intel.Alrovel.Server.DA
{
    public partial class MySqlDataAccess : IDataAccess
    {
        /// <summary>
        /// Returns one page of devices belonging to a node. Both NodeId and IsHub are read from the
        /// node object, so a caller must fill both. Sort column, direction, search text, page and
        /// page size are optional and forwarded unchanged.
        /// </summary>
        public PaginatedData<DeviceInfo> GetNodeDevices(string orgId, NodesModel node, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_org_id", orgId),
                new MySqlParameter("_node_id", node.NodeId),
                new MySqlParameter("_is_hub", node.IsHub),
                new MySqlParameter("_order_by_column", orderByColumn),
                new MySqlParameter("_ascend", ascend),
                new MySqlParameter("_query", query),
                new MySqlParameter("_current_page", currentPage),
                new MySqlParameter("_page_size", pageSize),
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_node_get_devices",
                Parameters = pars
            };

            // Uses the paginated executor, which matches the PaginatedData return type rather than
            // a plain list.
            return ExecutePaginatedStoredProcedure<DeviceInfo>(sp);
        }
        /// <summary>
        /// Only DeviceId is read from the passed device for the lookup; its other fields are
        /// ignored.
        /// </summary>
        public Device GetDeviceDetailsById(string orgId, Device device)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_org_id", orgId),
                new MySqlParameter("_device_id", device.DeviceId),
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_device_get_by_device_id",
                Parameters = pars
            };

            // Unlike SetDeviceIsEnabled and GetDeviceByLongToken, this call passes an explicit
            // list of eleven names as the executor's second argument.
            var result = ExecuteStoredProcedure<Device>(sp, new List<string>() { "DeviceId", "OrgId", "NodeId", "OuId", "Fqdn", "FriendlyName", "LongToken", "IsPaired", "LastCheckinUtc", "ExpireDatetimeUtc", "ShortCode" });

            // With any rows, only the first is returned. With none, a fresh Device comes back
            // instead of null, so callers must detect "not found" by inspecting its fields rather
            // than by a null check.
            if (result.Count > 0)
            {
                return result[0];
            }
            else
            {
                return new Device();
            }
        }

        /// <summary>
        /// Sends IsEnabled for the given device id and returns the first row the procedure reports
        /// back, or an empty Device when it reports none.
        /// </summary>
        public Device SetDeviceIsEnabled(string orgId, Device device)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_org_id", orgId),
                new MySqlParameter("_device_id", device.DeviceId),
                new MySqlParameter("_is_enabled", device.IsEnabled)
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_device_set_is_enabled",
                Parameters = pars
            };

            var result = ExecuteStoredProcedure<Device>(sp);

            if (result.Count > 0)
            {
                return result[0];
            }
            else
            {
                return new Device();
            }
        }

        /// <summary>
        /// Looks a device up by its long token alone, ignoring every other field of the argument.
        /// It reaches the same procedure and has the same empty-Device fallback as the string
        /// overload below.
        /// </summary>
        public Device GetDeviceByLongToken(string orgId, Device device)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_org_id", orgId),
                new MySqlParameter("_long_token", device.LongToken),
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_device_get_by_long_token",
                Parameters = pars
            };

            var result = ExecuteStoredProcedure<Device>(sp);

            if (result.Count > 0)
            {
                return result[0];
            }
            else
            {
                return new Device();
            }
        }

        /// <summary>
        /// Overload for callers holding only the token string; its behaviour matches the Device
        /// overload above.
        /// </summary>
        public Device GetDeviceByLongToken(string orgId, string longToken)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_org_id", orgId),
                new MySqlParameter("_long_token", longToken),
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_device_get_by_long_token",
                Parameters = pars
            };

            var result = ExecuteStoredProcedure<Device>(sp);

            if (result.Count > 0)
                return result[0];
            else
                return new Device();
        }

        /// <summary>
        /// Returns all tree rows for the organisation as one flat list rather than nested objects.
        /// The names passed include ParentId and Level.
        /// </summary>
        public List<TreeChildrenModel> GetTrees(string orgId)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_org_id", orgId)
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_tree_get_all",
                Parameters = pars,
            };

            return ExecuteStoredProcedure<TreeChildrenModel>(sp, new List<string>() { "ParentId", "Id", "Name", "Type", "HasProfile", "Level" });
        }

        /// <summary>
        /// Asynchronous twin of GetTrees with the same procedure and the same name list; keep the
        /// two in step when either changes. Because the await happens inside, executor exceptions
        /// surface when the returned task is awaited.
        /// </summary>
        public async System.Threading.Tasks.Task<List<TreeChildrenModel>> GetTreesAsync(string orgId)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_org_id", orgId)
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_tree_get_all",
                Parameters = pars,
            };

            return await ExecuteStoredProcedureAsync<TreeChildrenModel>(sp, new List<string>() { "ParentId", "Id", "Name", "Type", "HasProfile", "Level" });
        }

        /// <summary>
        /// Fetches one branch; the treeId argument is bound to the procedure's _node_id parameter.
        /// </summary>
        public List<TreeChildrenModel> GetTreeChildren(string orgId, string treeId)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_org_id", orgId),
                new MySqlParameter("_node_id", treeId)
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_tree_get_branch",
                Parameters = pars,
            };

            return ExecuteStoredProcedure<TreeChildrenModel>(sp);
        }

        /// <summary>
        /// Creates a node under node.ParentId with node.NodeName, the only two fields read from the
        /// model, and returns the procedure's rows with NodeId named to the executor.
        /// </summary>
        public List<NodesModel> PostNodeInsert(string orgId, NodesModel node)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
               new MySqlParameter("_org_id", orgId),
               new MySqlParameter("_parent_id", node.ParentId),
               new MySqlParameter("_node_name", node.NodeName)
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_node_insert",
                Parameters = pars
            };

            return ExecuteStoredProcedure<NodesModel>(sp, new List<string>() { "NodeId" });
        }

        /// <summary>
        /// Sends NodeName and IsEnabled together. A caller changing only one of them must still
        /// fill the other with its current value, or the procedure receives whatever the model
        /// happens to hold.
        /// </summary>
        public NodesModel PutNodeUpdate(string orgId, NodesModel node)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_org_id", orgId),
                new MySqlParameter("_node_id", node.NodeId),
                new MySqlParameter("_node_name", node.NodeName),
                new MySqlParameter("_is_enabled", node.IsEnabled)
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_node_update",
                Parameters = pars,
            };

            List<NodesModel> result = ExecuteStoredProcedure<NodesModel>(sp);

            // The first returned row is the result; an empty NodesModel stands for no row.
            if (result.Count > 0)
            {
                return result[0];
            }
            else
            {
                return new NodesModel();
            }
        }

        /// <summary>
        /// Moves many nodes under one parent in a single procedure call, using only NodeId of the
        /// parent and of each node.
        /// </summary>
        public List<NodesModel> PutNodeAssignParent(string orgId, NodesModel parent, List<NodesModel> nodes)
        {
            // Builds the id list as XML. For nodes with ids a and b, InnerXml becomes <Nodes><Node
            // node_id="a" /><Node node_id="b" /></Nodes>, and an empty list yields <Nodes />.
            // XmlDocument escapes attribute values when serialising, so quotes or ampersands in an
            // id do not break the document.
            XmlDocument doc = new XmlDocument();
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("Nodes"));
            foreach (NodesModel n in nodes)
            {
                XmlElement element = (XmlElement)root.AppendChild(doc.CreateElement("Node"));
                element.SetAttribute("node_id", n.NodeId);
            }
            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_node_bulk_move",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_parent_id", parent.NodeId),
                    new MySqlParameter("_nodes_xml", doc.InnerXml)
                }
            };

            // Returns whatever rows the move procedure reports; list results get no empty-model
            // substitution.
            return ExecuteStoredProcedure<NodesModel>(sp);
        }

        /// <summary>
        /// Single-node form of PutNodeAssignParent, which calls a different procedure and reads a
        /// scalar instead of rows.
        /// </summary>
        public bool PutNodeAssignParentSingle(string orgId, NodesModel parent, NodesModel node)
        {
            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_node_move",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_parent_id", parent.NodeId),
                    new MySqlParameter("_node_id", node.NodeId)
                }
            };

            // The scalar is converted to an integer, and any positive value counts as success. A
            // returned 1 gives true, 0 gives false, and a null scalar converts to 0, which also
            // gives false.
            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp)) > 0;
        }


        /// <summary>
        /// Deletes one node by NodeId and returns the procedure's rows as NodesModel items.
        /// </summary>
        public List<NodesModel> PostNodeDelete(string orgId, NodesModel node)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_org_id", orgId),
                new MySqlParameter("_node_id", node.NodeId)
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_node_delete",
                Parameters = pars,
            };

            return ExecuteStoredProcedure<NodesModel>(sp, new List<string>() { "" });
        }

        /// <summary>
        /// Builds the same &lt;Nodes&gt;/&lt;Node node_id&gt; XML shape as PutNodeAssignParent, but
        /// sends no parent id, only the organisation and the list.
        /// </summary>
        public List<NodesModel> PostNodeBulkDelete(string orgId, List<NodesModel> nodes)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("Nodes"));
            foreach (NodesModel n in nodes)
            {
                XmlElement element = (XmlElement)root.AppendChild(doc.CreateElement("Node"));
                element.SetAttribute("node_id", n.NodeId);
            }
            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_node_bulk_delete",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_nodes_xml", doc.InnerXml)
                }
            };

            return ExecuteStoredProcedure<NodesModel>(sp);
        }

        /// <summary>
        /// Reassigns a single device to a node by DeviceId and NodeId; the bulk form below handles
        /// many devices in one call.
        /// </summary>
        public List<Device> PutAssignDeviceToNode(string orgId, NodesModel node, Device device)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_org_id", orgId),
                new MySqlParameter("_node_id", node.NodeId),
                new MySqlParameter("_device_id", device.DeviceId)
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_device_reassign_to_node",
                Parameters = pars,
            };

            return ExecuteStoredProcedure<Device>(sp, new List<string>() { "DeviceId" });
        }

        /// <summary>
        /// Same pattern as the node bulk methods, with a Devices root and Device children. Devices
        /// x and y give &lt;Devices&gt;&lt;Device device_id="x" /&gt;&lt;Device device_id="y"
        /// /&gt;&lt;/Devices&gt;.
        /// </summary>
        public List<Device> PutAssignDevicesToNode(string orgId, NodesModel node, List<Device> devices)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("Devices"));
            foreach (Device n in devices)
            {
                XmlElement element = (XmlElement)root.AppendChild(doc.CreateElement("Device"));
                element.SetAttribute("device_id", n.DeviceId);
            }
            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_device_reassign_to_node_bulk",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_node_id", node.NodeId),
                    new MySqlParameter("_devices_xml", doc.InnerXml),
                }
            };

            return ExecuteStoredProcedure<Device>(sp);
        }

        /// <summary>
        /// Assigns a configuration version to a node using only VersionId and NodeId, and returns
        /// the procedure's rows as ConfigurationsModel items.
        /// </summary>
        public List<ConfigurationsModel> PutAssignVersionToNode(string orgId, NodesModel node, ConfigurationsModel version)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_org_id", orgId),
                new MySqlParameter("_node_id", node.NodeId),
                new MySqlParameter("_version_id", version.VersionId)
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_version_assign",
                Parameters = pars
            };

            return ExecuteStoredProcedure<ConfigurationsModel>(sp, new List<string>() { "VersionId", "VersionName" });
        }

        /// <summary>
        /// Removes the version assignment from a node. It returns the first row, or an empty
        /// NodesModel when none comes back.
        /// </summary>
        public NodesModel DeleteNodeVersion(string orgId, NodesModel node)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_org_id", orgId),
                new MySqlParameter("_node_id", node.NodeId)
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_version_unassign",
                Parameters = pars
            };

            List<NodesModel> result = ExecuteStoredProcedure<NodesModel>(sp, new List<string>() { "NodeId" });

            if (result.Count > 0)
            {
                return result[0];
            }
            else
            {
                return new NodesModel();
            }
        }

        /// <summary>
        /// Reads one property's details. _language is bound to DBNull.Value, which the procedure
        /// receives as SQL NULL, unlike the list methods below that pass the caller's language.
        /// </summary>
        public PropertiesModel GetPropertyDetailsById(string orgId, PropertiesModel property)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_org_id", orgId),
                new MySqlParameter("_property_id", property.PropertyId),
                new MySqlParameter("_language", DBNull.Value),
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_module_properties_details",
                Parameters = pars
            };

            // Fifteen names are passed here, the longest list in this class, covering module,
            // property definition and value fields.
            var result = ExecuteStoredProcedure<PropertiesModel>(sp, new List<string>() { "ModuleId", "ModuleName", "IsCore", "Version", "PropertyId", "PropertyKeyName", "PropertyName", "PropertyDescription",
                                                                                               "PropertyDefaultValue", "DataTypeId", "PropertySelectOptions", "PropertyAlrovelType", "PropertyValueId", "PropertyValue", "IsMine"});

            // Keeps only the first row; an empty PropertiesModel stands for a property that was
            // not found.
            if (result.Count > 0)
			{
                return result[0];
			}
            else
            {
                return new PropertiesModel();
            }

        }

        /// <summary>
        /// Lists a node's module properties in the requested language and returns the executor's
        /// list unchanged.
        /// </summary>
        public List<PropertiesModel> GetNodeProperties(string orgId, string nodeId, string language)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_org_id", orgId),
                new MySqlParameter("_node_id", nodeId),
                new MySqlParameter("_language", language),
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_module_properties_get_by_node_id",
                Parameters = pars
            };

            var result = ExecuteStoredProcedure<PropertiesModel>(sp);

            return result;
        }

        /// <summary>
        /// Device counterpart of GetNodeProperties, with the device id in place of the node id.
        /// </summary>
        public List<PropertiesModel> GetDeviceProperties(string orgId, string deviceId, string language)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_org_id", orgId),
                new MySqlParameter("_device_id", deviceId),
                new MySqlParameter("_language", language),
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_module_properties_get_by_device_id",
                Parameters = pars
            };

            var result = ExecuteStoredProcedure<PropertiesModel>(sp);

            return result;
        }

        /// <summary>
        /// Sets one property value for an owner identified by childId, with the isDevice integer
        /// sent alongside. The property id and value come from the model, and lastUserUpdate is
        /// sent as _last_user_update.
        /// </summary>
        public List<PropertiesModel> PutChildProperty(string orgId, string childId, int isDevice, PropertiesModel property, string lastUserUpdate)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_owner_id", childId),
                new MySqlParameter("_is_device", isDevice),
                new MySqlParameter("_property_id", property.PropertyId),
                new MySqlParameter("_property_value", property.PropertyValue),
                new MySqlParameter("_last_user_update", lastUserUpdate),
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_module_property_update",
                Parameters = pars,
            };

            var result = ExecuteStoredProcedure<PropertiesModel>(sp, new List<string>() { "PropertyId" });

            return result;
        }

        /// <summary>
        /// Bulk form of PutChildProperty: all id/value pairs travel as one XML string, together
        /// with the organisation, owner, isDevice flag and lastUserUpdate.
        /// </summary>
        public List<PropertiesModel> PutChildProperties(string orgId, string childId, int isDevice, List<PropertiesModel> properties, string lastUserUpdate)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("Properties"));
            foreach(PropertiesModel n in properties)
            {
                XmlElement element = (XmlElement)root.AppendChild(doc.CreateElement("Property"));
                // Each pair becomes one element. Pairs (p1, 5) and (p2, on) give
                // <Properties><Property property_id="p1" property_value="5" /><Property
                // property_id="p2" property_value="on" /></Properties>, with values escaped by
                // XmlDocument when InnerXml is read.
                element.SetAttribute("property_id", n.PropertyId);
                element.SetAttribute("property_value", n.PropertyValue);
            }
            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_module_property_update_bulk",
                Parameters = new List<IDbDataParameter>()
                {
                    new MySqlParameter("_org_id", orgId),
                    new MySqlParameter("_owner_id", childId),
                    new MySqlParameter("_is_device", isDevice),
                    new MySqlParameter("_last_user_update", lastUserUpdate),
                    new MySqlParameter("_properties_xml", doc.InnerXml)
                }
            };

            return ExecuteStoredProcedure<PropertiesModel>(sp);
        }

        /// <summary>
        /// Calls the return-to-default procedure for one property of the owner, which is identified
        /// the same way as in PutChildProperty.
        /// </summary>
        public List<PropertiesModel> DeleteChildProperty(string orgId, string childId, int isDevice, PropertiesModel property)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_owner_id", childId),
                new MySqlParameter("_is_device", isDevice),
                new MySqlParameter("_property_id", property.PropertyId)
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_module_property_return_to_default",
                Parameters = pars
            };

            return ExecuteStoredProcedure<PropertiesModel>(sp, new List<string>() { "PropertyId" });
        }

        /// <summary>
        /// Creates an org unit bound to orgUnit.NodeId with its name, and returns the procedure's
        /// scalar converted to text.
        /// </summary>
        public string PostOrgUnitInsert(string orgId, OrgUnitModel orgUnit)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
               new MySqlParameter("_node_id", orgUnit.NodeId),
               new MySqlParameter("_orgunit_name", orgUnit.OrgUnitName)
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_orgunit_insert",
                Parameters = pars
            };
           
            return ExecuteScalarStoredProcedure(sp).ToString();
        }

        /// <summary>
        /// Looks an org unit up by name, passing the node's hub flag with it.
        /// </summary>
        public OrgUnitModel GetOrgUnitByName(string orgId, OrgUnitModel orgUnit, NodesModel node)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_org_id", orgId),
                new MySqlParameter("_orgunit_name", orgUnit.OrgUnitName),
                new MySqlParameter("_is_hub", node.IsHub)
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_orgunit_get_by_name",
                Parameters = pars
            };
            
            var result = ExecuteStoredProcedure<OrgUnitModel>(sp);

            // Unlike the device getters, a missing row yields null rather than an empty model. A
            // null list maps to null here, and FirstOrDefault gives null for an empty list.
            if (result == null)
                return null;
          
            return result.FirstOrDefault();
        }
        /// <summary>
        /// Looks an org unit up by its node id alone, with the same null-on-missing rule as
        /// GetOrgUnitByName.
        /// </summary>
        public OrgUnitModel GetOrgUnitById(string orgId, OrgUnitModel orgUnit)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_node_id", orgUnit.NodeId)
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_orgunit_get_by_id",
                Parameters = pars
            };

            var result = ExecuteStoredProcedure<OrgUnitModel>(sp);

            if (result == null)
                return null;

            return result.FirstOrDefault();
        }

        /// <summary>
        /// Returns every org unit for the organisation exactly as the executor provides them.
        /// </summary>
        public List<OrgUnitModel> GetAllOrgUnit(string orgId)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_org_id", orgId)
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_orgunit_get_all",
                Parameters = pars
            };

            return ExecuteStoredProcedure<OrgUnitModel>(sp);
        }

        /// <summary>
        /// Renames the org unit at orgUnit.NodeId. As in PutNodeAssignParentSingle, success means a
        /// positive scalar.
        /// </summary>
        public bool UpdateOrgUnit(string orgId, OrgUnitModel orgUnit)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_node_id", orgUnit.NodeId),
                new MySqlParameter("_orgunit_name", orgUnit.OrgUnitName)
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_orgunit_update",
                Parameters = pars
            };

            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp)) > 0;
        }

        /// <summary>
        /// Deletes by node id alone and reports success as a positive scalar; the method takes no
        /// organisation argument.
        /// </summary>
        public bool DeleteOrgUnit(OrgUnitModel orgUnit)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_node_id", orgUnit.NodeId)
            };

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_orgunit_delete",
                Parameters = pars
            };

            return Convert.ToInt32(ExecuteScalarStoredProcedure(sp)) > 0;
        }

        /// <summary>
        /// Lists full configuration versions in the given language, forwarding sort column,
        /// direction and search text.
        /// </summary>
        public List<FullConfigurationsModel> GetFullVersions(string orgId, string language, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_org_id", orgId),
                new MySqlParameter("_language", language),
				new MySqlParameter("_order_by_column", orderByColumn),
				new MySqlParameter("_ascend", ascend),
				new MySqlParameter("_query", query),
				new MySqlParameter("_current_page", DBNull.Value),
				new MySqlParameter("_page_size", DBNull.Value),
			};

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_version_get_full_list",
                Parameters = pars
            };

            // Uses ExecuteConfigurationStoredProcedure, the same executor as GetFullVersion, which
            // returns a list of FullConfigurationsModel.
            return ExecuteConfigurationStoredProcedure(sp);
        }
        /// <summary>
        /// Fetches one version by id through the same list-returning executor. The configId
        /// argument is bound to _version_id.
        /// </summary>
        public FullConfigurationsModel GetFullVersion(string orgId, string language, string configId)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>()
            {
                new MySqlParameter("_org_id", orgId),
                new MySqlParameter("_language", language),
				new MySqlParameter("_version_id", configId),
			};

            StoredProcedure sp = new StoredProcedure()
            {
                Name = "usp_version_get_full_list_by_id",
                Parameters = pars
            };

            var result = ExecuteConfigurationStoredProcedure(sp);

            // Keeps the first item. With none, an empty FullConfigurationsModel is returned, which
            // matches the device getters rather than the org-unit ones.
            if (result.Count > 0)
            {
                return result[0];
            }
            else
            {
                return new FullConfigurationsModel();
            }
        }

    }
}
