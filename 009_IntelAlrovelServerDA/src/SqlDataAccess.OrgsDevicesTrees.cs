/*
 * Reads and changes organizations, their node trees, devices, version assignments and module
 * property details by building a StoredProcedure with named SqlParameters and handing it to the
 * class's Execute helpers. Most methods make a single call and return either the rows or the first
 * row, falling back to a new empty model when nothing comes back. CreateOrg is the exception: it
 * opens its own connection and runs a chain of procedures inside one transaction, passing ids from
 * each step to the next. The bulk methods turn their id lists into small XML documents that travel
 * as one string parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Xml;
using Intel.Alrovel.Server.Model;
using System.Threading.Tasks;



namespace Intel.Alrovel.Server.DA
{
    /// <summary>
    /// CLASS HANDLING DB CONNECTION
    /// </summary>
    public partial class SqlDataAccess : IDataAccess
    {
        #region ORGANIZATIONS


        #region CREATE ORGANIZATION
        /// <summary>
        /// Sets up a new organization in one transaction: it creates the org row, copies the
        /// default modules into it, and splits them into hub and client groups. It then creates one
        /// version per non-empty group and bulk-assigns that group's modules to it. Finally it
        /// finds the root hub and client nodes and makes each new version their default. It returns
        /// true only after a commit. Any exception, or an empty org id, rolls everything back and
        /// returns false.
        /// </summary>
        public bool CreateOrg(Guid id, string name, string description, string hubConfigName, string clientConfigName, bool isFreeTrialAvailable)
        {
            //initial create org procedure
            var sp = new StoredProcedure { Name = "usp_org_create" };

            //copy all modules from pss
            var spLoadAllModulesForHub = new StoredProcedure { Name = "usp_default_module_initial_set" };

            //create default versions for in new organization
            var spVersionCreateForHub = new StoredProcedure { Name = "usp_version_insert" };
            // Two procedures with the same name are created as separate objects so that the hub
            // call and the client call each keep their own parameter list.
            var spVersionCreateForClient = new StoredProcedure { Name = "usp_version_insert" };

            //assign all modules to configs
            var spVersionAssignmentHub = new StoredProcedure { Name = "usp_module_bulk_assign_version" };
            // These are separate objects for the same reason: the hub and client bulk assignments
            // carry different version ids and module XML.
            var spVersionAssignmentClient = new StoredProcedure { Name = "usp_module_bulk_assign_version" };


            // get all nodes
            var spNodeGetAll = new StoredProcedure { Name = "usp_tree_get_all" };

            // This assignment and the client one below reuse the procedure that
            // PutAssignVersionToNode calls, here bound to the open transaction.
            var spDefaultVersionHubAssign = new StoredProcedure { Name = "usp_version_assign" };

            var spDefaultVersionClientAssign = new StoredProcedure { Name = "usp_version_assign" };

            // Every step below receives this connection and trx, so the created org, modules,
            // versions and assignments are committed or discarded together.
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                // The transaction has to start before any write so that the rollback in the catch
                // block can undo every earlier step.
                var trx = conn.BeginTransaction("OrgTransaction");
                try
                {
                    // create org
                    sp.Parameters = new List<IDbDataParameter>
                {
                    new SqlParameter("id", id),
                    new SqlParameter("name", name),
                    new SqlParameter("description", description),
                    new SqlParameter("is_free_trial_available", isFreeTrialAvailable)

                };
                    // The org id comes back as the procedure's scalar. A null or empty id stops
                    // the whole setup before any module is copied.
                    var orgId = (string)ExecuteScalarStoredProcedure(sp, conn, trx);
                    if (string.IsNullOrEmpty(orgId))
                    {
                        // Nothing has been written beyond the org call at this point, so the
                        // rollback leaves no partial organization behind.
                        trx.Rollback(); return false;
                    }




                    //get initial modules to be assigned to the configs
                    // load all modules from standard org to the new one and deactivate them in order to be assigned to the configs afterwards
                    spLoadAllModulesForHub.Parameters = new List<IDbDataParameter> { new SqlParameter("org_id", orgId) };
                    // The copied modules are read back inside the same transaction. The later
                    // split uses their ids and client flags.
                    var hubModules = ExecuteStoredProcedure<FullModuleModel>(spLoadAllModulesForHub, conn, trx);
                    var versionIdHubConfig = "";
                    // Both ids stay empty when a group has no modules, and the default-assignment
                    // checks further down rely on that.
                    var versionIdClientConfig = "";

                    // With zero copied modules, no versions or assignments are made, but the org
                    // itself is still committed and true is returned.
                    if (hubModules.Count > 0)
                    {
                        // filter modules for hub and client
                        var listHubModuleIds = new XmlDocument();
                        // The hub and client lists share one shape: a Modules root holding one
                        // Module element per id, with a module_id attribute. Example: three
                        // modules, two with IsClientModule false, give two Module elements here
                        // and one in the client document.
                        var rootHubModuleList = (XmlElement)listHubModuleIds.AppendChild(listHubModuleIds.CreateElement("Modules"));

                        var listClientModuleIds = new XmlDocument();
                        var rootClientModuleList = (XmlElement)listClientModuleIds.AppendChild(listClientModuleIds.CreateElement("Modules"));

                        foreach (var m in hubModules)
                        {
                            // Modules whose client flag equals false go to the hub list, and every
                            // other module goes to the client list.
                            if (m.IsClientModule == false)
                            {
                                var moduleIdHubNode = (XmlElement)rootHubModuleList.AppendChild(listHubModuleIds.CreateElement("Module"));
                                moduleIdHubNode.SetAttribute("module_id", m.ModuleId);
                            }
                            else
                            {
                                var moduleIdClientNode = (XmlElement)rootClientModuleList.AppendChild(listClientModuleIds.CreateElement("Module"));
                                moduleIdClientNode.SetAttribute("module_id", m.ModuleId);
                            }

                        }
                        //create hub default version
                        if (rootHubModuleList.ChildNodes.Count > 0)
                        {
                            // The hub flag is sent as the string "1", and the client version below
                            // sends "0".
                            spVersionCreateForHub.Parameters = new List<IDbDataParameter>
                            {
                                new SqlParameter("org_id", orgId),
                                new SqlParameter("version_name", hubConfigName),
                                new SqlParameter("is_hub", "1")
                            };
                            // This id is needed twice: for the bulk module assignment right below
                            // and for the default assignment to the hub root node.
                            versionIdHubConfig = (string)ExecuteScalarStoredProcedure(spVersionCreateForHub, conn, trx);



                            spVersionAssignmentHub.Parameters = new List<IDbDataParameter>
                            {
                                new SqlParameter("org_id", orgId),
                                new SqlParameter("version_id", versionIdHubConfig),
                                new SqlParameter("modules_xml", listHubModuleIds.InnerXml)
                            };

                            // The scalar result is ignored. Only an exception from this call would
                            // abort the setup.
                            ExecuteScalarStoredProcedure(spVersionAssignmentHub, conn, trx);
                        }

                        // create client default version
                        if (rootClientModuleList.ChildNodes.Count > 0)
                        {
                            // This mirrors the hub branch but uses the client config name and the
                            // hub flag "0".
                            spVersionCreateForClient.Parameters = new List<IDbDataParameter>
                            {
                                new SqlParameter("org_id", orgId),
                                new SqlParameter("version_name", clientConfigName),
                                new SqlParameter("is_hub", "0")
                            };
                            // The client version id is kept for the default assignment to the
                            // client root node.
                            versionIdClientConfig = (string)ExecuteScalarStoredProcedure(spVersionCreateForClient, conn, trx);


                            spVersionAssignmentClient.Parameters = new List<IDbDataParameter>
                            {
                                new SqlParameter("org_id", orgId),
                                new SqlParameter("version_id", versionIdClientConfig),
                                new SqlParameter("modules_xml", listClientModuleIds.InnerXml)
                            };
                            // Assigns the client modules to the client version. As with the hub
                            // call, the returned value is discarded.
                            ExecuteScalarStoredProcedure(spVersionAssignmentClient, conn, trx);
                        }

                        // select all nodes for org
                        spNodeGetAll.Parameters = new List<IDbDataParameter>
                        {
                            new SqlParameter("org_id", orgId)
                        };

                        // The tree is read inside the transaction so it sees rows written by the
                        // earlier steps. The root hub node is then the first row with no parent,
                        // Type "node" and IsHub 1, and the client root uses IsHub 0. If no such
                        // row exists, ElementAt(0) throws and the catch rolls everything back.
                        var result = ExecuteStoredProcedure<TreeChildrenModel>(spNodeGetAll, conn, trx);

                        // get hub node id
                        var hubRoot = result.Where(a => a.ParentId == null && a.Type == "node" && a.IsHub == 1).ElementAt(0).Id;





                        // assign hub default version
                        if (!string.IsNullOrEmpty(versionIdHubConfig) && !string.IsNullOrEmpty(hubRoot))
                        {
                            // This runs only when a hub version was created and a hub root id was
                            // found. An org without hub modules keeps its hub root unassigned.
                            spDefaultVersionHubAssign.Parameters = new List<IDbDataParameter>
                            {
                                new SqlParameter("org_id", orgId),
                                new SqlParameter("node_id", hubRoot),
                                new SqlParameter("version_id", versionIdHubConfig)
                            };
                            // The rows returned by the assignment are not used. The call only has
                            // to succeed within the transaction.
                            ExecuteStoredProcedure<ConfigurationsModel>(spDefaultVersionHubAssign, conn, trx);
                        }





                        // get client node id
                        var clientRoot = result.Where(a => a.ParentId == null && a.Type == "node" && a.IsHub == 0).ElementAt(0).Id;
                        // assign client default version
                        if (!string.IsNullOrEmpty(versionIdClientConfig) && !string.IsNullOrEmpty(clientRoot))
                        {

                            // This follows the same rule as the hub branch: it needs both a client
                            // version id and a client root id.
                            spDefaultVersionClientAssign.Parameters = new List<IDbDataParameter>
                            {
                                new SqlParameter("org_id", orgId),
                                new SqlParameter("node_id", clientRoot),
                                new SqlParameter("version_id", versionIdClientConfig)
                            };
                            // The assignment rows are discarded here as well.
                            ExecuteStoredProcedure<ConfigurationsModel>(spDefaultVersionClientAssign, conn, trx);
                        }
                    }

                    // The commit comes after both default assignments, so a failure in either one
                    // undoes the organization creation as well.
                    trx.Commit();
                    // Closing here is explicit, and the using block also disposes the connection
                    // on every path out of it.
                    conn.Close();
                }
                catch (Exception)
                {
                    // Every exception is swallowed after the rollback, so the caller sees only
                    // false, with no detail about which step failed.
                    trx.Rollback();
                    return false;
                }
            }

            // This point is reached only through the commit path. Both failure paths return false
            // earlier.
            return true;
        }
        #endregion

        #region DELETE ORGANIZATION
        /// <summary>
        /// Deletes the organization by id outside any explicit transaction and reports true when
        /// the procedure's scalar, read as an int, is above zero.
        /// </summary>
        public bool DeleteOrg(string id)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_org_delete",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("id", id)
                    }
            };

            return (int)ExecuteScalarStoredProcedure(sp) > 0;
        }
        #endregion

        #endregion

        #region DEVICES

        /// <summary>
        /// Looks up a node's details. A null NodeId is sent as DBNull.Value so the procedure
        /// receives SQL NULL and not a missing parameter.
        /// </summary>
        public NodesModel GetNodeDetailsById(string orgId, NodesModel node)
        {
            //create stored procedure
            var sp = new StoredProcedure
            {
                Name = "usp_node_get_details",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("org_id", orgId),
                        new SqlParameter("node_id", node.NodeId ?? (object)DBNull.Value)
                    }
            };
            //get results
            var result = ExecuteStoredProcedure<NodesModel>(sp, new List<string>
            {
                "NodeId",
                "NodeName",
                "ParentId",
                "IsHub"
            });

            // Callers always get an object back: an empty NodesModel stands for "no such node", so
            // they must check its fields and not test for null.
            return result.Count > 0 ? result[0] : new NodesModel();
        }

        /// <summary>
        /// Resolves a node's configuration in two steps. It first reads the version assigned to the
        /// node, then loads that version's full details in the requested language through
        /// GetVersionDetails.
        /// </summary>
        public ConfigurationsModel GetNodeVersion(string orgId, NodesModel node, string language)
        {
            //create stored procedure
            var sp = new StoredProcedure
            {
                Name = "usp_node_get_version",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("org_id", orgId),
                        new SqlParameter("node_id", node.NodeId)
                    }
            };
            //get results
            var result = ExecuteStoredProcedure<ConfigurationsModel>(sp);

            // The details are loaded only when a row came back with a non-null VersionId.
            // Otherwise an empty ConfigurationsModel is used.
            var returnResult = result.Count > 0 && result[0].VersionId != null
               ? GetVersionDetails(orgId, result[0].VersionId, language)
               : new ConfigurationsModel();

            // IsInherit is taken from the lookup row because GetVersionDetails knows nothing about
            // the node. Example: a row with VersionId "v1" and IsInherit true yields v1's details
            // marked inherited, while no row yields an empty model with IsInherit false.
            returnResult.IsInherit = result.Count > 0 && result[0].VersionId != null ? result[0].IsInherit : false;
            return returnResult;
        }



        /// <summary>
        /// Finds a node by name within one org, narrowed by the node's hub flag, so a hub node and
        /// a client node with the same name are looked up separately.
        /// </summary>
        public NodesModel GetNodeByName(string orgId, NodesModel node)
        {
            //create stored procedure
            var sp = new StoredProcedure
            {
                Name = "usp_node_get_by_name",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("org_id", orgId),
                        new SqlParameter("node_name", node.NodeName),
                        new SqlParameter("is_hub", node.IsHub)
                    }
            };
            //get results
            var result = ExecuteStoredProcedure<NodesModel>(sp, new List<string>
            {
                "NodeId",
                "NodeName",
                "ParentId"
            });

            // Only the first match is returned. If no node has that name, the result is an empty
            // NodesModel.
            return result.Count > 0 ? result[0] : new NodesModel();
        }

        /// <summary>
        /// Lists the devices under a node through the paginated helper. Sorting, search text and
        /// paging are optional and are passed to the procedure unchanged when left null.
        /// </summary>
        public PaginatedData<DeviceInfo> GetNodeDevices(string orgId, NodesModel node, string orderByColumn = null
            , bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_node_get_devices",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("node_id", node.NodeId),
                    new SqlParameter("is_hub", node.IsHub),
                    new SqlParameter("order_by_column", orderByColumn),
                    new SqlParameter("ascend", ascend),
                    new SqlParameter("query", query),
                    new SqlParameter("current_page", currentPage),
                    new SqlParameter("page_size", pageSize),

                }
            };
            // Unlike the single-row lookups, this returns the helper's PaginatedData directly,
            // with no empty fallback built here.
            return ExecutePaginatedStoredProcedure<DeviceInfo>(sp);
        }

        /// <summary>
        /// Fetches one device by its id within the org, listing the device fields the helper is
        /// asked for, including token, pairing and expiry values.
        /// </summary>
        public Device GetDeviceDetailsById(string orgId, Device device)
        {
            //create stored procedure
            var sp = new StoredProcedure
            {
                Name = "usp_device_get_by_device_id",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("org_id", orgId),
                        new SqlParameter("device_id", device.DeviceId)
                    }
            };
            //get results
            var result = ExecuteStoredProcedure<Device>(sp, new List<string>
            {
                "DeviceId",
                "OrgId",
                "NodeId",
                "OuId",
                "Fqdn",
                "FriendlyName",
                "LongToken",
                "IsPaired",
                "LastCheckinUtc",
                "ExpireDatetimeUtc",
                "ShortCode"
            });

            // A missing device comes back as an empty Device, so a blank DeviceId in the result
            // means it was not found.
            return result.Count > 0 ? result[0] : new Device();
        }



        /// <summary>
        /// Sends the device's IsEnabled flag to the procedure and returns the first row the
        /// procedure yields, which reflects the device after the change.
        /// </summary>
        public Device SetDeviceIsEnabled(string orgId, Device device)
        {
            //create stored procedure
            var sp = new StoredProcedure
            {
                Name = "usp_device_set_is_enabled",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("org_id", orgId),
                        new SqlParameter("device_id", device.DeviceId),
                        new SqlParameter("is_enabled", device.IsEnabled)
                    }
            };
            //get results
            var result = ExecuteStoredProcedure<Device>(sp);
            // When the procedure returns no rows, this falls back to an empty Device, the same as
            // the lookups.
            return result.Count > 0 ? result[0] : new Device();
        }



        /// <summary>
        /// Finds a device by the long token carried on the given Device. It uses the same procedure
        /// as the string overload below.
        /// </summary>
        public Device GetDeviceByLongToken(string orgId, Device device)
        {
            //create stored procedure
            var sp = new StoredProcedure
            {
                Name = "usp_device_get_by_long_token",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("org_id", orgId),
                        new SqlParameter("long_token", device.LongToken)
                    }
            };
            //get results
            var result = ExecuteStoredProcedure<Device>(sp);
            // The result is the first matching device, or an empty Device when the token matches
            // nothing in the org.
            return result.Count > 0 ? result[0] : new Device();
        }

        /// <summary>
        /// This overload takes the token directly, for callers that hold only the token string.
        /// </summary>
        public Device GetDeviceByLongToken(string orgId, string longToken)
        {
            //create stored procedure
            var sp = new StoredProcedure
            {
                Name = "usp_device_get_by_long_token",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("org_id", orgId),
                        new SqlParameter("long_token", longToken)
                    }
            };
            //get results
            var result = ExecuteStoredProcedure<Device>(sp);
            // The result and empty fallback match the Device overload above.
            return result.Count > 0 ? result[0] : new Device();
        }

        #endregion

        #region NODES

        #region GET

        /// <summary>
        /// Returns every tree row for the org. CreateOrg runs the same procedure inside its
        /// transaction to locate the root nodes.
        /// </summary>
        public List<TreeChildrenModel> GetTrees(string orgId)
        {
            //create stored procedure
            var sp = new StoredProcedure
            {
                Name = "usp_tree_get_all",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("org_id", orgId)
                    }
            };
            //get results
            return ExecuteStoredProcedure<TreeChildrenModel>(sp);
        }

        /// <summary>
        /// This is the asynchronous form of GetTrees. It builds the same procedure and awaits the
        /// async helper.
        /// </summary>
        public async Task<List<TreeChildrenModel>> GetTreesAsync(string orgId)
        {
            //create stored procedure
            var sp = new StoredProcedure
            {
                Name = "usp_tree_get_all",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("org_id", orgId)
                    }
            };
            //get results
            return await ExecuteStoredProcedureAsync<TreeChildrenModel>(sp);
        }


        /// <summary>
        /// The tree id is sent as the node_id parameter, so the branch is loaded starting from that
        /// node.
        /// </summary>
        public List<TreeChildrenModel> GetTreeChildren(string orgId, string treeId)
        {
            //create stored procedure
            var sp = new StoredProcedure
            {
                Name = "usp_tree_get_branch",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("org_id", orgId),
                        new SqlParameter("node_id", treeId)
                    }
            };
            //get results
            return ExecuteStoredProcedure<TreeChildrenModel>(sp);
        }


        #endregion

        #region POST

        /// <summary>
        /// Inserts a node under ParentId and returns the rows produced by the insert, which carry
        /// the new NodeId.
        /// </summary>
        public List<NodesModel> PostNodeInsert(string orgId, NodesModel node)
        {
            //create stored procedure
            var sp = new StoredProcedure
            {
                Name = "usp_node_insert",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("org_id", orgId),
                        new SqlParameter("parent_id", node.ParentId),
                        new SqlParameter("node_name", node.NodeName)
                    }
            };

            //get results
            return ExecuteStoredProcedure<NodesModel>(sp, new List<string>
            {
                "NodeId"
            });
        }
        #endregion

        #region PUT

        /// <summary>
        /// Renames and enables or disables a node in one call, then returns the first updated row
        /// or an empty NodesModel.
        /// </summary>
        public NodesModel PutNodeUpdate(string orgId, NodesModel node)
        {
            //create stored procedure
            var sp = new StoredProcedure
            {
                Name = "usp_node_update",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("org_id", orgId),
                        new SqlParameter("node_id", node.NodeId),
                        new SqlParameter("node_name", node.NodeName),
                        new SqlParameter("is_enabled", node.IsEnabled)
                    }
            };
            //get results
            var result = ExecuteStoredProcedure<NodesModel>(sp);
            return result.Count > 0 ? result[0] : new NodesModel();
        }

        /// <summary>
        /// Moves several nodes under one parent in a single procedure call, sending the ids as XML.
        /// </summary>
        public List<NodesModel> PutNodeAssignParent(string orgId, NodesModel parent, List<NodesModel> nodes)
        {
            var module = new XmlDocument();
            // The XML shape is a Nodes root with one Node element per id. Example: ids "a" and "b"
            // give <Nodes><Node node_id="a" /><Node node_id="b" /></Nodes>. An empty list sends
            // just the empty Nodes root.
            var rootNode = (XmlElement)module.AppendChild(module.CreateElement("Nodes"));
            foreach (var node in nodes)
            {
                var moduleID = (XmlElement)rootNode.AppendChild(module.CreateElement("Node"));
                // SetAttribute escapes the id value, so special characters inside an id cannot
                // break the XML.
                moduleID.SetAttribute("node_id", node.NodeId);
            }

            //create stored procedure
            var sp = new StoredProcedure
            {
                Name = "usp_node_bulk_move",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("org_id", orgId),
                        new SqlParameter("parent_id", parent.NodeId),
                        new SqlParameter("nodes_xml", module.InnerXml)
                    }
            };
            //get results
            return ExecuteStoredProcedure<NodesModel>(sp);
        }



        /// <summary>
        /// Moves one node under a new parent and reports true when the procedure's scalar, read as
        /// an int, is above zero.
        /// </summary>
        public bool PutNodeAssignParentSingle(string orgId, NodesModel parent, NodesModel node)
        {

            //create stored procedure
            var sp = new StoredProcedure
            {
                Name = "usp_node_move",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("org_id", orgId),
                        new SqlParameter("parent_id", parent.NodeId),
                        new SqlParameter("node_id", node.NodeId)
                    }
            };
            //get results
            return (int)ExecuteScalarStoredProcedure(sp) > 0;
        }

        #endregion

        #region DELETE
        /// <summary>
        /// Deletes a single node and returns whatever rows the delete procedure produces.
        /// </summary>
        public List<NodesModel> PostNodeDelete(string orgId, NodesModel node)
        {
            var sp = new StoredProcedure
            {
                Name = "usp_node_delete",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("org_id", orgId),
                        new SqlParameter("node_id", node.NodeId)
                    }
            };
            return ExecuteStoredProcedure<NodesModel>(sp, new List<string>
            {
               ""
            });
        }



        /// <summary>
        /// Deletes several nodes in one procedure call. The ids are sent in the same Nodes XML
        /// shape that PutNodeAssignParent uses.
        /// </summary>
        public List<NodesModel> PostNodeBulkDelete(string orgId, List<NodesModel> nodes)
        {
            var module = new XmlDocument();
            var rootNode = (XmlElement)module.AppendChild(module.CreateElement("Nodes"));
            foreach (var node in nodes)
            {
                var moduleID = (XmlElement)rootNode.AppendChild(module.CreateElement("Node"));
                // There is one Node element per input node, duplicates included, because the list
                // is not deduplicated before serialization.
                moduleID.SetAttribute("node_id", node.NodeId);
            }
            var sp = new StoredProcedure
            {
                Name = "usp_node_bulk_delete",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("org_id", orgId),
                        new SqlParameter("nodes_xml", module.InnerXml)
                    }
            };
            return ExecuteStoredProcedure<NodesModel>(sp);
        }
        #endregion

        #endregion

        #region DEVICE ASSIGNMENT

        /// <summary>
        /// Moves one device to the given node and returns the rows from the reassignment.
        /// </summary>
        public List<Device> PutAssignDeviceToNode(string orgId, NodesModel node, Device device)
        {
            //create stored procedure
            var sp = new StoredProcedure
            {
                Name = "usp_device_reassign_to_node",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("org_id", orgId),
                        new SqlParameter("node_id", node.NodeId),
                        new SqlParameter("device_id", device.DeviceId)
                    }
            };
            //get results
            return ExecuteStoredProcedure<Device>(sp, new List<string>
            {
                "DeviceId"
            });
        }



        /// <summary>
        /// This is the bulk form of PutAssignDeviceToNode: every listed device is moved to the node
        /// in one procedure call.
        /// </summary>
        public List<Device> PutAssignDevicesToNode(string orgId, NodesModel node, List<Device> devices)
        {
            var module = new XmlDocument();
            // The device XML has a Devices root with one Device element per id, each holding a
            // device_id attribute.
            var rootNode = (XmlElement)module.AppendChild(module.CreateElement("Devices"));
            foreach (var device in devices)
            {
                var moduleId = (XmlElement)rootNode.AppendChild(module.CreateElement("Device"));
                moduleId.SetAttribute("device_id", device.DeviceId);
            }
            //create stored procedure
            var sp = new StoredProcedure
            {
                Name = "usp_device_reassign_to_node_bulk",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("org_id", orgId),
                        new SqlParameter("node_id", node.NodeId),
                        new SqlParameter("devices_xml",module.InnerXml)
                    }
            };
            //get results
            return ExecuteStoredProcedure<Device>(sp);
        }


        /// <summary>
        /// Makes a version the node's assigned configuration. This is the same procedure CreateOrg
        /// uses for the root defaults, but it runs here without an explicit transaction.
        /// </summary>
        public List<ConfigurationsModel> PutAssignVersionToNode(string orgId, NodesModel node, ConfigurationsModel version)
        {
            //create stored procedure
            var sp = new StoredProcedure
            {
                Name = "usp_version_assign",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("org_id", orgId),
                        new SqlParameter("node_id", node.NodeId),
                        new SqlParameter("version_id", version.VersionId)
                    }
            };
            //get results
            return ExecuteStoredProcedure<ConfigurationsModel>(sp, new List<string>
            {
                "VersionId",
                "VersionName"
            });
        }

        /// <summary>
        /// Removes the node's version assignment. Afterwards GetNodeVersion may report an inherited
        /// version or an empty model, depending on what the lookup procedure returns.
        /// </summary>
        public NodesModel DeleteNodeVersion(string orgId, NodesModel node)
        {
            //create stored procedure
            var sp = new StoredProcedure
            {
                Name = "usp_version_unassign",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("org_id", orgId),
                        new SqlParameter("node_id", node.NodeId)
                    }
            };
            //get results
            var result = ExecuteStoredProcedure<NodesModel>(sp, new List<string>
            {
                "NodeId"
            });
            // The result is the first affected node, or an empty NodesModel when no rows come
            // back.
            return result.Count > 0 ? result[0] : new NodesModel();
        }
        #endregion

        #region PROPERTIES

        /// <summary>
        /// Loads one module property with its module context, definition, and value fields in a
        /// single row.
        /// </summary>
        public PropertiesModel GetPropertyDetailsById(string orgId, PropertiesModel property)
        {
            //create stored procedure
            var sp = new StoredProcedure
            {
                Name = "usp_module_properties_details",
                Parameters = new List<IDbDataParameter>
                    {
                        new SqlParameter("org_id", orgId),
                        new SqlParameter("property_id", property.PropertyId)
                    }
            };
            //get results
            var result = ExecuteStoredProcedure<PropertiesModel>(sp, new List<string>
            {
                "ModuleId",
                "ModuleName",
                "IsCore",
                "Version",
                "PropertyId",
                "PropertyKeyName",
                "PropertyName",
                "PropertyDescription",
                "PropertyDefaultValue",
                "DataTypeId",
                "PropertySelectOptions",
                "PropertyAlrovelType",
                "PropertyValueId",
                "PropertyValue",
                "IsMine",
            });
            // The result is the first row, or an empty PropertiesModel when the property id
            // matches nothing in the org.
            return result.Count > 0 ? result[0] : new PropertiesModel();
        }
        #endregion




    }
}
