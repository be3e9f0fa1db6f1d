/*
 * A mutable pair of string key and value, with a parameterless constructor for serializers.
 */
using System;

namespace Intel.Alrovel.Common.Core
{
    [Serializable]
    public class KeyValuePair
    {
        public KeyValuePair() { }

        public KeyValuePair(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Prints the type name, then Key and Value on separate lines; a null part prints as empty.
        /// </summary>
        public override string ToString()
        {
            return GetType().Name + Environment.NewLine +
                   "Key: " + Key + Environment.NewLine +
                   "Value: " + Value;
        }
    }
}
