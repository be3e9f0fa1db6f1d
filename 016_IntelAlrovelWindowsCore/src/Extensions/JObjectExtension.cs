using System;
using Newtonsoft.Json.Linq;

namespace Intel.Alrovel.Windows.Core.Extensions
{
    public static class JObjectExtension
    {
        /// <summary>
        /// The stringComparison argument is ignored; lookup is always case-insensitive.
        /// </summary>
        public static string GetStringValue(this JObject jObject, string propertyName, StringComparison stringComparison)
        {
            // A missing property makes GetValue return null, which then throws on Value.
            return jObject.GetValue(propertyName, StringComparison.OrdinalIgnoreCase).Value<string>();
        }

        public static bool GetBoolValue(this JObject jObject, string propertyName, StringComparison stringComparison)
        {
            // The value is read as a string and parsed, so only "true" or "false" in any case are
            // accepted.
            return bool.Parse(jObject.GetValue(propertyName, StringComparison.OrdinalIgnoreCase).Value<string>());
        }
    }
}
