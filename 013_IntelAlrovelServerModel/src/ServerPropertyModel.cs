/*
 * Describes a server property for an organization: key and value, display name, description and
 * select options, data type id, name and regexp, a regex, an allow-empty flag and a read-only
 * flag.
 */
namespace Intel.Alrovel.Server.Model
{
    public class ServerPropertyModel
    {
        public ServerPropertyModel()
        {
            ServerPropertyReadOnly = false; // default read only is set to false
        }

        public string ServerPropertyKey { get; set; }

        public string ServerPropertyValue { get; set; }

        public string OrgId { get; set; }

        /// <summary>
        /// A byte, so ids here span 0 to 255, narrower than the int DataTypeId in BasicDataType and
        /// PropertiesModel.
        /// </summary>
        public byte DataTypeId { get; set; }

        public string DataTypeName { get; set; }

        public string DataTypeRegexp { get; set; }

        public string ServerPropertyName { get; set; }

        public string ServerPropertyDescription { get; set; }

        public string ServerPropertySelectOptions { get; set; }

        public string ServerPropertyUnityType { get; set; }

        public string ServerPropertyRegex { get; set; }

        public bool ServerPropertyAllowEmpty { get; set; }

        public bool ServerPropertyReadOnly { get; set; }

    }
}
