// ReSharper disable InconsistentNaming

namespace Intel.Alrovel.Windows.Core
{
    /// <summary>
    /// Build-wide strings for each module, hub, client, launcher and web part. Every member except
    /// the two arrays is const, and C# copies const values into each referencing assembly at
    /// compile time, so after a change here every dependent project must be rebuilt to see the new
    /// value.
    /// </summary>
    public static class GlobalConsts
    {

        /// <summary>
        /// Each component has a Title, Product and Version constant, and most modules share the
        /// same Title, so only the Product string tells them apart.
        /// </summary>
        public const string ScreenSharingBuildAssemblyTitle = "Intel Alrovel®";
        public const string ScreenSharingBuildAssemblyProduct = "Intel Alrovel® Screen Sharing Module";
        /// <summary>
        /// Components that also have a Version64 constant use a different last part for it, 312
        /// here against 310. ManifestCmdLines embeds 312 in x86 cab names and 310 in x64 ones.
        /// </summary>
        public const string ScreenSharingBuildAssemblyVersion = "4.2.15038.312";
        public const string ScreenSharingBuildAssemblyVersion64 = "4.2.15038.310";
        public const string RemoteViewBuildAssemblyTitle = "Intel Alrovel®";
        public const string RemoteViewBuildAssemblyProduct = "Intel Alrovel® Remote View Module";
        public const string RemoteViewBuildAssemblyVersion = "4.2.15038.312";
        public const string RemoteViewBuildAssemblyVersion64 = "4.2.15038.310";
        public const string GuestAccessBuildAssemblyTitle = "Intel Alrovel®";
        public const string GuestAccessBuildAssemblyProduct = "Intel Alrovel® Guest Access Module";
        /// <summary>
        /// GuestAccess, QuickAccessView, FileTransfer, AppLauncher and LiveBackground have a single
        /// version constant. The LiveBackground x64 cab name in ManifestCmdLines embeds that single
        /// value, 31, and not a 64-bit one.
        /// </summary>
        public const string GuestAccessBuildAssemblyVersion = "4.2.15038.31";
        public const string QuickAccessViewBuildAssemblyTitle = "Intel Alrovel®";
        public const string QuickAccessViewBuildAssemblyProduct = "Intel Alrovel® Quick Access View Module";
        public const string QuickAccessViewBuildAssemblyVersion = "4.2.15038.31";
        public const string FileTransferBuildAssemblyTitle = "Intel Alrovel®";
        public const string FileTransferBuildAssemblyProduct = "Intel Alrovel® File Transfer Module";
        public const string FileTransferBuildAssemblyVersion = "4.2.15038.31";
        public const string AppLauncherBuildAssemblyTitle = "Intel Alrovel®";
        public const string AppLauncherBuildAssemblyProduct = "Intel Alrovel® Application Launcher Module";
        public const string AppLauncherBuildAssemblyVersion = "4.2.15038.31";
        public const string LiveBackgroundBuildAssemblyTitle = "Intel Alrovel®";
        public const string LiveBackgroundBuildAssemblyProduct = "Intel Alrovel® Live Background Module";
        public const string LiveBackgroundBuildAssemblyVersion = "4.2.15038.31";
        public const string HubAssemblyTitle = "Intel Alrovel® Hub";
        public const string HubAssemblyProduct = "Intel Alrovel® Hub";
        public const string HubAssemblyVersion = "4.2.15038.312";
        public const string HubAssemblyVersion64 = "4.2.15038.310";
        /// <summary>
        /// These flags hold the words true or false as strings rather than bool, so any code that
        /// needs a bool has to parse the text.
        /// </summary>
        public const string HubIsHardwareDependent = "true";
        public const string HubExpirationDate = "";
        public const string HubLauncherAssemblyTitle = "Intel Alrovel® Hub Launcher";
        public const string HubLauncherAssemblyProduct = "Intel Alrovel® Hub Launcher";
        public const string HubLauncherAssemblyVersion = "4.2.15038.31";
        public const string ClientAssemblyTitle = "Intel Alrovel® Client";
        public const string ClientAssemblyProduct = "Intel Alrovel® Client";
        public const string ClientAssemblyVersion = "4.2.15038.312";
        public const string ClientAssemblyVersion64 = "4.2.15038.310";
        /// <summary>
        /// Like HubIsHardwareDependent, these two client flags are text, not bool.
        /// </summary>
        public const string ClientAllowMultipleInstances = "false";
        public const string ClientSkipVproCheck = "false";
        public const string ClientLauncherAssemblyTitle = "Intel Alrovel® Client Launcher";
        public const string ClientLauncherAssemblyProduct = "Intel Alrovel® Client Launcher";
        public const string ClientLauncherAssemblyVersion = "4.2.15038.31";
        /// <summary>
        /// Unlike the assembly versions, this value has only two parts.
        /// </summary>
        public const string ApiVersion = "1.0";
        public const string WebApiAssemblyTitle = "Intel Alrovel®";
        public const string WebApiAssemblyProduct = "Intel Alrovel® Web API";
        public const string WebApiAssemblyVersion = "4.2.15038.31";
        public const string WebSiteAssemblyTitle = "Intel Alrovel®";
        public const string WebSiteAssemblyProduct = "Intel Alrovel® Admin Web Portal";
        public const string WebSiteAssemblyVersion = "4.2.15038.31";

