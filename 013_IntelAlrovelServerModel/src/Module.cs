using System;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Module model 
    /// </summary>
    public class Module
    {
        /// <summary>
        /// Module GUID
        /// </summary>
        public string ModuleId { get; set; }

        /// <summary>
        /// Alrovel module GUID
        /// </summary>
        public string AlrovelModuleId { get; set; }

        /// <summary>
        /// Organization GUID
        /// </summary>
        public string OrgId { get; set; }

        /// <summary>
        /// Manifest GUID
        /// </summary>
        public string ManifestId { get; set; }

        /// <summary>
        /// Module version number
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Module name
        /// </summary>
        public string ModuleName { get; set; }

        /// <summary>
        /// Flag determining if module is a core module
        /// </summary>
        public bool IsCore { get; set; }

        /// <summary>
        /// Device major version number
        /// </summary>
        public int MinVersionMajor { get; set; }

        /// <summary>
        /// Device minor version number
        /// </summary>
        public int MinVersionMinor { get; set; }

        /// <summary>
        /// Device build version number
        /// </summary>
        public int MinVersionBuild { get; set; }

        /// <summary>
        /// Device revision version number
        /// </summary>
        public int MinVersionRevision { get; set; }

        /// <summary>
        /// Device major kiosk revision version number
        /// </summary>
        public int MinVersionMajRevision { get; set; }

        /// <summary>
        /// Device minor kiosk revision version number
        /// </summary>
        public int MinVersionMinRevision { get; set; }

        /// <summary>
        /// Module major version number
        /// </summary>
        public int ModuleVersionMajor { get; set; }

        /// <summary>
        /// Module minor version number
        /// </summary>
        public int ModuleVersionMinor { get; set; }

        /// <summary>
        /// Module build version number
        /// </summary>
        public int ModuleVersionBuild { get; set; }

        /// <summary>
        /// Module revision version number
        /// </summary>
        public int ModuleVersionRevision { get; set; }

        /// <summary>
        /// Module major kiosk revision version number
        /// </summary>
        public int ModuleVersionMajRevision { get; set; }

        /// <summary>
        /// Module minor kiosk revision version number
        /// </summary>
        public int ModuleVersionMinRevision { get; set; }

        /// <summary>
        /// Manifest URL
        /// </summary>
        public string ManifestUrl { get; set; }

        /// <summary>
        /// Flag determining if module binaries are compressed
        /// </summary>
        public bool IsPacked { get; set; }
        /// <summary>
        /// These five fields have no documentation, unlike the fields above them.
        /// </summary>
        public string VersionId { get; set; }
        public string VersionName { get; set; }
        public string EntryPoint { get; set; }
        public string Hash { get; set; }
        public string Type { get; set; }
    }
}
