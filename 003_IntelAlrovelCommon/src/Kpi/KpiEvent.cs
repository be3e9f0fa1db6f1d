namespace Intel.Alrovel.Common.Kpi
{
    /// <summary>
    /// Paired with KpiType to mark where each event starts and ends.
    /// </summary>
    public enum KpiEvent
    {
        ApplicationLaunch,
        ConnectionToHub,
        PinEntry,
        Presenting,
        PresentingAnApp,
        CloseLidAutoDisconnect,
        PresentExtendedDisplay,
        PlugExtendedDisplay,
        PresentingStatic,
        PresentingAv,
        ScheduledMeeting,
        FileTransfer,
        DownloadAndInstall,
        P2PPinReady,
        P2PConnection,
        AnnotationDrewOnClient,
        AnnotationDrewOnHub,
        /// <summary>
        /// The trailing comma is allowed in C#; new events should be added at the end to keep
        /// earlier numeric values.
        /// </summary>
        DnsSearch,
    }
}
