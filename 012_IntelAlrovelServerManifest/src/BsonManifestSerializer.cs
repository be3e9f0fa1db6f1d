/*
 * Converts manifests between BSON and objects using Json.NET. Each method builds a fresh
 * JsonSerializer with VersionConverter, so System.Version values are handled as strings in both
 * directions. Readers wrap the caller's stream, and writers fill an in-memory buffer that is
 * returned as a byte array.
 */
namespace Intel.Alrovel.Server.Manifest
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Bson;
    using Newtonsoft.Json.Converters;
    using System;
    using System.IO;

    public class BsonManifestSerializer : Serializer.IManifestSerializer
    {
        /// <summary>
        /// Reads BSON without a target type and returns the resulting token tree as JSON text. This
        /// method is not part of IManifestSerializer.
        /// </summary>
        public string DeserializeAsJson(Stream moduleManifest)
        {
            if (moduleManifest == null) throw new ArgumentNullException("moduleManifest");

            using (var bsonReader = new BsonDataReader(moduleManifest))
            {
                var serializer = new JsonSerializer();
                // Every path needs this converter, so versions written as strings by the Serialize
                // methods can be read back.
                serializer.Converters.Add(new VersionConverter());
                return serializer.Deserialize(bsonReader).ToString();
            }
        }

        public AlrovelCoreManifest DeserializeAlrovelCoreManifest(Stream coreManifest)
        {
            if (coreManifest == null) throw new ArgumentNullException("coreManifest");

            using (var bsonReader = new BsonDataReader(coreManifest))
            {
                var serializer = new JsonSerializer();
                serializer.Converters.Add(new VersionConverter());
                // Because of the Required.Always attributes, data missing Id, Name or Version
                // makes Json.NET throw here.
                return (AlrovelCoreManifest)serializer.Deserialize<AlrovelCoreManifest>(bsonReader);
            }
        }

        public byte[] SerializeAlrovelCoreManifest(AlrovelCoreManifest coreManifest)
        {
            if (coreManifest == null) throw new ArgumentNullException("coreManifest");

            using (var ms = new MemoryStream())
            {
                // The inner using must end before ToArray, because disposing the writer flushes
                // its output into ms. ToArray still works even though that disposal also closes
                // the stream.
                using (var datawriter = new BsonDataWriter(ms))
                {
                    var serializer = new JsonSerializer();
                    serializer.Converters.Add(new VersionConverter());
                    serializer.Serialize(datawriter, coreManifest);
                }

                return ms.ToArray();
            }
        }

        public ModuleManifest DeserializeModuleManifest(Stream moduleManifest)
        {
            if (moduleManifest == null) throw new ArgumentNullException("moduleManifest");

            using (var bsonReader = new BsonDataReader(moduleManifest))
            {
                var serializer = new JsonSerializer();
                serializer.Converters.Add(new VersionConverter());
                return (ModuleManifest)serializer.Deserialize<ModuleManifest>(bsonReader);
            }
        }

        /// <summary>
        /// This follows the same pattern as the core manifest. ModuleManifest has no Required
        /// attributes, so null properties are simply written out.
        /// </summary>
        public byte[] SerializeModuleManifest(ModuleManifest moduleManifest)
        {
            if (moduleManifest == null) throw new ArgumentNullException("moduleManifest");

            using (var ms = new MemoryStream())
            {
                using (var datawriter = new BsonDataWriter(ms))
                {
                    var serializer = new JsonSerializer();
                    serializer.Converters.Add(new VersionConverter());
                    serializer.Serialize(datawriter, moduleManifest);
                }

                return ms.ToArray();
            }
        }
    }
}
