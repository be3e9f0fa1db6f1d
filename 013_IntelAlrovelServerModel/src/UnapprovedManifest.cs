using System.Collections.Generic;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    ///     Model for UnapprovedManifest.
    /// </summary>
    public class UnapprovedManifest
    {
        /// <summary>
        ///     Gets or sets the unapproved manifest id.
        /// </summary>
        /// <value>
        ///     The unapproved manifest identifier.
        /// </value>
        public string UnapprovedManifestId { get; set; }

        /// <summary>
        ///     Gets or sets the certificate information.
        /// </summary>
        /// <value>
        ///     The certificate information.
        /// </value>
        public string CertificateInfo { get; set; }

        /// <summary>
        ///     Gets or sets the modules.
        /// </summary>
        /// <value>
        ///     The modules.
        /// </value>
        public List<ModulesModel> Modules { get; set; }

        /// <summary>
        /// Gets or sets the file name.
        /// </summary>
        public string FileName { get; set; }
    }
}
