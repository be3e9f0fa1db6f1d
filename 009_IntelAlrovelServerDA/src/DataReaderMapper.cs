using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Intel.Alrovel.Server.DA
{
    /// <summary>
    /// Maps procedure rows onto model objects: a column fills the property whose name equals the
    /// column's name without underscores, ignoring case (device_id fills DeviceId). NULL columns
    /// and columns with no such property are skipped.
    /// </summary>
    public static class DataReaderMapper
    {
        /// <summary>
        /// Maps every remaining row of the reader.
        /// </summary>
        public static List<T> Map<T>(IDataReader reader)
        {
            var list = new List<T>();
            while (reader.Read())
            {
                list.Add(FillObjectFromDataRow<T>(reader));
            }
            return list;
        }

        /// <summary>
        /// Maps the reader's current row to a new T.
        /// </summary>
        public static T FillObjectFromDataRow<T>(IDataRecord record)
        {
            var item = Activator.CreateInstance<T>();
            var properties = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (var property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                         .Where(p => p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0))
            {
                if (!properties.ContainsKey(property.Name))
                    properties.Add(property.Name, property);
            }

            for (var i = 0; i < record.FieldCount; i++)
            {
                var value = record.GetValue(i);
                if (value == null || value == DBNull.Value ||
                    !properties.TryGetValue(record.GetName(i).Replace("_", string.Empty), out var target))
                    continue;
                target.SetValue(item, ConvertValue(value, target.PropertyType));
            }
            return item;
        }

        private static object ConvertValue(object value, Type propertyType)
        {
            var type = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(string))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type == typeof(Guid))
                return Guid.Parse(value.ToString());
            if (type.IsEnum)
                return value is string name
                    ? Enum.Parse(type, name, true)
                    : Enum.ToObject(type, Convert.ChangeType(value, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture));
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
