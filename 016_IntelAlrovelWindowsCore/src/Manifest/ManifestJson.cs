/*
 * Plain property bag that describes a module manifest. It holds identifiers, a name and URLs,
 * flags for core and packed modules, an entry point, a module type and a hash. It also holds the
 * minimum and module version parts, each as its own string. It has no behavior, so any parsing or
 * checking of these values belongs to the code that fills or reads it.
 */
using Intel.Alrovel.Common.Module.Common;
using System;

namespace Intel.Alrovel.Windows.Core.Manifest
{
    public class ManifestJson
    {
        #region Fields
        public string ManifestId { get; set; }
        public string Name { get; set; }
        public string VersionName { get; set; }
        public string Url { get; set; }
        public string ManifestUrl { get; set; }
        public string ModuleName { get; set; }
        public bool IsCore { get; set; }
        /// <summary>
        /// Version parts are plain strings, so nothing here makes sure they are numeric or
        /// complete.
        /// </summary>
        public string MinVersionMajor { get; set; }
        public string MinVersionMinor { get; set; }
        public string MinVersionBuild { get; set; }
        public string MinVersionRevision { get; set; }
        public string MinVersionMajRevision { get; set; }
        public string MinVersionMinRevision { get; set; }
        public string ModuleVersionMajor { get; set; }
        public string ModuleVersionMinor { get; set; }
        public string ModuleVersionBuild { get; set; }
        public string ModuleVersionRevision { get; set; }
        public string ModuleVersionMajRevision { get; set; }
        public string ModuleVersionMinRevision { get; set; }
        public bool IsPacked { get; set; }
        public string VersionId { get; set; }
        public string EntryPoint { get; set; }
        public ModuleType Type { get; set; }
        public string Hash { get; set; }
        #endregion
    }
}
