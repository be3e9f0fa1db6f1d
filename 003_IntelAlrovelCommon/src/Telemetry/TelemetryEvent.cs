namespace Intel.Alrovel.Common.Telemetry
{
    /// <summary>
    /// Available events values for telemetry.
    /// </summary>
    public enum TelemetryEvent
    {
        /// <summary>
        /// Event for presenting type start.
        /// </summary>
        PresentScreen,
        /// <summary>
        /// Event for presenting type start.
        /// </summary>
        PresentAnApp,
        /// <summary>
        /// Event for presenting technology start.
        /// </summary>
        Rft,
        /// <summary>
        /// Event for presenting technology start.
        /// </summary>
        Av,
        /// <summary>
        /// Event for presenting technology start.
        /// </summary>
        VirtualExtendedDisplay,
        /// <summary>
        /// Event for connecting type start.
        /// </summary>
        ConnectionTroughMeetingId,
        /// <summary>
        /// Event for connecting type start.
        /// </summary>
        ConnectionTroughPin,
        /// <summary>
        /// Event for connecting type start.
        /// </summary>
        ScheduledMeetingLinkClick,
        /// <summary>
        /// Event for file sharing.
        /// </summary>
        FileSharing,
        /// <summary>
        /// Event for meeting lock.
        /// </summary>
        MeetingLock,
        /// <summary>
        /// Event for moderation mode.
        /// </summary>
        ModerationMode,
        /// <summary>
        /// Event for remote view.
        /// </summary>
        RemoteView,
        /// <summary>
        /// Event for annotation.
        /// </summary>
        Annotation,
        /// <summary>
        /// Event for simultaneous screen sharing.
        /// </summary>
        SimultaneousScreenSharing,
        /// <summary>
        /// Event for touch back.
        /// </summary>
        Touchback,
        /// <summary>
        /// Event for hardware inventory.
        /// </summary>
        HardwareInventory,
        /// <summary>
        /// Event for resolution.
        /// </summary>
        Resolution,
        /// <summary>
        /// Event for touch enabled.
        /// </summary>
        TouchEnabled,
        /// <summary>
        /// Event for displays connected.
        /// </summary>
        DisplaysConnected,
        /// <summary>
        /// Event for Os Info.
        /// </summary>
        OsInfo,
        /// <summary>
        /// Event for CPU Info.
        /// </summary>
        CpuInfo,
        /// <summary>
        /// Event for CPU Max Usage.
        /// </summary>
        CpuMaxUsage,
        /// <summary>
        /// Event for CPU Min Usage.
        /// </summary>
        CpuMinUsage,
        /// <summary>
        /// Event for CPU Avg Usage.
        /// </summary>
        CpuAvgUsage,
        /// <summary>
        /// Event for Memory Max Usage.
        /// </summary>
        MemoryMaxUsage,
        /// <summary>
        /// Event for Memory Min Usage.
        /// </summary>
        MemoryMinUsage,
        /// <summary>
        /// Event for Memory Avg Usage.
        /// </summary>
        MemoryAvgUsage,
        /// <summary>
        /// Event for Network Max Sent Data.
        /// </summary>
        NetworkMaxSentData,
        /// <summary>
        /// Event for Network Min Sent Data.
        /// </summary>
        NetworkMinSentData,
        /// <summary>
        /// Event for Network Avg Sent Data.
        /// </summary>
        NetworkAvgSentData,
        /// <summary>
        /// Event for Network Max Received Data.
        /// </summary>
        NetworkMaxReceivedData,
        /// <summary>
        /// Event for Network Min Received Data.
        /// </summary>
        NetworkMinReceivedData,
        /// <summary>
        /// Event for Network Avg Received Data.
        /// </summary>
        NetworkAvgReceivedData,
        /// <summary>
        /// Event for Drop Packets.
        /// </summary>
        DropPackets,
        /// <summary>
        /// Event for Amt.
        /// </summary>
        Amt,
        /// <summary>
        /// Event for app version.
        /// </summary>
        AppVersion,
        /// <summary>
        /// Event for Language.
        /// </summary>
        Language,
        /// <summary>
        /// Event  for Plugins Used.
        /// </summary>
        PluginsUsed,
        /// <summary>
        /// Event for Users connected in a session.
        /// </summary>
        UsersConnected,
        /// <summary>
        /// Event for user created plugins.
        /// </summary>
        PluginDefined,
        /// <summary>
        /// Event for Peer To Peer connection.
        /// </summary>
        PeerToPeer,
        /// <summary>
        /// Event for client previewed.
        /// </summary>
        ClientPreviewed,
        /// <summary>
        /// Event for client forced to start presenting.
        /// </summary>
        ClientForcedToStartPresenting,
        /// <summary>
        /// Event for client forced to stop presenting.
        /// </summary>
        ClientForcedToStopPresenting,
        /// <summary>
        /// Event for internal session data.
        /// </summary>
        InternalSessionData = 100,
        /// <summary>
        /// Event for Monthly Data.
        /// </summary>
        InternalMonthlyData = 101,
        /// <summary>
        /// Event for deferred OTA update change.
        /// </summary>
        OtaUpdateChanged = 1000
    }
}
