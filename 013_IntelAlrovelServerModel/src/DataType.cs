/*
 * Describes a data type by id, type name, category and a validation regular expression string.
 */
using System;

namespace Intel.Alrovel.Server.Model
{
    public class DataType
    {
        public int Id { get; set; }

        public string Type { get; set; }

        public string Category { get; set; }

        public string DataTypeRegexp { get; set; }
    }
}
