/*
 * Names the events passed to IKpiManager logging; several members are second names sharing a value
 * with the member beside them.
 */
namespace Intel.Alrovel.Common.Kpi
{
    public enum KpiEvent
    {
        // Each alias is placed so that ToString still gives its member's own name.
        ApplicationLaunch,
        LauncherStart = ApplicationLaunch,
        ConnectionToHub,
        Connection = ConnectionToHub,
        PinEntry,
        Presenting,
        PresentingAnApp,
        CloseLidAutoDisconnect,
        PresentExtendedDisplay,
        PlugExtendedDisplay,
        PresentingStatic,
        PresentingAv,
        Video = PresentingAv,
        ScheduledMeeting,
        FileTransfer,
        File_Transfer = FileTransfer,
        LauncherVersionDownloaded = DownloadAndInstall,
        /// <summary>
        /// The explicit 12 equals the value the sequence would give anyway, so later members keep
        /// their values; P2PConnection's 14 likewise follows P2PPinReady at 13.
        /// </summary>
        DownloadAndInstall = 12,
        P2PPinReady,
        UserConnected = P2PConnection,
        P2PConnection = 14,
        AnnotationDrewOnClient,
        AnnotationDrewOnHub,
        DnsSearch,
    }
}
