/*
 * Exposes stored procedures in a SQL Server database for permissions, server properties, data
 * types, meetings, tokens, moderators, maintenance cleanups and metadata. Each method builds a
 * StoredProcedure with a procedure name and a list of named SqlParameter values. It passes that to
 * one of the class's execution helpers: paginated, list, async list or scalar. It then shapes the
 * result into the return type. Single-row lookups take the first row and fall back to a new empty
 * model or to null when no rows come back. Scalar results are unboxed or converted to int, long,
 * string or Guid, and many are compared with zero to give a bool.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using System.Threading.Tasks;

using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.DA
{
    /// <summary>
    /// Implementation of IDataAccess interface targeting MSSQL Server.
    /// </summary>
    public partial class SqlDataAccess : IDataAccess, IData, IDisposable
    {
        #region Permissions

    /// <summary>
    /// Returns one page of permissions for an organisation and language. The optional sort, filter
    /// and paging arguments go to the procedure unchanged, so a null argument becomes a parameter
    /// whose value is null.
    /// </summary>
    public PaginatedData<Permission> GetExistingPermissionList(string orgId, string language, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
    {
      // Create stored procedure
      var storedProc = new StoredProcedure()
      {
        Name = "usp_permission_get_list",
        Parameters = new List<IDbDataParameter>()
        {
         new SqlParameter("org_id", orgId),
         new SqlParameter("order_by_column", orderByColumn),
         new SqlParameter("ascend", ascend),
         new SqlParameter("query", query),
         new SqlParameter("current_page", currentPage),
         new SqlParameter("page_size", pageSize),
         new SqlParameter("language", language)
        }
      };

      // The paginated helper receives the fully built procedure and produces the PaginatedData
      // wrapper returned to the caller.
      return this.ExecutePaginatedStoredProcedure<Permission>(storedProc);
    }

    #endregion

        #region ServerProperties
        /// <summary>
        /// Pages through server properties the same way as the permission list, with language sent
        /// second instead of last.
        /// </summary>
        public PaginatedData<ServerPropertyModel> GetServerProperties(string orgId,string language, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            // The optional nullable arguments are boxed straight into SqlParameter values, so a
            // null bool? or int? gives a null parameter value rather than a default.
            var storedProc = new StoredProcedure()
            {
                Name = "usp_server_property_get_list",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("language", language),
                    new SqlParameter("order_by_column", orderByColumn),
                    new SqlParameter("ascend", ascend),
                    new SqlParameter("query", query),
                    new SqlParameter("current_page", currentPage),
                    new SqlParameter("page_size", pageSize)
                }
            };

            return ExecutePaginatedStoredProcedure<ServerPropertyModel>(storedProc);
        }

        /// <summary>
        /// Fetches the whole, unpaged list of server properties for the setup procedure, filtered
        /// by organisation only.
        /// </summary>
        public List<ServerPropertyModel> GetSetupServerProperties(string orgId)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_server_property_get_setup_list",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId)
                }
            };

            // The helper's list is returned as is, with no empty-result handling here.
            return ExecuteStoredProcedure<ServerPropertyModel>(storedProc);
        }

        /// <summary>
        /// Looks up one server property by key in the given language, which defaults to "en".
        /// </summary>
        public ServerPropertyModel GetServerPropertyByKey(string orgId, string key, string language = "en")
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_server_property_get_by_key",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("server_property_key", key),
                    new SqlParameter("language", language)
                }
            };

            // Both trailing helper arguments are passed as null.
            List<ServerPropertyModel> list = this.ExecuteStoredProcedure<ServerPropertyModel>(storedProc, null, null);
            // Count is never negative, so this branch means "no rows".
            if (list.Count <= 0)
            {
                // A missing key yields a new, empty ServerPropertyModel instead of null, so
                // callers must inspect its fields to detect absence.
                return new ServerPropertyModel();
            }
            // If the procedure returns several rows, only the first one is used.
            return list[0];
        }

        /// <summary>
        /// Async twin of GetServerPropertyByKey, using the same procedure name and parameters. A
        /// change to one should be mirrored in the other.
        /// </summary>
        public async Task<ServerPropertyModel> GetServerPropertyByKeyAsync(string orgId, string key, string language = "en")
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_server_property_get_by_key",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("server_property_key", key),
                    new SqlParameter("language", language)
                }
            };

            // The await hands back the full row list before the first-row selection below.
            var result = await this.ExecuteStoredProcedureAsync<ServerPropertyModel>(storedProc, null, null);
            // Same fallback as the synchronous version: the first row if any, otherwise an empty
            // model, never null.
            return result.Count > 0 ? result[0] : new ServerPropertyModel();
        }

        /// <summary>
        /// Sets a single property value and reports success when the scalar returned by the
        /// procedure is above zero.
        /// </summary>
        public bool UpdateServerProperty(string orgId, string key, string value)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_server_property_update_value",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("server_property_key", key),
                    new SqlParameter("server_property_value", value)
                }
            };

            // The (int) cast unboxes, so the scalar must be a boxed int. A boxed long or decimal
            // throws InvalidCastException and a null scalar throws NullReferenceException. For
            // example, a returned 1 gives true and 0 gives false.
            return (int)this.ExecuteScalarStoredProcedure(storedProc, null, null) > 0;
        }

        /// <summary>
        /// Updates many properties in one call by serialising them into an XML string that the bulk
        /// procedure reads.
        /// </summary>
        public bool UpdateServerProperties(string orgId, List<Dictionary<string, string>> properties)
        {
            // The document has no XML declaration, so InnerXml holds only the element tree.
            var doc = new XmlDocument();
            // AppendChild returns the node it added, which lets the root element be created and
            // kept in one step.
            var propertiesNode = (XmlElement)doc.AppendChild(doc.CreateElement("Properties"));

            // A null properties list makes foreach throw NullReferenceException. An empty list
            // still sends a bare Properties root with no children.
            foreach (var prop in properties)
            {
                // One Property child is created per dictionary. For example, {key:"a", value:"1"}
                // becomes a Property element with property_key="a" and property_value="1".
                var element = (XmlElement)propertiesNode.AppendChild(doc.CreateElement("Property"));
                // Each dictionary must contain both "key" and "value" entries, otherwise the
                // indexer throws KeyNotFoundException before anything is sent. Attribute values
                // are escaped by XmlDocument when serialised.
                element.SetAttribute("property_key", prop["key"]);
                element.SetAttribute("property_value", prop["value"]);
            }

            // The whole batch goes to the database as a single call.
            var storedProc = new StoredProcedure()
            {
                Name = "usp_server_property_update_value_bulk",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("properties_xml", doc.InnerXml)
                }
            };

            // Success means the procedure's scalar is above zero. It must be a boxed int for the
            // cast to work.
            return (int)this.ExecuteScalarStoredProcedure(storedProc, null, null) > 0;
        }
        #endregion

        #region DataType

        /// <summary>
        /// Fetches one data type by numeric id in a language that defaults to "en".
        /// </summary>
        public DataType GetDataTypeById(int dataTypeId, string language = "en")
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_data_type_get_by_id",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("data_type_id", dataTypeId),
                    new SqlParameter("language", language)
                }
            };

            // Both trailing helper arguments are null, as in the property lookup.
            List<DataType> list = this.ExecuteStoredProcedure<DataType>(storedProc, null, null);
            if (list.Count <= 0)
            {
                // An unknown id yields an empty DataType rather than null.
                return new DataType();
            }
            return list[0];
        }

        /// <summary>
        /// Lists all data types in a language as the lighter BasicDataType model, with no paging.
        /// </summary>
        public List<BasicDataType> GetDataTypes(string language = "en")
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_data_type_get_list",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("language", language)
                }
            };

            // The list goes back exactly as the helper built it.
            return this.ExecuteStoredProcedure<BasicDataType>(storedProc, null, null);
        }
        #endregion

        #region Meeting

        /// <summary>
        /// Loads a meeting's details by organisation and meeting id.
        /// </summary>
        public Meeting GetMeeting(string orgId, string meetingId)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_meeting_get_detail",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("meeting_id", meetingId)
                }
            };

            // Only the procedure is passed here, unlike the three-argument calls used for server
            // properties and data types.
            List<Meeting> meetings = ExecuteStoredProcedure<Meeting>(storedProc);
            if (meetings.Count <= 0)
            {
                // A missing meeting becomes a new, empty Meeting, so callers check its fields
                // rather than testing for null.
                return new Meeting();
            }
            return meetings[0];
        }

        /// <summary>
        /// Same lookup pattern as GetMeeting, but the meeting is found by its long token instead of
        /// its id.
        /// </summary>
        public Meeting GetMeetingByLongToken(string orgId, string token)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_meeting_get_detail_by_long_token",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("long_token", token)
                }
            };

            List<Meeting> meetings = ExecuteStoredProcedure<Meeting>(storedProc);
            if (meetings.Count <= 0)
            {
                // Absent tokens also produce an empty Meeting, never null.
                return new Meeting();
            }

            return meetings[0];
        }

        /// <summary>
        /// Lists the connection info of devices attached to a meeting.
        /// </summary>
        public List<DeviceConnectionInfo> GetDeviceListByMeeting(string orgId, string meetingId)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_meeting_get_devices",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("meeting_id", meetingId),
                }
            };

            // The trailing comma in the parameter initialiser above is legal C# and adds no
            // parameter.
            List<DeviceConnectionInfo> list = ExecuteStoredProcedure<DeviceConnectionInfo>(storedProc);
            if (list.Count <= 0)
            {
                // An empty result is swapped for a freshly created empty list. Otherwise the
                // helper's own list instance is returned.
                return new List<DeviceConnectionInfo>();
            }
            return list;
        }

        /// <summary>
        /// Creates a meeting row and returns true when the scalar is above zero.
        /// </summary>
        public bool AddMeeting(string orgId, string meetingId)
        {
            // The status id is always the literal 1, whatever the caller passes. That literal
            // binds to the object-valued SqlParameter constructor, whereas a literal 0 would
            // convert implicitly to SqlDbType and select the type overload instead.
            var storedProc = new StoredProcedure()
            {
                Name = "usp_meeting_add",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("meeting_id", meetingId),
                    new SqlParameter("meeting_status_id", 1)
                }
            };

            // Unboxing cast: the scalar must be a boxed int.
            return (int)ExecuteScalarStoredProcedure(storedProc) > 0;
        }

        /// <summary>
        /// Removes a meeting by organisation and meeting id. Success follows the same "scalar above
        /// zero" rule.
        /// </summary>
        public bool DeleteMeeting(string orgId, string meetingId)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_meeting_delete",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("meeting_id", meetingId)
                }
            };

            return (int)this.ExecuteScalarStoredProcedure(storedProc) > 0;
        }

        /// <summary>
        /// Links a device, identified by its token, to a meeting.
        /// </summary>
        public bool AddDeviceToMeeting(string orgId, string meetingId, string token)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_meeting_add_device",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("meeting_id", meetingId),
                    new SqlParameter("token", token)
                }
            };

            return (int)ExecuteScalarStoredProcedure(storedProc) > 0;
        }

        /// <summary>
        /// Unlinks a device token from a meeting. This is the reverse of AddDeviceToMeeting, with
        /// the same three parameters.
        /// </summary>
        public bool DeleteDeviceFromMeeting(string orgId, string meetingId, string token)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_meeting_delete_device",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("meeting_id", meetingId),
                    new SqlParameter("token", token)
                }
            };

            return (int)ExecuteScalarStoredProcedure(storedProc) > 0;
        }
        #endregion

        #region Token
        /// <summary>
        /// Returns every token row matching an email within an organisation. An empty match gives
        /// whatever list the helper returns.
        /// </summary>
        public List<Token> GetTokensByEmail(string orgId, string email)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_tokens_get_by_email",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("email", email)
                }
            };

            return ExecuteStoredProcedure<Token>(storedProc);
        }
        #endregion

        #region Moderator

        /// <summary>
        /// Inserts a moderator from the request's Email and Name and parses the new id from the
        /// procedure's scalar. No other request fields are sent.
        /// </summary>
        public Guid CreateModerator(string orgId, ModeratorRequestModel request)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_moderator_insert",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("email", request.Email),
                    new SqlParameter("name", request.Name),
                }
            };

            // The direct string cast requires the scalar to be a string or null. A boxed Guid, for
            // example, throws InvalidCastException.
            string str = (string)this.ExecuteScalarStoredProcedure(storedProc);
            // Guid.Parse throws ArgumentNullException on a null string and FormatException on text
            // that is not a GUID.
            return Guid.Parse(str);
        }

        /// <summary>
        /// Pages through moderators for an organisation. Unlike the permission and property lists,
        /// no language parameter is sent.
        /// </summary>
        public PaginatedData<Moderator> GetModerators(string orgId, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_moderator_get_list",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("order_by_column", orderByColumn),
                    new SqlParameter("ascend", ascend),
                    new SqlParameter("query", query),
                    new SqlParameter("current_page", currentPage),
                    new SqlParameter("page_size", pageSize)
                }
            };

            return this.ExecutePaginatedStoredProcedure<Moderator>(storedProc);
        }

        public Moderator GetModeratorByEmail(string orgId, string email)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_moderator_get_by_email",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("email", email)
                }
            };

            // Besides the procedure, the helper receives a fixed list of four names.
            // GetModeratorByToken passes the same list, so the two should be kept in step.
            List<Moderator> list = this.ExecuteStoredProcedure<Moderator>(storedProc, new List<string> { "ModeratorId", "ModeratorToken", "Email", "Name" });
            if (list.Count <= 0)
            {
                // An unknown email produces an empty Moderator rather than null.
                return new Moderator();
            }
            return list[0];
        }

        /// <summary>
        /// Looks a moderator up by token using the same four-name list and the same empty-object
        /// fallback as the email lookup.
        /// </summary>
        public Moderator GetModeratorByToken(string orgId, string token)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_moderator_get_by_token",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("token", token)
                }
            };

            List<Moderator> list = this.ExecuteStoredProcedure<Moderator>(storedProc, new List<string> { "ModeratorId", "ModeratorToken", "Email", "Name" });
            if (list.Count <= 0)
            {
                return new Moderator();
            }
            return list[0];
        }

        /// <summary>
        /// Stores a token against a moderator id and returns true when the scalar converts to a
        /// value above zero.
        /// </summary>
        public bool AsssignTokenToModerator(string orgId, string moderatorId, string token)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_moderator_assign_token",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("moderator_id", moderatorId),
                    new SqlParameter("token", token),
                }
            };

            object val = this.ExecuteScalarStoredProcedure(storedProc);
            // Convert.ToInt32 accepts any convertible numeric scalar and turns null into 0, which
            // gives false. The unboxing casts elsewhere in this class fail on those cases instead.
            return Convert.ToInt32(val) > 0;
        }

        /// <summary>
        /// Returns the procedure's raw int instead of a bool, leaving its meaning to the caller.
        /// </summary>
        public int IsValidModeratorByEmail(string orgId, string email)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_moderator_valid_by_email",
                Parameters = new List<IDbDataParameter>()
                {
                  new SqlParameter("org_id", orgId),
                  new SqlParameter("email", email)
                }
            };

            // The scalar must be a boxed int for this cast to succeed.
            return (int)this.ExecuteScalarStoredProcedure(storedProc);
        }
        /// <summary>
        /// Same check as IsValidModeratorByEmail, but keyed by moderator id. The raw int is again
        /// passed straight through.
        /// </summary>
        public int IsValidModeratorById(string orgId, string moderatorId)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_moderator_valid_by_id",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("moderator_id", moderatorId)
                }
            };

            return (int)this.ExecuteScalarStoredProcedure(storedProc);
        }

        /// <summary>
        /// Deletes a moderator identified by email rather than id and returns the raw int scalar
        /// unchanged.
        /// </summary>
        public int DeleteModerator(string orgId, string email)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_moderator_delete",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("email", email),
                }
            };

            return (int)this.ExecuteScalarStoredProcedure(storedProc);
        }
        #endregion

        #region Maintenance
        /// <summary>
        /// Cleanup jobs in this region treat any non-negative scalar as success. For example, 0
        /// rows removed still returns true, and only a negative value returns false.
        /// </summary>
        public bool CleanExpiredPairingCodes()
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_paring_codes_clean"
            };

            // The procedure name is used exactly as spelled.
            return (int)this.ExecuteScalarStoredProcedure(storedProc) >= 0;
        }

        /// <summary>
        /// Runs the PIN cleanup procedure with no parameters, using the same "&gt;= 0 means
        /// success" rule.
        /// </summary>
        public bool CleanExpiredPins()
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_device_clean_pins"
            };

            return (int)this.ExecuteScalarStoredProcedure(storedProc) >= 0;
        }

        /// <summary>
        /// Removes meetings using a caller-supplied time difference, which is forwarded unchanged
        /// as an int.
        /// </summary>
        public bool CleanExpiredMeetings(int expirationMeetingTimeDiff)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_meeting_clean",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("expirationMeetingTimeDiff", expirationMeetingTimeDiff)
                }
            };

            return (int)this.ExecuteScalarStoredProcedure(storedProc) >= 0;
        }

        /// <summary>
        /// Cleans expired OTP tokens across the database. No organisation or other parameter is
        /// sent.
        /// </summary>
        public bool CleanExpiredOtpTokens()
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_otp_token_clean"
            };

            return (int)this.ExecuteScalarStoredProcedure(storedProc) >= 0;
        }

        /// <summary>
        /// Removes telemetry for one organisation according to a retention period in days. The
        /// value is forwarded as given, with no range check here.
        /// </summary>
        public bool CleanTelemetryData(string orgId, int metricsRetentionPolicyDays)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_metrics_clean",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("metricsRetentionPolicyDays", metricsRetentionPolicyDays)
                }
            };

            return (int)this.ExecuteScalarStoredProcedure(storedProc) >= 0;
        }

        /// <summary>
        /// Same retention-based cleanup as CleanTelemetryData, applied to logging data.
        /// </summary>
        public bool CleanLogsData(string orgId, int logsRetentionPolicyDays)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_logging_clean",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("logsRetentionPolicyDays", logsRetentionPolicyDays)
                }
            };

            return (int)this.ExecuteScalarStoredProcedure(storedProc) >= 0;
        }

        /// <summary>
        /// Lists an organisation's devices that the procedure reports against the given warning
        /// threshold.
        /// </summary>
        public List<Device> GetInactiveDevices(string orgId, int warningThreshold)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_device_get_inactives",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("warningThreshold", warningThreshold)
                }
            };

            return ExecuteStoredProcedure<Device>(storedProc);
        }

        /// <summary>
        /// Returns the admin users of an organisation as User models, straight from the list
        /// helper.
        /// </summary>
        public List<User> GetAdminUserList(string orgId)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_role_get_admin_users",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId)
                }
            };

            return ExecuteStoredProcedure<User>(storedProc);
        }

        /// <summary>
        /// Purges inactive devices and returns a count as long. The caller's int is sent under the
        /// parameter name purge_inactive_clients.
        /// </summary>
        public long PurgeInactiveDevices(string orgId, int valueServerProperty)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_maintenance_purge_inactive_devices",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("purge_inactive_clients", valueServerProperty),
                }
            };
            // Convert.ToInt64 widens an int, long or decimal scalar and maps null to 0, so a null
            // result reads as zero purged.
            return Convert.ToInt64(this.ExecuteScalarStoredProcedure(storedProc));
        }
        #endregion

        #region Metadata

        /// <summary>
        /// Pages through an organisation's metadata definitions with the usual sort, filter and
        /// paging arguments.
        /// </summary>
        public PaginatedData<MetadataValue> MetadataGetList(string orgId, string language, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_metadata_get_list",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("order_by_column", orderByColumn),
                    new SqlParameter("ascend", ascend),
                    new SqlParameter("query", query),
                    new SqlParameter("current_page", currentPage),
                    new SqlParameter("page_size", pageSize)
                }
            };

            return ExecutePaginatedStoredProcedure<MetadataValue>(storedProc);
        }

        /// <summary>
        /// Pages through metadata values for one device within an organisation. The device id is
        /// sent alongside the paging arguments.
        /// </summary>
        public PaginatedData<MetadataValue> MetadataGetValueList(string orgId, string deviceId, string language, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_metadata_get_list_value",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("device_id", deviceId),
                    new SqlParameter("order_by_column", orderByColumn),
                    new SqlParameter("ascend", ascend),
                    new SqlParameter("query", query),
                    new SqlParameter("current_page", currentPage),
                    new SqlParameter("page_size", pageSize)
                }
            };

            return ExecutePaginatedStoredProcedure<MetadataValue>(storedProc);
        }

        /// <summary>
        /// Fetches one metadata entry by id. Unlike most lookups here, it returns null when no row
        /// matches.
        /// </summary>
        public MetadataValue MetadataGetDetails(string orgId, string metadataId)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_metadata_get_details",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("metadata_id", metadataId)
                }
            };
            List<MetadataValue> list = this.ExecuteStoredProcedure<MetadataValue>(storedProc, null, null);
            if (list.Count <= 0)
            {
                // Null, not an empty object, so callers must check for it before dereferencing.
                return null;
            }
            return list[0];
        }

        /// <summary>
        /// Finds metadata by its name and returns null when nothing matches, like
        /// MetadataGetDetails.
        /// </summary>
        public MetadataValue MetadataGetByName(string orgId, string metadataName)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_metadata_get_by_name",
                Parameters = new List<IDbDataParameter>()
                {
                  new SqlParameter("org_id", orgId),
                  new SqlParameter("metadata", metadataName)
                }
            };

            List<MetadataValue> list = this.ExecuteStoredProcedure<MetadataValue>(storedProc, null, null);
            if (list.Count <= 0)
            {
                return null;
            }
            return list[0];
        }

        /// <summary>
        /// Inserts a metadata definition from the model's Metadata field and returns the
        /// procedure's scalar as a string.
        /// </summary>
        public string MetadataInsert(string orgId, MetadataValue metadataInfo)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_metadata_insert",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("metadata", metadataInfo.Metadata)
                }
            };

            // The string cast passes a null scalar through as null but throws InvalidCastException
            // for a non-string value such as a boxed Guid.
            return (string)this.ExecuteScalarStoredProcedure(storedProc);
        }

        /// <summary>
        /// Renames an existing metadata entry, identified by the model's MetadataId, and returns
        /// true when the scalar is above zero.
        /// </summary>
        public bool MetadataUpdate(string orgId, MetadataValue metadataInfo)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_metadata_update",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("metadata_id", metadataInfo.MetadataId),
                    new SqlParameter("metadata", metadataInfo.Metadata)
                }
            };

            return (int)this.ExecuteScalarStoredProcedure(storedProc) > 0;
        }

        /// <summary>
        /// Deletes a metadata entry by id within an organisation, using the same "scalar above
        /// zero" success rule.
        /// </summary>
        public bool MetadataDelete(string orgId, string metadataId)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_metadata_delete",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("org_id", orgId),
                    new SqlParameter("metadata_id", metadataId)
                }
            };

            return (int)this.ExecuteScalarStoredProcedure(storedProc) > 0;
        }

        /// <summary>
        /// Sets a device's value for one metadata entry. It is keyed only by metadata id and device
        /// id, with no organisation parameter.
        /// </summary>
        public bool MetadataChangeValue(string deviceId, MetadataValue metadataInfo)
        {
            var storedProc = new StoredProcedure()
            {
                Name = "usp_metadata_change_value",
                Parameters = new List<IDbDataParameter>()
                {
                    new SqlParameter("metadata_id", metadataInfo.MetadataId),
                    new SqlParameter("device_id", deviceId),
                    new SqlParameter("value", metadataInfo.Value)
                }
            };

            // True only for a boxed int scalar above zero. Other scalar types fail the cast.
            return (int)this.ExecuteScalarStoredProcedure(storedProc) > 0;
        }
        #endregion
    }
}
