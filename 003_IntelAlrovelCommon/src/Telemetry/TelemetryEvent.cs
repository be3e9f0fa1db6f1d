namespace Intel.Alrovel.Common.Telemetry
{
    /// <summary>
    /// Available events values for telemetry. Under each event stand the other names the core
    /// gives it where it is logged, read back and uploaded; they share its value.
    /// </summary>
    public enum TelemetryEvent
    {
        /// <summary>
        /// Event for presenting type start.
        /// </summary>
        PresentScreen,
        ScreenPresent = PresentScreen,
        PresentingScreen = PresentScreen,
        PresentScreenSummation = PresentScreen,
        /// <summary>
        /// Event for presenting type start.
        /// </summary>
        PresentAnApp,
        AppPresent = PresentAnApp,
        PresentingAnApp = PresentAnApp,
        PresentAppSummation = PresentAnApp,
        /// <summary>
        /// Event for presenting technology start.
        /// </summary>
        Rft,
        RequestToPresent = Rft,
        RftSummation = Rft,
        /// <summary>
        /// Event for presenting technology start.
        /// </summary>
        Av,
        AV = Av,
        AdHocVoting = Av,
        AcceptanceVerificationSummation = Av,
        /// <summary>
        /// Event for presenting technology start.
        /// </summary>
        VirtualExtendedDisplay,
        ExtendedDisplay = VirtualExtendedDisplay,
        Extend = VirtualExtendedDisplay,
        EndpointExtension = VirtualExtendedDisplay,
        SecondaryConnectedSummation = VirtualExtendedDisplay,
        /// <summary>
        /// Event for connecting type start.
        /// </summary>
        ConnectionTroughMeetingId,
        Meeting = ConnectionTroughMeetingId,
        MeetingConnection = ConnectionTroughMeetingId,
        ClientConnecting = ConnectionTroughMeetingId,
        MeetingSummation = ConnectionTroughMeetingId,
        /// <summary>
        /// Event for connecting type start.
        /// </summary>
        ConnectionTroughPin,
        Pin = ConnectionTroughPin,
        PinConnection = ConnectionTroughPin,
        SessionPin = ConnectionTroughPin,
        PinProtectedSummation = ConnectionTroughPin,
        /// <summary>
        /// Event for connecting type start.
        /// </summary>
        ScheduledMeetingLinkClick,
        Link = ScheduledMeetingLinkClick,
        Connection = ScheduledMeetingLinkClick,
        ScheduledMeetingLinkClicked = ScheduledMeetingLinkClick,
        LinkProtectedSummation = ScheduledMeetingLinkClick,
        /// <summary>
        /// Event for file sharing.
        /// </summary>
        FileSharing,
        FileShared = FileSharing,
        SharingDocument = FileSharing,
        FileShareSummation = FileSharing,
        NumberofFilesShared = FileSharing,
        /// <summary>
        /// Event for meeting lock.
        /// </summary>
        MeetingLock,
        Lock = MeetingLock,
        SessionLock = MeetingLock,
        MeetingLockSystem = MeetingLock,
        SessionLockAndUnlock = MeetingLock,
        /// <summary>
        /// Event for moderation mode.
        /// </summary>
        ModerationMode,
        Moderation = ModerationMode,
        ModerationOn = ModerationMode,
        ModerationModeCurrString = ModerationMode,
        WasUserMuted = ModerationMode,
        ModerationUseSummation = ModerationMode,
        /// <summary>
        /// Event for remote view.
        /// </summary>
        RemoteView,
        RemoteViews = RemoteView,
        DeviceView = RemoteView,
        RemoteViewing = RemoteView,
        RemoteViewsSummation = RemoteView,
        /// <summary>
        /// Event for annotation.
        /// </summary>
        Annotation,
        Annotations = Annotation,
        DeviceAnnotation = Annotation,
        AnnotationUsed = Annotation,
        LogAnnotations = Annotation,
        AnnotationsSummation = Annotation,
        /// <summary>
        /// Event for simultaneous screen sharing.
        /// </summary>
        SimultaneousScreenSharing,
        SimultaneousSharing = SimultaneousScreenSharing,
        DeviceSimultaneousSharing = SimultaneousScreenSharing,
        SimultaneousScreenSharingMaxCount = SimultaneousScreenSharing,
        SamePresentation = SimultaneousScreenSharing,
        SimultaneousSharingSession = SimultaneousScreenSharing,
        /// <summary>
        /// Event for touch back.
        /// </summary>
        Touchback,
        TouchBack = Touchback,
        DeviceEmulation = Touchback,
        TouchBackOn = Touchback,
        ClosedCaptioningSummation = Touchback,
        /// <summary>
        /// Event for hardware inventory.
        /// </summary>
        HardwareInventory,
        Hardware = HardwareInventory,
        ConfigurationHardware = HardwareInventory,
        HardwareCollection = HardwareInventory,
        /// <summary>
        /// Event for resolution.
        /// </summary>
        Resolution,
        ConfigurationResolution = Resolution,
        MonitorResolution = Resolution,
        ResolutionCollection = Resolution,
        /// <summary>
        /// Event for touch enabled.
        /// </summary>
        TouchEnabled,
        ConfigurationTouchEnabled = TouchEnabled,
        MonitorTouchEnabled = TouchEnabled,
        TouchEnabledOnOff = TouchEnabled,
        /// <summary>
        /// Event for displays connected.
        /// </summary>
        DisplaysConnected,
        Display = DisplaysConnected,
        ConfigurationDisplay = DisplaysConnected,
        MonitorsCount = DisplaysConnected,
        DisplayCollection = DisplaysConnected,
        /// <summary>
        /// Event for Os Info.
        /// </summary>
        OsInfo,
        Os = OsInfo,
        ConfigurationOs = OsInfo,
        OsVersion = OsInfo,
        OsCollection = OsInfo,
        /// <summary>
        /// Event for CPU Info.
        /// </summary>
        CpuInfo,
        Cpu = CpuInfo,
        ConfigurationCpu = CpuInfo,
        ProcessorModel = CpuInfo,
        CpuCollection = CpuInfo,
        /// <summary>
        /// Event for CPU Max Usage.
        /// </summary>
        CpuMaxUsage,
        MaxCPU = CpuMaxUsage,
        PerformanceProcessorMax = CpuMaxUsage,
        KpiProcessorMaxUsage = CpuMaxUsage,
        /// <summary>
        /// Event for CPU Min Usage.
        /// </summary>
        CpuMinUsage,
        MinCPU = CpuMinUsage,
        PerformanceProcessorMin = CpuMinUsage,
        KpiProcessorMinUsage = CpuMinUsage,
        /// <summary>
        /// Event for CPU Avg Usage.
        /// </summary>
        CpuAvgUsage,
        AvgCPU = CpuAvgUsage,
        CpuAverageUsage = CpuAvgUsage,
        PerformanceProcessorAvg = CpuAvgUsage,
        KpiProcessorAverageUsage = CpuAvgUsage,
        /// <summary>
        /// Event for Memory Max Usage.
        /// </summary>
        MemoryMaxUsage,
        MaxMemory = MemoryMaxUsage,
        PerformanceMemoryMax = MemoryMaxUsage,
        KpiMemoryMaxUsage = MemoryMaxUsage,
        /// <summary>
        /// Event for Memory Min Usage.
        /// </summary>
        MemoryMinUsage,
        MinMemory = MemoryMinUsage,
        PerformanceMemoryMin = MemoryMinUsage,
        KpiMemoryMinimumUsage = MemoryMinUsage,
        /// <summary>
        /// Event for Memory Avg Usage.
        /// </summary>
        MemoryAvgUsage,
        AvgMemory = MemoryAvgUsage,
        MemoryAverageUsage = MemoryAvgUsage,
        PerformanceMemoryAvg = MemoryAvgUsage,
        KpiMemoryAverageUsage = MemoryAvgUsage,
        /// <summary>
        /// Event for Network Max Sent Data.
        /// </summary>
        NetworkMaxSentData,
        MaxDataSend = NetworkMaxSentData,
        DataSendMax = NetworkMaxSentData,
        PerformanceNetworkMaxSent = NetworkMaxSentData,
        ConnectionsDataSendMax = NetworkMaxSentData,
        /// <summary>
        /// Event for Network Min Sent Data.
        /// </summary>
        NetworkMinSentData,
        MinDataSend = NetworkMinSentData,
        DataSendMin = NetworkMinSentData,
        PerformanceNetworkMinSent = NetworkMinSentData,
        ConnectionsDataSendMin = NetworkMinSentData,
        /// <summary>
        /// Event for Network Avg Sent Data.
        /// </summary>
        NetworkAvgSentData,
        AvgDataSend = NetworkAvgSentData,
        DataSendAverage = NetworkAvgSentData,
        PerformanceNetworkAvgSent = NetworkAvgSentData,
        ConnectionsDataSendAverage = NetworkAvgSentData,
        /// <summary>
        /// Event for Network Max Received Data.
        /// </summary>
        NetworkMaxReceivedData,
        MaxDataReceived = NetworkMaxReceivedData,
        DataReceiveMax = NetworkMaxReceivedData,
        PerformanceNetworkMaxReceived = NetworkMaxReceivedData,
        ConnectionsDataReceivedMax = NetworkMaxReceivedData,
        /// <summary>
        /// Event for Network Min Received Data.
        /// </summary>
        NetworkMinReceivedData,
        MinDataReceived = NetworkMinReceivedData,
        DataReceiveMin = NetworkMinReceivedData,
        PerformanceNetworkMinReceived = NetworkMinReceivedData,
        ConnectionsDataReceivedMin = NetworkMinReceivedData,
        /// <summary>
        /// Event for Network Avg Received Data.
        /// </summary>
        NetworkAvgReceivedData,
        AvgDataReceived = NetworkAvgReceivedData,
        DataReceiveAverage = NetworkAvgReceivedData,
        PerformanceNetworkAvgReceived = NetworkAvgReceivedData,
        ConnectionsDataReceivedAverage = NetworkAvgReceivedData,
        /// <summary>
        /// Event for Drop Packets.
        /// </summary>
        DropPackets,
        IPV4DatagramsDiscarded = DropPackets,
        PerformanceNetworkDrops = DropPackets,
        ConnectionsDataLostMax = DropPackets,
        /// <summary>
        /// Event for Amt.
        /// </summary>
        Amt,
        ConfigurationAmt = Amt,
        SystemDetailAmtProvision = Amt,
        AmtCollection = Amt,
        /// <summary>
        /// Event for app version.
        /// </summary>
        AppVersion,
        Version = AppVersion,
        ActiveProcesses = AppVersion,
        AlrovelVersion = AppVersion,
        VersionUsageSummation = AppVersion,
        /// <summary>
        /// Event for Language.
        /// </summary>
        Language,
        ConfigurationLanguage = Language,
        CurrentLanguage = Language,
        LanguageLocale = Language,
        /// <summary>
        /// Event  for Plugins Used.
        /// </summary>
        PluginsUsed,
        Plugins = PluginsUsed,
        PluginInitStart = PluginsUsed,
        PluginUsed = PluginsUsed,
        PluginsUsedSummation = PluginsUsed,
        /// <summary>
        /// Event for Users connected in a session.
        /// </summary>
        UsersConnected,
        UserConnected = UsersConnected,
        ClientConnection = UsersConnected,
        UserConnectedSummation = UsersConnected,
        ClientCountConnected = UsersConnected,
        /// <summary>
        /// Event for user created plugins.
        /// </summary>
        PluginDefined,
        PluginDefinedEvent = PluginDefined,
        WorkflowStart = PluginDefined,
        CollateralReport = PluginDefined,
        PluginDefinedUsageSummation = PluginDefined,
        /// <summary>
        /// Event for Peer To Peer connection.
        /// </summary>
        PeerToPeer,
        PeerConnection = PeerToPeer,
        PeerToPeerWithClient = PeerToPeer,
        PeerToPeerSummation = PeerToPeer,
        /// <summary>
        /// Event for client previewed.
        /// </summary>
        ClientPreviewed,
        Preview = ClientPreviewed,
        PresenterConfirmationRequested = ClientPreviewed,
        SoloPresenterView = ClientPreviewed,
        PreviewSummation = ClientPreviewed,
        /// <summary>
        /// Event for client forced to start presenting.
        /// </summary>
        ClientForcedToStartPresenting,
        ForceStart = ClientForcedToStartPresenting,
        ForceStartPresenting = ClientForcedToStartPresenting,
        ForcedToPresent = ClientForcedToStartPresenting,
        StartPresentSummation = ClientForcedToStartPresenting,
        /// <summary>
        /// Event for client forced to stop presenting.
        /// </summary>
        ClientForcedToStopPresenting,
        ForceStop = ClientForcedToStopPresenting,
        ForceStopPresenting = ClientForcedToStopPresenting,
        ForcedToStopPresenting = ClientForcedToStopPresenting,
        StopPresentSummation = ClientForcedToStopPresenting,
        /// <summary>
        /// Event for internal session data.
        /// </summary>
        InternalSessionData = 100,
        SessionStart = InternalSessionData,
        SessionBegins = InternalSessionData,
        UseCaseNotTelemetryEvent = InternalSessionData,
        /// <summary>
        /// Event for Monthly Data.
        /// </summary>
        InternalMonthlyData = 101,
        Monthly = InternalMonthlyData,
        MonthlyCronSession = InternalMonthlyData,
        NotTelemetryEvent = InternalMonthlyData,
        /// <summary>
        /// Event for deferred OTA update change.
        /// </summary>
        OtaUpdateChanged = 1000
    }
}
