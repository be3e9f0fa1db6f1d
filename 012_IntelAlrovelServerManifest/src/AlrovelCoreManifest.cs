/*
 * Describes the core package: its id, localized name and description, version, per-OS file sets
 * for hub and client, settings, an entry point and bundled module manifests.
 * BsonManifestSerializer writes and reads it as BSON.
 */
namespace Intel.Alrovel.Server.Manifest
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.ObjectModel;

    [Serializable]
    public class AlrovelCoreManifest
    {
        /// <summary>
        /// Settings and both file sets start empty, so a new manifest can be filled without null
        /// checks; ModuleManifests is not created here.
        /// </summary>
        public AlrovelCoreManifest()
        {
            Settings = new Collection<ConfigurationSetting>();
            ClientFiles = new ManifestOsSet();
            HubFiles = new ManifestOsSet();
        }

        /// <summary>
        /// With Required.Always, Json.NET throws when input lacks Id, Name or Version.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public Guid Id { get; set; }

        [JsonProperty(Required = Required.Always)]
        public MultiLanguageString Name { get; set; }
        public MultiLanguageString Description { get; set; }
        [JsonProperty(Required = Required.Always)]
        public Version Version { get; set; }

        public ManifestOsSet HubFiles { get; set; }
        public ManifestOsSet ClientFiles { get; set; }
        public Collection<ConfigurationSetting> Settings { get; set; }
        public string EntryPoint { get; set; }

        /// <summary>
        /// The modules that ship with the core; null when none.
        /// </summary>
        public Collection<ModuleManifest> ModuleManifests { get; set; }

    }
}
