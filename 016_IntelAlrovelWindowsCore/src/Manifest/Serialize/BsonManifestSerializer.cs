/*
 * Converts core and module manifests to BSON bytes and back with Json.NET. Every call adds a
 * VersionConverter, so Version values are written as strings and parsed back. Each method throws
 * ArgumentNullException for a null argument and creates a fresh JsonSerializer, so the class keeps
 * no state between calls.
 */
using System;
using System.IO;
using Intel.Alrovel.Common.Manifest;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Converters;

namespace Intel.Alrovel.Windows.Core.Manifest.Serialize
{
    public class BsonManifestSerializer : IManifestSerializer
    {
        public AlrovelCoreManifest DeserializeAlrovelCoreManifest(Stream coreManifestStream)
        {
            if (coreManifestStream == null) throw new ArgumentNullException(nameof(coreManifestStream));

            AlrovelCoreManifest alrovelCoreManifest;
            // Disposing the reader also closes the caller's stream, because Json.NET readers close
            // their input by default.
            using (var reader = new BsonDataReader(coreManifestStream))
            {
                var jsonSer = new JsonSerializer();
                jsonSer.Converters.Add(new VersionConverter());
                alrovelCoreManifest = jsonSer.Deserialize<AlrovelCoreManifest>(reader);
            }

            return alrovelCoreManifest;
        }

        public byte[] SerializeAlrovelCoreManifest(AlrovelCoreManifest coreManifest)
        {
            if (coreManifest == null) throw new ArgumentNullException(nameof(coreManifest));

            using (var workStream = new MemoryStream())
            {
                // The writer is disposed before ToArray so its output is flushed into the memory
                // stream. ToArray still works after the writer has closed that stream.
                using (var writer = new BsonDataWriter(workStream))
                {
                    var jsonSer = new JsonSerializer();
                    jsonSer.Converters.Add(new VersionConverter());
                    jsonSer.Serialize(writer, coreManifest);
                }

                return workStream.ToArray();
            }
        }

        /// <summary>
        /// Uses the same reader and converter setup as the core variant, producing a
        /// ModuleManifest.
        /// </summary>
        public ModuleManifest DeserializeModuleManifest(Stream moduleManifestStream)
        {
            if (moduleManifestStream == null) throw new ArgumentNullException(nameof(moduleManifestStream));

            ModuleManifest moduleManifest;
            using (var reader = new BsonDataReader(moduleManifestStream))
            {
                var jsonSer = new JsonSerializer();
                jsonSer.Converters.Add(new VersionConverter());
                moduleManifest = jsonSer.Deserialize<ModuleManifest>(reader);
            }

            return moduleManifest;
        }

        /// <summary>
        /// Uses the same writer setup as the core variant, returning the module manifest as a new
        /// byte array.
        /// </summary>
        public byte[] SerializeModuleManifest(ModuleManifest moduleManifest)
        {
            if (moduleManifest == null) throw new ArgumentNullException(nameof(moduleManifest));

            using (var workStream = new MemoryStream())
            {
                using (var writer = new BsonDataWriter(workStream))
                {
                    var jsonSer = new JsonSerializer();
                    jsonSer.Converters.Add(new VersionConverter());
                    jsonSer.Serialize(writer, moduleManifest);
                }

                return workStream.ToArray();
            }
        }
    }
}
