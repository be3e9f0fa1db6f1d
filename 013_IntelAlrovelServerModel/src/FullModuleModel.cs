using System;
using System.Collections.Generic;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Module details together with its editable properties.
    /// </summary>
    public class FullModuleModel
    {
        public string ModuleId { get; set; }

        public string AlrovelModuleId { get; set; }

        public string Version { get; set; }

        public string ModuleName { get; set; }

        public string ModuleDescription { get; set; }

        public bool IsCore { get; set; }

        public bool IsClientModule { get; set; }

        /// <summary>
        /// These four fields, with the two revisions below, make up the minimum device version.
        /// </summary>
        public int MinVersionMajor { get; set; }

        public int MinVersionMinor { get; set; }

        public int MinVersionBuild { get; set; }

        public int MinVersionRevision { get; set; }

        /// <summary>
        /// Recipe major Revision
        /// <value>Recipe major Revision in minimum device version</value>
        /// </summary>
        public int MinVersionMajRevision { get; set; }

        /// <summary>
        /// Recipe minor Revision
        /// <value>Recipe minor Revision in minimum device version</value>
        /// </summary>
        public int MinVersionMinRevision { get; set; }

        /// <summary>
        /// These fields make up the module's own version, in the same layout.
        /// </summary>
        public int ModuleVersionMajor { get; set; }

        public int ModuleVersionMinor { get; set; }

        public int ModuleVersionBuild { get; set; }

        public int ModuleVersionRevision { get; set; }

        /// <summary>
        /// Recipe major Revision
        /// </summary>
        public int ModuleVersionMajRevision { get; set; }

        /// <summary>
        /// Recipe minor Revision
        /// </summary>
        public int ModuleVersionMinRevision { get; set; }

        public string ManifestUrl { get; set; }

        public List<PropertiesModel> Properties { get; set; }
    }
}
