/*
 * Describes a data type by numeric id, name and a regular expression string.
 */
namespace Intel.Alrovel.Server.Model
{
    public class BasicDataType
    {
        public int DataTypeId { get; set; }

        public string DataTypeName { get; set; }

        public string DataTypeRegexp { get; set; }
    }
}
