using System;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Model for UnapprovedModule
    /// </summary>
    public class UnapprovedModule
    {
        /// <summary>
        /// Gets or sets the unapproved manifest id.
        /// </summary>
        /// <value>
        /// The unapproved manifest identifier.
        /// </value>
        public string UnapprovedManifestId { get; set; }

        /// <summary>
        /// Gets or sets the certificate information.
        /// </summary>
        /// <value>
        /// The certificate information.
        /// </value>
        public string CertificateInfo { get; set; }

        /// <summary>
        /// Gets or sets the name of the module.
        /// </summary>
        /// <value>
        /// The name of the module.
        /// </value>
        public string ModuleName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is client module.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is client module; otherwise, <c>false</c>.
        /// </value>
        public bool IsClientModule { get; set; }


        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is core.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is core; otherwise, <c>false</c>.
        /// </value>
        public bool IsCore { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [already installed].
        /// </summary>
        public bool AlreadyInstalled { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public string Version { get; set; }
    }
}
