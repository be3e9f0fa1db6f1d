/*
 * Holds mutable user and client settings. ToString lists the properties one per line for text
 * output, and ClearProperties resets only the identity fields.
 */
using System;
using System.Collections.ObjectModel;

namespace Intel.Alrovel.UiControls.Client.Display
{
    public class SettingsInfo
    {
        public string UserName { get; set; }
        public bool CollectAndSendAnonymousData { get; set; }

        /// <summary>
        /// Raw image bytes; null means there is no avatar.
        /// </summary>
        public byte[] UserAvatar { get; set; }

        public string Initials { get; set; }
        public string EnterpriseId { get; set; }
        public string ServerUrl { get; set; }
        public Version AboutVersion { get; set; }
        public bool ShowPresentationBorder { get; set; }
        public bool SeparateViewingWindow { get; set; }
        public bool P2PAllowConnections { get; set; }
        public bool DisableAutoDiscovery { get; set; }
        public bool EnableDebugLog { get; set; }
        public Collection<Organization> OrganizationList { get; set; }
        public string OrgName { get; set; }
        public string SupportLink { get; set; }

        public override string ToString()
        {
            // Null strings concatenate as empty text after their label. UserAvatar and
            // OrganizationList print only their type names, because arrays and Collection<T> do
            // not override ToString. SupportLink is not listed.
            return "UserName: " + UserName + Environment.NewLine
                + $"{nameof(CollectAndSendAnonymousData)}: {CollectAndSendAnonymousData}{Environment.NewLine}"
                + "Initials: " + Initials + Environment.NewLine
                + $"{nameof(UserAvatar)}: {UserAvatar}{Environment.NewLine}"
                + "EnterpriseId: " + EnterpriseId + Environment.NewLine
                + "ServerUrl: " + ServerUrl + Environment.NewLine
                + $"{nameof(AboutVersion)}: {AboutVersion}{Environment.NewLine}"
                + $"{nameof(ShowPresentationBorder)}: {ShowPresentationBorder}{Environment.NewLine}"
                + $"{nameof(SeparateViewingWindow)}: {SeparateViewingWindow}{Environment.NewLine}"
                + $"{nameof(P2PAllowConnections)}: {P2PAllowConnections}{Environment.NewLine}"
                + $"{nameof(DisableAutoDiscovery)}: {DisableAutoDiscovery}{Environment.NewLine}"
                + $"{nameof(EnableDebugLog)}: {EnableDebugLog}{Environment.NewLine}"
                + $"{nameof(OrganizationList)}: {OrganizationList}{Environment.NewLine}"
                + "OrgName: " + OrgName + Environment.NewLine;
        }

        public void ClearProperties()
        {
            // The chained assignment sets all three strings to empty rather than null. Flags,
            // EnterpriseId, OrgName, AboutVersion and OrganizationList keep their values.
            UserName = ServerUrl = Initials = string.Empty;
            UserAvatar = null;
        }
    }
}
