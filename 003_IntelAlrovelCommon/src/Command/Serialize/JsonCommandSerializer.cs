/*
 * Turns commands into UTF-8 JSON bytes and back through JsonConvert with default settings. Null
 * input throws ArgumentNullException with a message naming the target type.
 */
using System;
using System.Text;
using Newtonsoft.Json;

namespace Intel.Alrovel.Common.Command.Serialize
{
    [Serializable]
    public class JsonCommandSerializer : ICommandSerializer
    {
        public T Deserialize<T>(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data", "Unable to deserialize to " + typeof(T).Name + ".");
            }

            // The bytes are read as UTF-8, and invalid sequences become replacement characters
            // instead of throwing.
            var jsonString = Encoding.UTF8.GetString(data);
            var obj = JsonConvert.DeserializeObject<T>(jsonString);

            return obj;
        }

        public byte[] Serialize<T>(T command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command", "Unable to serialize to " + typeof(T).Name + ".");
            }

            // Serialize and Deserialize both use UTF-8, so the output matches what Deserialize
            // reads.
            var jsonString = JsonConvert.SerializeObject(command);
            return Encoding.UTF8.GetBytes(jsonString);
        }
    }
}
