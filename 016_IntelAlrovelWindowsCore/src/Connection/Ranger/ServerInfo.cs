/*
 * Holds the organization settings received for the Ranger connection and formats them as
 * multi-line text. Values are set through the constructor, but every property has a public setter
 * and can be changed afterwards.
 */
using System;
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Windows.Core.Connection.Ranger
{
    public class ServerInfo
    {
        public string OrgName { get; set; }
        public PrivacyMode PrivacyStatementMode { get; set; }
        public PairingMode PairingMode { get; set; }
        public bool OtaUpdatesEnabled { get; set; }
        public bool VerifyPluginsBeforeLoading { get; set; }
        public string SupportLink { get; set; }
        public bool AutoGenerateEmailAddress { get; set; }

        /// <summary>
        /// The privacyMode argument is stored in PrivacyStatementMode; all other parameters map to
        /// the property of the same name.
        /// </summary>
        public ServerInfo(string orgName, PrivacyMode privacyMode, PairingMode pairingMode, bool otaUpdatesEnabled, bool verifyPluginsBeforeLoading,string supportLink, bool autoGenerateEmailAddress)
        {
            OrgName = orgName;
            PrivacyStatementMode = privacyMode;
            PairingMode = pairingMode;
            OtaUpdatesEnabled = otaUpdatesEnabled;
            VerifyPluginsBeforeLoading = verifyPluginsBeforeLoading;
            SupportLink = supportLink;
            AutoGenerateEmailAddress = autoGenerateEmailAddress;
        }

        public override string ToString()
        {
            
            // Prints a "ServerInfo:" header and then one "Label: value" line per property, e.g.
            // "PairingMode: <value>"; the OrgName and SupportLink labels are literal while the
            // others come from nameof, and SupportLink is printed last, after
            // AutoGenerateEmailAddress.
            string returnString = $@"ServerInfo:{Environment.NewLine}" +
                                  $@"OrgName: {OrgName}" +
                                  $@"{Environment.NewLine}{nameof(PrivacyStatementMode)}: {PrivacyStatementMode}" +
                                  $@"{Environment.NewLine}{nameof(PairingMode)}: {PairingMode}" +
                                  $@"{Environment.NewLine}{nameof(OtaUpdatesEnabled)}: {OtaUpdatesEnabled}" +
                                  $@"{Environment.NewLine}{nameof(VerifyPluginsBeforeLoading)}: {VerifyPluginsBeforeLoading}" +
                                  $@"{Environment.NewLine}{nameof(AutoGenerateEmailAddress)}: {AutoGenerateEmailAddress}" +
                                  $@"{Environment.NewLine}" +
                                  $@"SupportLink: {SupportLink}";

            return returnString;
        }
    }
}