        /// <summary>
        /// Ids of the feature modules whose incoming messages are handled on the receiving thread
        /// instead of a new one; none by default.
        /// </summary>
        public static readonly string[] ModulesRunInSameThread = { };

        /// <summary>
        /// One argument line per cab to produce. -m gives the path of a built binary and -o the
        /// path of the cab to write, both relative and with backslashes, and some lines end in -c
        /// or -w. The versions inside the cab names are literals, not built from the constants
        /// above, so a version change must be repeated here by hand. Hub and client appear twice,
        /// once with a plain cab name and once with an _unsigned one. static readonly fixes only
        /// the array reference; its elements can still be replaced at run time.
        /// </summary>
        public static readonly string[] ManifestCmdLines = {
        @"-m ""Alrovel\Intel.Alrovel.Hub\bin\Release\x64\Intel Alrovel Hub.exe"" -o ""Alrovel\bin\ManifestFiles\x64\Alrovel_Hub_V4.2.15038.310_enabled_x64.cab"" -c",
        @"-m ""Alrovel\Intel.Alrovel.Hub\bin\Release\x64\Intel Alrovel Hub.exe"" -o ""Alrovel\bin\ManifestFiles\x64\Alrovel_Hub_V4.2.15038.310_enabled_unsigned_x64.cab"" -c",
        @"-m ""Alrovel\Intel.Alrovel.Hub.FileTransferJavascriptModule\bin\Release\x64\Intel.Alrovel.Hub.FileTransferJavascriptModule.dll"" -o ""Alrovel\bin\ManifestFiles\x64\Alrovel_FileTransfer_V4.2.15038.310_x64.cab"" -w",
        @"-m ""Alrovel\Intel.Alrovel.Hub.RemoteViewModule\bin\Release\x64\HubRemoteViewModule.dll"" -o ""Alrovel\bin\ManifestFiles\x64\Alrovel_HubRemoteView_V4.2.15038.310_x64.cab""",
        @"-m ""Alrovel\ScreenSharingHubModule\bin\Release\x64\ScreenSharingHubModule.dll"" -o ""Alrovel\bin\ManifestFiles\x64\Alrovel_HubScreenSharing_V4.2.15038.310_x64.cab""",
        @"-m ""Alrovel\ApplicationLauncherHubModule\bin\Release\x64\ApplicationLauncherHubModule.dll"" -o ""Alrovel\bin\ManifestFiles\x64\Alrovel_ApplicationLauncherHubModule_V4.2.15038.310_x64.cab"" -w",
        @"-m ""Alrovel\Intel.Alrovel.Hub.LiveBackgroundModule\bin\Release\x64\Intel.Alrovel.Hub.LiveBackgroundModule.dll"" -o ""Alrovel\bin\ManifestFiles\x64\Alrovel_HubLiveBackground_V4.2.15038.31_x64.cab"" -w",
        @"-m ""Alrovel\Intel.Alrovel.Client\bin\Release\x86\Intel Alrovel Client.exe"" -o ""Alrovel\bin\ManifestFiles\x86\Alrovel_Client_V4.2.15038.312_x86.cab"" -c",
        @"-m ""Alrovel\Intel.Alrovel.Client\bin\Release\x86\Intel Alrovel Client.exe"" -o ""Alrovel\bin\ManifestFiles\x86\Alrovel_Client_V4.2.15038.312_unsigned_x86.cab"" -c",
        @"-m ""Alrovel\Intel.Alrovel.Client.RemoteViewModule\bin\Release\x86\ClientRemoteViewModule.dll"" -o ""Alrovel\bin\ManifestFiles\x86\Alrovel_ClientRemoteView_V4.2.15038.312_x86.cab""",
        @"-m ""Alrovel\ScreenSharingClientModule\bin\Release\x86\ScreenSharingClientModule.dll"" -o ""Alrovel\bin\ManifestFiles\x86\Alrovel_ClientScreenSharing_V4.2.15038.312_x86.cab""",
        @"-m ""Alrovel\Intel.Alrovel.Client\bin\Release\x64\Intel Alrovel Client.exe"" -o ""Alrovel\bin\ManifestFiles\x64\Alrovel_Client_V4.2.15038.310_x64.cab"" -c",
        @"-m ""Alrovel\Intel.Alrovel.Client\bin\Release\x64\Intel Alrovel Client.exe"" -o ""Alrovel\bin\ManifestFiles\x64\Alrovel_Client_V4.2.15038.310_unsigned_x64.cab"" -c",
        @"-m ""Alrovel\Intel.Alrovel.Client.RemoteViewModule\bin\Release\x64\ClientRemoteViewModule.dll"" -o ""Alrovel\bin\ManifestFiles\x64\Alrovel_ClientRemoteView_V4.2.15038.310_x64.cab""",
        @"-m ""Alrovel\ScreenSharingClientModule\bin\Release\x64\ScreenSharingClientModule.dll"" -o ""Alrovel\bin\ManifestFiles\x64\Alrovel_ClientScreenSharing_V4.2.15038.310_x64.cab"""
        };

    }
}
