/*
 * Describes one module: owner side, id, localized name and description, its own version and the
 * minimum core version it needs, settings, per-OS files, installers, entry point, and its module
 * and feature kinds. BsonManifestSerializer round-trips it.
 */
namespace Intel.Alrovel.Server.Manifest
{
    using System;
    using System.Collections.ObjectModel;

    [Serializable]
    public class ModuleManifest
    {
        /// <summary>
        /// Files is not created here, so it stays null until set.
        /// </summary>
        public ModuleManifest()
        {
            Installers = new Collection<ManifestInstaller>();
            Settings = new Collection<ConfigurationSetting>();
        }
        public AlrovelModuleOwner Owner { get; set; }
        public Guid ModuleId { get; set; }
        public MultiLanguageString Name { get; set; }
        public MultiLanguageString Description { get; set; }
        public Version ModuleVersion { get; set; }
        public Version MinimumAlrovelVersion { get; set; }
        public Collection<ConfigurationSetting> Settings { get; set; }
        public ManifestOsSet Files { get; set; }
        public Collection<ManifestInstaller> Installers { get; set; }
        public string EntryPoint { get; set; }
        public ModuleType ModuleType { get; set; }
        public FeatureModuleType FeatureModuleType { get; set; }
    }
}
