/*
 * A mutable holder for user and client settings: identity, avatar, server, version, display,
 * connection, logging and organization options. ToString renders every property except SupportLink
 * as one "name: value" line. ClearProperties resets only the user's identity fields and the server
 * URL and leaves the rest as they were.
 */
using System;
using System.Collections.ObjectModel;

namespace Intel.Alrovel.UiControls.Client.Display
{
    public class SettingsInfo
    {
        public string UserName { get; set; }
        public bool CollectAndSendAnonymousData { get; set; }
        public byte[] UserAvatar { get; set; }
        public string Initials { get; set; }
        public string EnterpriseId { get; set; }
        public string ServerUrl { get; set; }
        public Version AboutVersion { get; set; }
        public bool ShowPresentationBorder { get; set; }
        public bool SeparateViewingWindow { get; set; }
        public bool P2PAllowConnections { get; set; }
        public bool EnableDebugLog { get; set; }
        public Collection<Organization> OrganizationList { get; set; }
        public string OrgName { get; set; }

        public string SupportLink { get; set; }

        public override string ToString()
        {
            // Arrays and Collection<T> do not override ToString, so UserAvatar and
            // OrganizationList print as type names, not their contents. Null values print as empty
            // text.
            return $"{nameof(UserName)}: {UserName}{Environment.NewLine}" +
                $"{nameof(CollectAndSendAnonymousData)}: {CollectAndSendAnonymousData}{Environment.NewLine}" +
                $"{nameof(Initials)}: {Initials}{Environment.NewLine}" +
                $"{nameof(UserAvatar)}: {UserAvatar}{Environment.NewLine}" +
                $"{nameof(EnterpriseId)}: {EnterpriseId}{Environment.NewLine}" +
                $"{nameof(ServerUrl)}: {ServerUrl}{Environment.NewLine}" +
                $"{nameof(AboutVersion)}: {AboutVersion}{Environment.NewLine}" +
                $"{nameof(ShowPresentationBorder)}: {ShowPresentationBorder}{Environment.NewLine}" +
                $"{nameof(SeparateViewingWindow)}: {SeparateViewingWindow}{Environment.NewLine}" +
                $"{nameof(P2PAllowConnections)}: {P2PAllowConnections}{Environment.NewLine}" +
                $"{nameof(EnableDebugLog)}: {EnableDebugLog}{Environment.NewLine}" +
                $"{nameof(OrganizationList)}: {OrganizationList}{Environment.NewLine}" +
                $"{nameof(OrgName)}: {OrgName}{Environment.NewLine}";
        }

        public void ClearProperties()
        {
            // The chained assignment gives all three string.Empty, not null, while UserAvatar
            // becomes null. EnterpriseId, OrgName, SupportLink and the flags are kept.
            UserName = Initials = ServerUrl = string.Empty;
            UserAvatar = null;
        }
    }
}
