/*
 * Turns commands into BSON bytes and back with Newtonsoft.Json, building a fresh JsonSerializer
 * with default settings on each call. Both directions reject null input with
 * ArgumentNullException.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

namespace Intel.Alrovel.Common.Command.Serialize
{
    public class BsonCommandSerializer : ICommandSerializer
    {
        public T Deserialize<T>(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // With default reader settings the root is read as a BSON document, not as a root
            // array.
            using (var dataStream = new MemoryStream(data))
            using (var reader = new BsonDataReader(dataStream))
            {
                var serializer = new JsonSerializer();
                return serializer.Deserialize<T>(reader);
            }
        }

        public byte[] Serialize<T>(T command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            using (var dataStream = new MemoryStream())
            using (var writer = new BsonDataWriter(dataStream))
            {
                var serializer = new JsonSerializer();
                serializer.Serialize(writer, command);
                // ToArray copies into a new array what the writer has put in the stream.
                return dataStream.ToArray();
            }
        }
    }
}
