/*
 * Holds the details of one org connection as settable properties and formats them as multi-line
 * text. ToString writes a header line, then one "Name: value" line each for the ID, name, server
 * URL, privacy acceptance, short code, email, auto-discovery flag and delete flag. PairingToken
 * and ModerationToken appear in neither string. ToStringLite keeps only the ID, name, server URL
 * and auto-discovery flag. Lines are joined with Environment.NewLine, so the separator follows the
 * host platform.
 */
using System;

namespace Intel.Alrovel.Windows.Core.Context
{
    // ReSharper disable once InconsistentNaming
    /// <summary>
    /// Container class used to convey org connection information
    /// </summary>
    public class OrgConnectionInfo
    {
        public bool AutoDiscovered { get; set; }
        public Guid OrgId { get; set; }
        public string OrgName { get; set; }
        public string ServerUrl { get; set; }
        /// <summary>
        /// Null means no answer is recorded, which is distinct from an explicit false;
        /// string.Format prints it as an empty value.
        /// </summary>
        public bool? PrivacyStatementAccepted { get; set; }
        public string PairingToken { get; set; }
        public string ShortCode { get; set; }
        public string Email { get; set; }
        public string ModerationToken { get; set; }
        public bool IsDeleteAllowed { get; set; }

        public override string ToString()
        {
            // Unset string properties such as OrgName concatenate as empty text, so formatting
            // works on a freshly constructed instance.
            string strAll = "OrgConnectionInfo:" +
                string.Format("{0}{1}: {2}", Environment.NewLine, nameof(OrgId), OrgId) +
                Environment.NewLine + "OrgName: " + OrgName +
                Environment.NewLine + "ServerUrl: " + ServerUrl +
                string.Format("{0}{1}: {2}", Environment.NewLine, nameof(PrivacyStatementAccepted),
                    PrivacyStatementAccepted) +
                Environment.NewLine + "ShortCode: " + ShortCode +
                Environment.NewLine + "Email: " + Email +
                string.Format("{0}{1}: {2}", Environment.NewLine, nameof(AutoDiscovered), AutoDiscovered)+
                string.Format("{0}{1}: {2}", Environment.NewLine, nameof(IsDeleteAllowed), IsDeleteAllowed);
            return strAll;
        }

        public string ToStringLite()
        {
            string strAll = "OrgConnectionInfo:" +
                string.Format("{0}{1}: {2}", Environment.NewLine, nameof(OrgId), OrgId) +
                Environment.NewLine + "OrgName: " + OrgName +
                Environment.NewLine + "ServerUrl: " + ServerUrl +
                string.Format("{0}{1}: {2}", Environment.NewLine, nameof(AutoDiscovered), AutoDiscovered);
            return strAll;
        }
    }
}
