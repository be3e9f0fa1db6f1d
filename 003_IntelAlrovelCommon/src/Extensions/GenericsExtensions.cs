/*
 * Makes a deep copy of a value by binary-serializing it into an in-memory stream and reading it
 * back, so the result shares no references with the source.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Intel.Alrovel.Common.Extensions
{
    public static class GenericsExtensions
    {
        /// <summary>
        /// The ISerializable constraint is only checked at compile time; BinaryFormatter still
        /// decides at runtime whether the object graph can be serialized.
        /// </summary>
        public static T DeepClone<T>(this T source)
            where T : ISerializable
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, source);
                // Serialize leaves the stream at its end, so it is rewound before reading back.
                stream.Position = 0;
                // The cast back to T holds because the same graph that was just written is what
                // gets read.
                return (T) formatter.Deserialize(stream);
            }
        }
    }
}
