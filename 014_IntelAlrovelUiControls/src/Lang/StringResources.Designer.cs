namespace Intel.Alrovel.UiControls.Lang {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Використовується StronglyTypedResourceBuilder
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class StringResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Intel.Alrovel.UiControls.Lang.StringResources", typeof(StringResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string U3_ScheduledMeeting_LobbyExitButton {
            get {
                return ResourceManager.GetString("U3_ScheduledMeeting_LobbyExitButton", resourceCulture);
            }
        }
        
        public static string U3_ScheduledMeeting_RoomInUseCancelButton {
            get {
                return ResourceManager.GetString("U3_ScheduledMeeting_RoomInUseCancelButton", resourceCulture);
            }
        }
        
        public static string U3_ScheduledMeeting_RoomInUseContent {
            get {
                return ResourceManager.GetString("U3_ScheduledMeeting_RoomInUseContent", resourceCulture);
            }
        }
        
        public static string U3_ScheduledMeeting_RoomInUseResetButton {
            get {
                return ResourceManager.GetString("U3_ScheduledMeeting_RoomInUseResetButton", resourceCulture);
            }
        }
        
        public static string U3_ScheduledMeeting_RoomInUseTitle {
            get {
                return ResourceManager.GetString("U3_ScheduledMeeting_RoomInUseTitle", resourceCulture);
            }
        }
        
        public static string U3_ScheduledMeeting_ScheduledMeetingAddHubContent {
            get {
                return ResourceManager.GetString("U3_ScheduledMeeting_ScheduledMeetingAddHubContent", resourceCulture);
            }
        }
        
        public static string U3_SessionLocked_SessionLockedCancelButton {
            get {
                return ResourceManager.GetString("U3_SessionLocked_SessionLockedCancelButton", resourceCulture);
            }
        }
        
        public static string U3_SessionLocked_SessionLockedContent {
            get {
                return ResourceManager.GetString("U3_SessionLocked_SessionLockedContent", resourceCulture);
            }
        }
        
        public static string U3_SessionLocked_SessionLockedResetButton {
            get {
                return ResourceManager.GetString("U3_SessionLocked_SessionLockedResetButton", resourceCulture);
            }
        }
        
        public static string U3_SessionLocked_SessionLockedTitle {
            get {
                return ResourceManager.GetString("U3_SessionLocked_SessionLockedTitle", resourceCulture);
            }
        }
        
        public static string U3_SettingsWindow_Automatic {
            get {
                return ResourceManager.GetString("U3_SettingsWindow_Automatic", resourceCulture);
            }
        }
        
        public static string U3_SettingsWindow_Server {
            get {
                return ResourceManager.GetString("U3_SettingsWindow_Server", resourceCulture);
            }
        }
        
        public static string U3_WebRTC_ESSSliderMac {
            get {
                return ResourceManager.GetString("U3_WebRTC_ESSSliderMac", resourceCulture);
            }
        }
        
        public static string U3_WebRTC_ESSSliderPresentation {
            get {
                return ResourceManager.GetString("U3_WebRTC_ESSSliderPresentation", resourceCulture);
            }
        }
        
        public static string U3_WebRTC_InstallDialogContent {
            get {
                return ResourceManager.GetString("U3_WebRTC_InstallDialogContent", resourceCulture);
            }
        }
        
        public static string U3_WebRTC_InstallDialogInstallButton {
            get {
                return ResourceManager.GetString("U3_WebRTC_InstallDialogInstallButton", resourceCulture);
            }
        }
        
        public static string U3_WebRTC_InstallDialogSkipButton {
            get {
                return ResourceManager.GetString("U3_WebRTC_InstallDialogSkipButton", resourceCulture);
            }
        }
        
        public static string U4_About_Version {
            get {
                return ResourceManager.GetString("U4_About_Version", resourceCulture);
            }
        }
        
        public static string U4_ActiveDirectory_ADCacheSpan {
            get {
                return ResourceManager.GetString("U4_ActiveDirectory_ADCacheSpan", resourceCulture);
            }
        }
        
        public static string U4_ActiveDirectory_clear_ad_cache {
            get {
                return ResourceManager.GetString("U4_ActiveDirectory_clear_ad_cache", resourceCulture);
            }
        }
        
        public static string U4_ActiveDirectory_statDuplicatedOu {
            get {
                return ResourceManager.GetString("U4_ActiveDirectory_statDuplicatedOu", resourceCulture);
            }
        }
        
        public static string U4_ActiveDirectory_tooltipADCacheSpan {
            get {
                return ResourceManager.GetString("U4_ActiveDirectory_tooltipADCacheSpan", resourceCulture);
            }
        }
        
        public static string U4_AdvancedPresent_Application {
            get {
                return ResourceManager.GetString("U4_AdvancedPresent_Application", resourceCulture);
            }
        }
        
        public static string U4_AdvancedPresent_Screen {
            get {
                return ResourceManager.GetString("U4_AdvancedPresent_Screen", resourceCulture);
            }
        }
        
        public static string U4_AdvancedPresent_SelectApplicationsToShare {
            get {
                return ResourceManager.GetString("U4_AdvancedPresent_SelectApplicationsToShare", resourceCulture);
            }
        }
        
        public static string U4_AdvancedPresent_Selectscreentoshare {
            get {
                return ResourceManager.GetString("U4_AdvancedPresent_Selectscreentoshare", resourceCulture);
            }
        }
        
        public static string U4_Annotation_BlackMarker {
            get {
                return ResourceManager.GetString("U4_Annotation_BlackMarker", resourceCulture);
            }
        }
        
        public static string U4_Annotation_BlueMarker {
            get {
                return ResourceManager.GetString("U4_Annotation_BlueMarker", resourceCulture);
            }
        }
        
        public static string U4_Annotation_GreenMarker {
            get {
                return ResourceManager.GetString("U4_Annotation_GreenMarker", resourceCulture);
            }
        }
        
        public static string U4_Annotation_MarkerOff {
            get {
                return ResourceManager.GetString("U4_Annotation_MarkerOff", resourceCulture);
            }
        }
        
        public static string U4_Annotation_MarkerOn {
            get {
                return ResourceManager.GetString("U4_Annotation_MarkerOn", resourceCulture);
            }
        }
        
        public static string U4_Annotation_OrangeMarker {
            get {
                return ResourceManager.GetString("U4_Annotation_OrangeMarker", resourceCulture);
            }
        }
        
        public static string U4_Annotation_PurpleMarker {
            get {
                return ResourceManager.GetString("U4_Annotation_PurpleMarker", resourceCulture);
            }
        }
        
        public static string U4_Annotation_RedMarker {
            get {
                return ResourceManager.GetString("U4_Annotation_RedMarker", resourceCulture);
            }
        }
        
        public static string U4_Annotation_YellowMarker {
            get {
                return ResourceManager.GetString("U4_Annotation_YellowMarker", resourceCulture);
            }
        }
        
        public static string U4_AvailableDisplaysCollectionView_0OpenSlotsOnDisplay {
            get {
                return ResourceManager.GetString("U4_AvailableDisplaysCollectionView_0OpenSlotsOnDisplay", resourceCulture);
            }
        }
        
        public static string U4_AvailableDisplaysCollectionView_1OpenSlotsOnDisplay {
            get {
                return ResourceManager.GetString("U4_AvailableDisplaysCollectionView_1OpenSlotsOnDisplay", resourceCulture);
            }
        }
        
        public static string U4_AvailableDisplaysCollectionView_2OpenSlotsOnDisplay {
            get {
                return ResourceManager.GetString("U4_AvailableDisplaysCollectionView_2OpenSlotsOnDisplay", resourceCulture);
            }
        }
        
        public static string U4_AvailableDisplaysCollectionView_3OpenSlotsOnDisplay {
            get {
                return ResourceManager.GetString("U4_AvailableDisplaysCollectionView_3OpenSlotsOnDisplay", resourceCulture);
            }
        }
        
        public static string U4_AvailableDisplaysCollectionView_4OpenSlotsOnDisplay {
            get {
                return ResourceManager.GetString("U4_AvailableDisplaysCollectionView_4OpenSlotsOnDisplay", resourceCulture);
            }
        }
        
        public static string U4_AvailableDisplaysCollectionView_CheckboxChecked {
            get {
                return ResourceManager.GetString("U4_AvailableDisplaysCollectionView_CheckboxChecked", resourceCulture);
            }
        }
        
        public static string U4_AvailableDisplaysCollectionView_CheckboxUnchecked {
            get {
                return ResourceManager.GetString("U4_AvailableDisplaysCollectionView_CheckboxUnchecked", resourceCulture);
            }
        }
        
        public static string U4_BackwardsCompatibility_Or {
            get {
                return ResourceManager.GetString("U4_BackwardsCompatibility_Or", resourceCulture);
            }
        }
        
        public static string U4_BackwardsCompatibility_SelectAUNITEHUB {
            get {
                return ResourceManager.GetString("U4_BackwardsCompatibility_SelectAUNITEHUB", resourceCulture);
            }
        }
        
        public static string U4_BackwardsCompatibility_ThePINEnteredIsCurrentlyUsedByTwoUNITEHUBsPleaseSelectTheCorrectHUBYouWantToJoin {
            get {
                return ResourceManager.GetString("U4_BackwardsCompatibility_ThePINEnteredIsCurrentlyUsedByTwoUNITEHUBsPleaseSelectTheCorrectHUBYouWantToJoin", resourceCulture);
            }
        }
        
        public static string U4_ClientCore_U4SDKSaveFileDescriptionWindows {
            get {
                return ResourceManager.GetString("U4_ClientCore_U4SDKSaveFileDescriptionWindows", resourceCulture);
            }
        }
        
        public static string U4_ClientErrorTitle_UnassignedVersion {
            get {
                return ResourceManager.GetString("U4_ClientErrorTitle_UnassignedVersion", resourceCulture);
            }
        }
        
        public static string U4_ClientInitialState_Connecting {
            get {
                return ResourceManager.GetString("U4_ClientInitialState_Connecting", resourceCulture);
            }
        }
        
        public static string U4_ClientInitialState_Loading {
            get {
                return ResourceManager.GetString("U4_ClientInitialState_Loading", resourceCulture);
            }
        }
        
        public static string U4_Connection_CanNotConnect {
            get {
                return ResourceManager.GetString("U4_Connection_CanNotConnect", resourceCulture);
            }
        }
        
        public static string U4_Connection_EnterpriseServerNotFound {
            get {
                return ResourceManager.GetString("U4_Connection_EnterpriseServerNotFound", resourceCulture);
            }
        }
        
        public static string U4_Connection_UnableToEstablishConnection {
            get {
                return ResourceManager.GetString("U4_Connection_UnableToEstablishConnection", resourceCulture);
            }
        }
        
        public static string U4_ContextualMenu_DisabledByPresenter {
            get {
                return ResourceManager.GetString("U4_ContextualMenu_DisabledByPresenter", resourceCulture);
            }
        }
        
        public static string U4_ContextualMenu_NoAdditionalToolsAvailable {
            get {
                return ResourceManager.GetString("U4_ContextualMenu_NoAdditionalToolsAvailable", resourceCulture);
            }
        }
        
        public static string U4_ContextualToolbar_ExitMaximizeViewing {
            get {
                return ResourceManager.GetString("U4_ContextualToolbar_ExitMaximizeViewing", resourceCulture);
            }
        }
        
        public static string U4_ContextualToolbar_MaximizeViewing {
            get {
                return ResourceManager.GetString("U4_ContextualToolbar_MaximizeViewing", resourceCulture);
            }
        }
        
        public static string U4_Displays_MultipleDisplays {
            get {
                return ResourceManager.GetString("U4_Displays_MultipleDisplays", resourceCulture);
            }
        }
        
        public static string U4_DropUser_TheSessionHasEndedTitle {
            get {
                return ResourceManager.GetString("U4_DropUser_TheSessionHasEndedTitle", resourceCulture);
            }
        }
        
        public static string U4_DropUser_YouveBeenRemovedFromTheSessionTitle {
            get {
                return ResourceManager.GetString("U4_DropUser_YouveBeenRemovedFromTheSessionTitle", resourceCulture);
            }
        }
        
        public static string U4_ErroDialog_ErrorDialogQuit {
            get {
                return ResourceManager.GetString("U4_ErroDialog_ErrorDialogQuit", resourceCulture);
            }
        }
        
        public static string U4_ErroDialog_U4_Pairing_HubMissingCacheVersion {
            get {
                return ResourceManager.GetString("U4_ErroDialog_U4_Pairing_HubMissingCacheVersion", resourceCulture);
            }
        }
        
        public static string U4_Error_AnErrorHasOccurred {
            get {
                return ResourceManager.GetString("U4_Error_AnErrorHasOccurred", resourceCulture);
            }
        }
        
        public static string U4_Error_ConfigurationNeeded {
            get {
                return ResourceManager.GetString("U4_Error_ConfigurationNeeded", resourceCulture);
            }
        }
        
        public static string U4_Error_IntelAlrovelAppNotConfiguredPleaseContactYourITDepartment {
            get {
                return ResourceManager.GetString("U4_Error_IntelAlrovelAppNotConfiguredPleaseContactYourITDepartment", resourceCulture);
            }
        }
        
        public static string U4_Error_InternalError {
            get {
                return ResourceManager.GetString("U4_Error_InternalError", resourceCulture);
            }
        }
        
        public static string U4_Error_TheDeviceDoesNotHaveAVersionAssignedPleaseContactYourITDepartment {
            get {
                return ResourceManager.GetString("U4_Error_TheDeviceDoesNotHaveAVersionAssignedPleaseContactYourITDepartment", resourceCulture);
            }
        }
        
        public static string U4_Error_TheOrgIDDoesntExistPleaseContactYourITDepartment {
            get {
                return ResourceManager.GetString("U4_Error_TheOrgIDDoesntExistPleaseContactYourITDepartment", resourceCulture);
            }
        }
        
        public static string U4_Error_UnableToConnectToServerPleaseContactYourITDepartment {
            get {
                return ResourceManager.GetString("U4_Error_UnableToConnectToServerPleaseContactYourITDepartment", resourceCulture);
            }
        }
        
        public static string U4_Error_UnableToDownloadTheCurrentVersionPleaseTryAgainOrContactYourITDepartment {
            get {
                return ResourceManager.GetString("U4_Error_UnableToDownloadTheCurrentVersionPleaseTryAgainOrContactYourITDepartment", resourceCulture);
            }
        }
        
        public static string U4_Error_UnableToLaunchTheDownloadedVersionPleaseContactYourITDepartment {
            get {
                return ResourceManager.GetString("U4_Error_UnableToLaunchTheDownloadedVersionPleaseContactYourITDepartment", resourceCulture);
            }
        }
        
        public static string U4_Error_UnableToPairTheDevicePleaseContactYourITDepartment {
            get {
                return ResourceManager.GetString("U4_Error_UnableToPairTheDevicePleaseContactYourITDepartment", resourceCulture);
            }
        }
        
        public static string U4_Error_UnableToSetUpAppPleaseContactYourITDepartment {
            get {
                return ResourceManager.GetString("U4_Error_UnableToSetUpAppPleaseContactYourITDepartment", resourceCulture);
            }
        }
        
        public static string U4_ErrorDialog_ErrorDialogOk {
            get {
                return ResourceManager.GetString("U4_ErrorDialog_ErrorDialogOk", resourceCulture);
            }
        }
        
        public static string U4_HubMenuTools_Apps {
            get {
                return ResourceManager.GetString("U4_HubMenuTools_Apps", resourceCulture);
            }
        }
        
        public static string U4_HubMenuTools_AvailableTools {
            get {
                return ResourceManager.GetString("U4_HubMenuTools_AvailableTools", resourceCulture);
            }
        }
        
        public static string U4_HubMenuTools_AviableDisplays {
            get {
                return ResourceManager.GetString("U4_HubMenuTools_AviableDisplays", resourceCulture);
            }
        }
        
        public static string U4_HubMenuTools_CollapseToolbarbutton {
            get {
                return ResourceManager.GetString("U4_HubMenuTools_CollapseToolbarbutton", resourceCulture);
            }
        }
        
        public static string U4_HubMenuTools_DisplayNumber {
            get {
                return ResourceManager.GetString("U4_HubMenuTools_DisplayNumber", resourceCulture);
            }
        }
        
        public static string U4_HubMenuTools_EndSession {
            get {
                return ResourceManager.GetString("U4_HubMenuTools_EndSession", resourceCulture);
            }
        }
        
        public static string U4_HubMenuTools_HubShowDesktopTooltip {
            get {
                return ResourceManager.GetString("U4_HubMenuTools_HubShowDesktopTooltip", resourceCulture);
            }
        }
        
        public static string U4_HubMenuTools_HubShowPresentationTooltip {
            get {
                return ResourceManager.GetString("U4_HubMenuTools_HubShowPresentationTooltip", resourceCulture);
            }
        }
        
        public static string U4_HubMenuTools_LaunchApp {
            get {
                return ResourceManager.GetString("U4_HubMenuTools_LaunchApp", resourceCulture);
            }
        }
        
        public static string U4_HubMenuTools_LaunchSession {
            get {
                return ResourceManager.GetString("U4_HubMenuTools_LaunchSession", resourceCulture);
            }
        }
        
        public static string U4_HubMenuTools_Present {
            get {
                return ResourceManager.GetString("U4_HubMenuTools_Present", resourceCulture);
            }
        }
        
        public static string U4_HubMenuTools_PresentDisplay {
            get {
                return ResourceManager.GetString("U4_HubMenuTools_PresentDisplay", resourceCulture);
            }
        }
        
        public static string U4_HubMenuTools_TakeOver {
            get {
                return ResourceManager.GetString("U4_HubMenuTools_TakeOver", resourceCulture);
            }
        }
        
        public static string U4_HubSessionMessage_ANewUserJoinedTheSession {
            get {
                return ResourceManager.GetString("U4_HubSessionMessage_ANewUserJoinedTheSession", resourceCulture);
            }
        }
        
        public static string U4_HubSessionMessage_AUserLeftTheSession {
            get {
                return ResourceManager.GetString("U4_HubSessionMessage_AUserLeftTheSession", resourceCulture);
            }
        }
        
        public static string U4_HubSessionMessage_JoinedTheSession {
            get {
                return ResourceManager.GetString("U4_HubSessionMessage_JoinedTheSession", resourceCulture);
            }
        }
        
        public static string U4_HubSessionMessage_LeftTheSession {
            get {
                return ResourceManager.GetString("U4_HubSessionMessage_LeftTheSession", resourceCulture);
            }
        }
        
        public static string U4_HubSessionMessage_NoUsersConnected {
            get {
                return ResourceManager.GetString("U4_HubSessionMessage_NoUsersConnected", resourceCulture);
            }
        }
        
        public static string U4_Licensing_insufficient_p2p_available_licenses {
            get {
                return ResourceManager.GetString("U4_Licensing_insufficient_p2p_available_licenses", resourceCulture);
            }
        }
        
        public static string U4_LocalNotification_AnotherParticipantHasStoppedYourSharing {
            get {
                return ResourceManager.GetString("U4_LocalNotification_AnotherParticipantHasStoppedYourSharing", resourceCulture);
            }
        }
        
        public static string U4_LocalNotification_IntelAlrovelApp {
            get {
                return ResourceManager.GetString("U4_LocalNotification_IntelAlrovelApp", resourceCulture);
            }
        }
        
        public static string U4_LocalNotification_TheMeetingIsNoLongerModerated {
            get {
                return ResourceManager.GetString("U4_LocalNotification_TheMeetingIsNoLongerModerated", resourceCulture);
            }
        }
        
        public static string U4_LocalNotification_TheSessionHasEndedAndAllParticipantsHaveBeenDisconnected {
            get {
                return ResourceManager.GetString("U4_LocalNotification_TheSessionHasEndedAndAllParticipantsHaveBeenDisconnected", resourceCulture);
            }
        }
        
        public static string U4_LocalNotification_YouAreAModerator {
            get {
                return ResourceManager.GetString("U4_LocalNotification_YouAreAModerator", resourceCulture);
            }
        }
        
        public static string U4_LocalNotification_YouAreAPresenter {
            get {
                return ResourceManager.GetString("U4_LocalNotification_YouAreAPresenter", resourceCulture);
            }
        }
        
        public static string U4_LocalNotification_YouAreAViewer {
            get {
                return ResourceManager.GetString("U4_LocalNotification_YouAreAViewer", resourceCulture);
            }
        }
        
        public static string U4_LocalNotification_YouHaveRequestedToBeAModerator {
            get {
                return ResourceManager.GetString("U4_LocalNotification_YouHaveRequestedToBeAModerator", resourceCulture);
            }
        }
        
        public static string U4_LocalNotification_YourRoleHasChangedToModerator {
            get {
                return ResourceManager.GetString("U4_LocalNotification_YourRoleHasChangedToModerator", resourceCulture);
            }
        }
        
        public static string U4_LocalNotification_YourRoleHasChangedToPresenter {
            get {
                return ResourceManager.GetString("U4_LocalNotification_YourRoleHasChangedToPresenter", resourceCulture);
            }
        }
        
        public static string U4_LocalNotification_YourRoleHasChangedToVIewer {
            get {
                return ResourceManager.GetString("U4_LocalNotification_YourRoleHasChangedToVIewer", resourceCulture);
            }
        }
        
        public static string U4_LocalNotification_YourSessionIsLocked {
            get {
                return ResourceManager.GetString("U4_LocalNotification_YourSessionIsLocked", resourceCulture);
            }
        }
        
        public static string U4_LocalNotification_YourSessionIsUnlocked {
            get {
                return ResourceManager.GetString("U4_LocalNotification_YourSessionIsUnlocked", resourceCulture);
            }
        }
        
        public static string U4_LocalNotification_YouWereDiscconeectedByAnotherParticipant {
            get {
                return ResourceManager.GetString("U4_LocalNotification_YouWereDiscconeectedByAnotherParticipant", resourceCulture);
            }
        }
        
        public static string U4_LocalNotification_YouWereDisconnectedDueToMetworkingIssues {
            get {
                return ResourceManager.GetString("U4_LocalNotification_YouWereDisconnectedDueToMetworkingIssues", resourceCulture);
            }
        }
        
        public static string U4_LockScreen_BackgroundInstructionsTitle {
            get {
                return ResourceManager.GetString("U4_LockScreen_BackgroundInstructionsTitle", resourceCulture);
            }
        }
        
        public static string U4_LockScreen_ExpandAppToolbarButton {
            get {
                return ResourceManager.GetString("U4_LockScreen_ExpandAppToolbarButton", resourceCulture);
            }
        }
        
        public static string U4_Main_Annotation {
            get {
                return ResourceManager.GetString("U4_Main_Annotation", resourceCulture);
            }
        }
        
        public static string U4_Main_Connectedto {
            get {
                return ResourceManager.GetString("U4_Main_Connectedto", resourceCulture);
            }
        }
        
        public static string U4_Main_Connecting {
            get {
                return ResourceManager.GetString("U4_Main_Connecting", resourceCulture);
            }
        }
        
        public static string U4_Main_Disconnect {
            get {
                return ResourceManager.GetString("U4_Main_Disconnect", resourceCulture);
            }
        }
        
        public static string U4_Main_FileSharing {
            get {
                return ResourceManager.GetString("U4_Main_FileSharing", resourceCulture);
            }
        }
        
        public static string U4_Main_ModeratorRoleRequested {
            get {
                return ResourceManager.GetString("U4_Main_ModeratorRoleRequested", resourceCulture);
            }
        }
        
        public static string U4_Main_Nooneispresenting {
            get {
                return ResourceManager.GetString("U4_Main_Nooneispresenting", resourceCulture);
            }
        }
        
        public static string U4_Main_Participants {
            get {
                return ResourceManager.GetString("U4_Main_Participants", resourceCulture);
            }
        }
        
        public static string U4_Main_peoplearepresenting {
            get {
                return ResourceManager.GetString("U4_Main_peoplearepresenting", resourceCulture);
            }
        }
        
        public static string U4_Main_PersonIsPresenting {
            get {
                return ResourceManager.GetString("U4_Main_PersonIsPresenting", resourceCulture);
            }
        }
        
        public static string U4_Main_QuickPresent {
            get {
                return ResourceManager.GetString("U4_Main_QuickPresent", resourceCulture);
            }
        }
        
        public static string U4_Main_ResetZoom {
            get {
                return ResourceManager.GetString("U4_Main_ResetZoom", resourceCulture);
            }
        }
        
        public static string U4_Main_SelectDisplay {
            get {
                return ResourceManager.GetString("U4_Main_SelectDisplay", resourceCulture);
            }
        }
        
        public static string U4_Main_SelectDisplay2 {
            get {
                return ResourceManager.GetString("U4_Main_SelectDisplay2", resourceCulture);
            }
        }
        
        public static string U4_Main_SelfHostedPIN {
            get {
                return ResourceManager.GetString("U4_Main_SelfHostedPIN", resourceCulture);
            }
        }
        
        public static string U4_Main_Settings {
            get {
                return ResourceManager.GetString("U4_Main_Settings", resourceCulture);
            }
        }
        
        public static string U4_MainToolbarImage_PluginNotifications {
            get {
                return ResourceManager.GetString("U4_MainToolbarImage_PluginNotifications", resourceCulture);
            }
        }
        
        public static string U4_MainWindow_IntelAlrovelVersion3x {
            get {
                return ResourceManager.GetString("U4_MainWindow_IntelAlrovelVersion3x", resourceCulture);
            }
        }
        
        public static string U4_MainWindow_IntelAlrovelVersion4x {
            get {
                return ResourceManager.GetString("U4_MainWindow_IntelAlrovelVersion4x", resourceCulture);
            }
        }
        
        public static string U4_MainWindow_MainWindowRestoreWindow {
            get {
                return ResourceManager.GetString("U4_MainWindow_MainWindowRestoreWindow", resourceCulture);
            }
        }
        
        public static string U4_MainWindow_U4_Main_Participants_Counter_Button {
            get {
                return ResourceManager.GetString("U4_MainWindow_U4_Main_Participants_Counter_Button", resourceCulture);
            }
        }
        
        public static string U4_Menubar_AdvancedPresent {
            get {
                return ResourceManager.GetString("U4_Menubar_AdvancedPresent", resourceCulture);
            }
        }
        
        public static string U4_Moderation_OrgDoesNotExistModeratorRequest {
            get {
                return ResourceManager.GetString("U4_Moderation_OrgDoesNotExistModeratorRequest", resourceCulture);
            }
        }
        
        public static string U4_Moderation_requestModeratorRoleInviteDescription {
            get {
                return ResourceManager.GetString("U4_Moderation_requestModeratorRoleInviteDescription", resourceCulture);
            }
        }
        
        public static string U4_Moderation_requestModeratorRoleInviteRequest {
            get {
                return ResourceManager.GetString("U4_Moderation_requestModeratorRoleInviteRequest", resourceCulture);
            }
        }
        
        public static string U4_Moderation_requestModeratorRoleInviteTitle {
            get {
                return ResourceManager.GetString("U4_Moderation_requestModeratorRoleInviteTitle", resourceCulture);
            }
        }
        
        public static string U4_Moderation_RequestSubmittedIfApprovedAnInviteWillBeSentToYourEmail {
            get {
                return ResourceManager.GetString("U4_Moderation_RequestSubmittedIfApprovedAnInviteWillBeSentToYourEmail", resourceCulture);
            }
        }
        
        public static string U4_Moderation_U4_Participants_SessionPrivileges_Close {
            get {
                return ResourceManager.GetString("U4_Moderation_U4_Participants_SessionPrivileges_Close", resourceCulture);
            }
        }
        
        public static string U4_MultiOrg_MultiOrgCancelButton {
            get {
                return ResourceManager.GetString("U4_MultiOrg_MultiOrgCancelButton", resourceCulture);
            }
        }
        
        public static string U4_MultiOrg_MultiOrgConnectButton {
            get {
                return ResourceManager.GetString("U4_MultiOrg_MultiOrgConnectButton", resourceCulture);
            }
        }
        
        public static string U4_MultiOrg_MultiOrgDescription {
            get {
                return ResourceManager.GetString("U4_MultiOrg_MultiOrgDescription", resourceCulture);
            }
        }
        
        public static string U4_MultiOrg_MultiOrgRemoveAllOrgs {
            get {
                return ResourceManager.GetString("U4_MultiOrg_MultiOrgRemoveAllOrgs", resourceCulture);
            }
        }
        
        public static string U4_MultiOrg_MultiOrgRemoveAllOrgsButton {
            get {
                return ResourceManager.GetString("U4_MultiOrg_MultiOrgRemoveAllOrgsButton", resourceCulture);
            }
        }
        
        public static string U4_MultiOrg_MultiOrgRemoveAllOrgsTitle {
            get {
                return ResourceManager.GetString("U4_MultiOrg_MultiOrgRemoveAllOrgsTitle", resourceCulture);
            }
        }
        
        public static string U4_MultiOrg_MultiOrgRemoveButton {
            get {
                return ResourceManager.GetString("U4_MultiOrg_MultiOrgRemoveButton", resourceCulture);
            }
        }
        
        public static string U4_MultiOrg_MultiOrgRemoveSingleOrg {
            get {
                return ResourceManager.GetString("U4_MultiOrg_MultiOrgRemoveSingleOrg", resourceCulture);
            }
        }
        
        public static string U4_MultiOrg_MultiOrgRemoveSingleOrgButton {
            get {
                return ResourceManager.GetString("U4_MultiOrg_MultiOrgRemoveSingleOrgButton", resourceCulture);
            }
        }
        
        public static string U4_MultiOrg_MultiOrgRemoveSingleOrgTitle {
            get {
                return ResourceManager.GetString("U4_MultiOrg_MultiOrgRemoveSingleOrgTitle", resourceCulture);
            }
        }
        
        public static string U4_MultiOrg_RemoveAll {
            get {
                return ResourceManager.GetString("U4_MultiOrg_RemoveAll", resourceCulture);
            }
        }
        
        public static string U4_NetworkStatusIndicator_NetworkHealthIsGood {
            get {
                return ResourceManager.GetString("U4_NetworkStatusIndicator_NetworkHealthIsGood", resourceCulture);
            }
        }
        
        public static string U4_NetworkStatusIndicator_NetworkHealthIsOk {
            get {
                return ResourceManager.GetString("U4_NetworkStatusIndicator_NetworkHealthIsOk", resourceCulture);
            }
        }
        
        public static string U4_NetworkStatusIndicator_NetworkHealthIsPoor {
            get {
                return ResourceManager.GetString("U4_NetworkStatusIndicator_NetworkHealthIsPoor", resourceCulture);
            }
        }
        
        public static string U4_Notification_LocalNotification_DisablePluginForNonModerators {
            get {
                return ResourceManager.GetString("U4_Notification_LocalNotification_DisablePluginForNonModerators", resourceCulture);
            }
        }
        
        public static string U4_Pairing_ActivationRequestSent {
            get {
                return ResourceManager.GetString("U4_Pairing_ActivationRequestSent", resourceCulture);
            }
        }
        
        public static string U4_Pairing_APairingErrorHasOccurredContactYourItDepartment {
            get {
                return ResourceManager.GetString("U4_Pairing_APairingErrorHasOccurredContactYourItDepartment", resourceCulture);
            }
        }
        
        public static string U4_Pairing_ConnectingToServer {
            get {
                return ResourceManager.GetString("U4_Pairing_ConnectingToServer", resourceCulture);
            }
        }
        
        public static string U4_Pairing_ConnectingToServerPleaseWait {
            get {
                return ResourceManager.GetString("U4_Pairing_ConnectingToServerPleaseWait", resourceCulture);
            }
        }
        
        public static string U4_Pairing_DownloadingIntelAlrovelSoftware {
            get {
                return ResourceManager.GetString("U4_Pairing_DownloadingIntelAlrovelSoftware", resourceCulture);
            }
        }
        
        public static string U4_Pairing_ErrorConnectingToServer {
            get {
                return ResourceManager.GetString("U4_Pairing_ErrorConnectingToServer", resourceCulture);
            }
        }
        
        public static string U4_Pairing_HubPairngInstructionMessage {
            get {
                return ResourceManager.GetString("U4_Pairing_HubPairngInstructionMessage", resourceCulture);
            }
        }
        
        public static string U4_Pairing_HubVersionMissing {
            get {
                return ResourceManager.GetString("U4_Pairing_HubVersionMissing", resourceCulture);
            }
        }
        
        public static string U4_Pairing_ImportRegistrationURL {
            get {
                return ResourceManager.GetString("U4_Pairing_ImportRegistrationURL", resourceCulture);
            }
        }
        
        public static string U4_Pairing_InternalErrorAlrovelWillClose {
            get {
                return ResourceManager.GetString("U4_Pairing_InternalErrorAlrovelWillClose", resourceCulture);
            }
        }
        
        public static string U4_Pairing_OrgAlreadyExists {
            get {
                return ResourceManager.GetString("U4_Pairing_OrgAlreadyExists", resourceCulture);
            }
        }
        
        public static string U4_Pairing_PairingEmailRequested {
            get {
                return ResourceManager.GetString("U4_Pairing_PairingEmailRequested", resourceCulture);
            }
        }
        
        public static string U4_Pairing_PairingFailed {
            get {
                return ResourceManager.GetString("U4_Pairing_PairingFailed", resourceCulture);
            }
        }
        
        public static string U4_Pairing_PairingInstructionsMessage {
            get {
                return ResourceManager.GetString("U4_Pairing_PairingInstructionsMessage", resourceCulture);
            }
        }
        
        public static string U4_Pairing_ReadyToPair {
            get {
                return ResourceManager.GetString("U4_Pairing_ReadyToPair", resourceCulture);
            }
        }
        
        public static string U4_Pairing_ReadyToPairGraphic {
            get {
                return ResourceManager.GetString("U4_Pairing_ReadyToPairGraphic", resourceCulture);
            }
        }
        
        public static string U4_Pairing_Resend {
            get {
                return ResourceManager.GetString("U4_Pairing_Resend", resourceCulture);
            }
        }
        
        public static string U4_Pairing_SearchingForServer {
            get {
                return ResourceManager.GetString("U4_Pairing_SearchingForServer", resourceCulture);
            }
        }
        
        public static string U4_Pairing_StartInstallationOverAlrovelWillClosed {
            get {
                return ResourceManager.GetString("U4_Pairing_StartInstallationOverAlrovelWillClosed", resourceCulture);
            }
        }
        
        public static string U4_Pairing_StoredKeyMissing {
            get {
                return ResourceManager.GetString("U4_Pairing_StoredKeyMissing", resourceCulture);
            }
        }
        
        public static string U4_Pairing_StoredKeyMissingMessage {
            get {
                return ResourceManager.GetString("U4_Pairing_StoredKeyMissingMessage", resourceCulture);
            }
        }
        
        public static string U4_Pairing_Submit {
            get {
                return ResourceManager.GetString("U4_Pairing_Submit", resourceCulture);
            }
        }
        
        public static string U4_Pairing_SubmitEmailToPair {
            get {
                return ResourceManager.GetString("U4_Pairing_SubmitEmailToPair", resourceCulture);
            }
        }
        
        public static string U4_Pairing_UnableToDownloadHubVersion {
            get {
                return ResourceManager.GetString("U4_Pairing_UnableToDownloadHubVersion", resourceCulture);
            }
        }
        
        public static string U4_Pairing_UnassignedVersionAlrovelWillClose {
            get {
                return ResourceManager.GetString("U4_Pairing_UnassignedVersionAlrovelWillClose", resourceCulture);
            }
        }
        
        public static string U4_Pairing_Welcome {
            get {
                return ResourceManager.GetString("U4_Pairing_Welcome", resourceCulture);
            }
        }
        
        public static string U4_ParticipantList_LockSession {
            get {
                return ResourceManager.GetString("U4_ParticipantList_LockSession", resourceCulture);
            }
        }
        
        public static string U4_ParticipantList_Participants {
            get {
                return ResourceManager.GetString("U4_ParticipantList_Participants", resourceCulture);
            }
        }
        
        public static string U4_Participants_BecomeModerator {
            get {
                return ResourceManager.GetString("U4_Participants_BecomeModerator", resourceCulture);
            }
        }
        
        public static string U4_Participants_Disconnect {
            get {
                return ResourceManager.GetString("U4_Participants_Disconnect", resourceCulture);
            }
        }
        
        public static string U4_Participants_EndSession {
            get {
                return ResourceManager.GetString("U4_Participants_EndSession", resourceCulture);
            }
        }
        
        public static string U4_Participants_ExpandModerationMenu {
            get {
                return ResourceManager.GetString("U4_Participants_ExpandModerationMenu", resourceCulture);
            }
        }
        
        public static string U4_Participants_Group {
            get {
                return ResourceManager.GetString("U4_Participants_Group", resourceCulture);
            }
        }
        
        public static string U4_Participants_Guest {
            get {
                return ResourceManager.GetString("U4_Participants_Guest", resourceCulture);
            }
        }
        
        public static string U4_Participants_LockSession {
            get {
                return ResourceManager.GetString("U4_Participants_LockSession", resourceCulture);
            }
        }
        
        public static string U4_Participants_Moderator {
            get {
                return ResourceManager.GetString("U4_Participants_Moderator", resourceCulture);
            }
        }
        
        public static string U4_Participants_ModeratorOptions {
            get {
                return ResourceManager.GetString("U4_Participants_ModeratorOptions", resourceCulture);
            }
        }
        
        public static string U4_Participants_Presenter {
            get {
                return ResourceManager.GetString("U4_Participants_Presenter", resourceCulture);
            }
        }
        
        public static string U4_Participants_Presenting {
            get {
                return ResourceManager.GetString("U4_Participants_Presenting", resourceCulture);
            }
        }
        
        public static string U4_Participants_SearchForParticipants {
            get {
                return ResourceManager.GetString("U4_Participants_SearchForParticipants", resourceCulture);
            }
        }
        
        public static string U4_Participants_SessionPrivileges {
            get {
                return ResourceManager.GetString("U4_Participants_SessionPrivileges", resourceCulture);
            }
        }
        
        public static string U4_Peer_To_Peer_Feature_IsTryingToConnect {
            get {
                return ResourceManager.GetString("U4_Peer_To_Peer_Feature_IsTryingToConnect", resourceCulture);
            }
        }
        
        public static string U4_Peer_To_Peer_Feature_PopupConnectionConsentTitle {
            get {
                return ResourceManager.GetString("U4_Peer_To_Peer_Feature_PopupConnectionConsentTitle", resourceCulture);
            }
        }
        
        public static string U4_PeerToPeer_AutomaticallyAcceptAllFutureConnections {
            get {
                return ResourceManager.GetString("U4_PeerToPeer_AutomaticallyAcceptAllFutureConnections", resourceCulture);
            }
        }
        
        public static string U4_PeerToPeer_ClickBelowToGenerateAPINFromYourDevice {
            get {
                return ResourceManager.GetString("U4_PeerToPeer_ClickBelowToGenerateAPINFromYourDevice", resourceCulture);
            }
        }
        
        public static string U4_PeerToPeer_HostFromYourDevice {
            get {
                return ResourceManager.GetString("U4_PeerToPeer_HostFromYourDevice", resourceCulture);
            }
        }
        
        public static string U4_PeerToPeerFeature_DescriptionPeerToPeer {
            get {
                return ResourceManager.GetString("U4_PeerToPeerFeature_DescriptionPeerToPeer", resourceCulture);
            }
        }
        
        public static string U4_PeerToPeerFeature_DescriptionPeerToPeerListenPort {
            get {
                return ResourceManager.GetString("U4_PeerToPeerFeature_DescriptionPeerToPeerListenPort", resourceCulture);
            }
        }
        
        public static string U4_PeerToPeerFeature_NamePeerToPeer {
            get {
                return ResourceManager.GetString("U4_PeerToPeerFeature_NamePeerToPeer", resourceCulture);
            }
        }
        
        public static string U4_PeerToPeerFeature_NamePeerToPeerListenPort {
            get {
                return ResourceManager.GetString("U4_PeerToPeerFeature_NamePeerToPeerListenPort", resourceCulture);
            }
        }
        
        public static string U4_PeerToPeerFeature_U4_Settings_P2PAllowingAllPeople {
            get {
                return ResourceManager.GetString("U4_PeerToPeerFeature_U4_Settings_P2PAllowingAllPeople", resourceCulture);
            }
        }
        
        public static string U4_PeerToPeerFeature_UnitTypePeerToPeer {
            get {
                return ResourceManager.GetString("U4_PeerToPeerFeature_UnitTypePeerToPeer", resourceCulture);
            }
        }
        
        public static string U4_PeerToPeerFeature_UnitTypePeerToPeerListenPort {
            get {
                return ResourceManager.GetString("U4_PeerToPeerFeature_UnitTypePeerToPeerListenPort", resourceCulture);
            }
        }
        
        public static string U4_Permissions_AccessToSharePictures {
            get {
                return ResourceManager.GetString("U4_Permissions_AccessToSharePictures", resourceCulture);
            }
        }
        
        public static string U4_Permissions_ImportFile {
            get {
                return ResourceManager.GetString("U4_Permissions_ImportFile", resourceCulture);
            }
        }
        
        public static string U4_PGA_PGAContent {
            get {
                return ResourceManager.GetString("U4_PGA_PGAContent", resourceCulture);
            }
        }
        
        public static string U4_PGA_pgaDescription {
            get {
                return ResourceManager.GetString("U4_PGA_pgaDescription", resourceCulture);
            }
        }
        
        public static string U4_PGA_PGATitle {
            get {
                return ResourceManager.GetString("U4_PGA_PGATitle", resourceCulture);
            }
        }
        
        public static string U4_PINEntry_EnterPIN {
            get {
                return ResourceManager.GetString("U4_PINEntry_EnterPIN", resourceCulture);
            }
        }
        
        public static string U4_PINEntry_IsPresenting {
            get {
                return ResourceManager.GetString("U4_PINEntry_IsPresenting", resourceCulture);
            }
        }
        
        public static string U4_PINEntry_View {
            get {
                return ResourceManager.GetString("U4_PINEntry_View", resourceCulture);
            }
        }
        
        public static string U4_PinPad_UnableToEstablishConnectionWithTheHub {
            get {
                return ResourceManager.GetString("U4_PinPad_UnableToEstablishConnectionWithTheHub", resourceCulture);
            }
        }
        
        public static string U4_Plugin_AvailableDisplays {
            get {
                return ResourceManager.GetString("U4_Plugin_AvailableDisplays", resourceCulture);
            }
        }
        
        public static string U4_Plugin_Display {
            get {
                return ResourceManager.GetString("U4_Plugin_Display", resourceCulture);
            }
        }
        
        public static string U4_Plugin_PluginNameReference {
            get {
                return ResourceManager.GetString("U4_Plugin_PluginNameReference", resourceCulture);
            }
        }
        
        public static string U4_Plugin_Present {
            get {
                return ResourceManager.GetString("U4_Plugin_Present", resourceCulture);
            }
        }
        
        public static string U4_Plugin_Presentingto {
            get {
                return ResourceManager.GetString("U4_Plugin_Presentingto", resourceCulture);
            }
        }
        
        public static string U4_Plugin_TakeOver {
            get {
                return ResourceManager.GetString("U4_Plugin_TakeOver", resourceCulture);
            }
        }
        
        public static string U4_PopupUntrustTitle_UntrustedCertificate {
            get {
                return ResourceManager.GetString("U4_PopupUntrustTitle_UntrustedCertificate", resourceCulture);
            }
        }
        
        public static string U4_PopupWarning_TheUnderlyingConnectionWasClosedDescription {
            get {
                return ResourceManager.GetString("U4_PopupWarning_TheUnderlyingConnectionWasClosedDescription", resourceCulture);
            }
        }
        
        public static string U4_PopupWarningTitle_TheUnderlyingConnectionWasClosedTitle {
            get {
                return ResourceManager.GetString("U4_PopupWarningTitle_TheUnderlyingConnectionWasClosedTitle", resourceCulture);
            }
        }
        
        public static string U4_PopupWarningTitle_Warning {
            get {
                return ResourceManager.GetString("U4_PopupWarningTitle_Warning", resourceCulture);
            }
        }
        
        public static string U4_PopupWindow_AlrovelPopupTitle {
            get {
                return ResourceManager.GetString("U4_PopupWindow_AlrovelPopupTitle", resourceCulture);
            }
        }
        
        public static string U4_Preferences_AutoAcceptPeerToPeerConnectionRequests {
            get {
                return ResourceManager.GetString("U4_Preferences_AutoAcceptPeerToPeerConnectionRequests", resourceCulture);
            }
        }
        
        public static string U4_PresenterCollectionView_Display1OfIntelAlrovelSolution {
            get {
                return ResourceManager.GetString("U4_PresenterCollectionView_Display1OfIntelAlrovelSolution", resourceCulture);
            }
        }
        
        public static string U4_PresenterCollectionView_Display1OfIntelAlrovelSolutionSelected {
            get {
                return ResourceManager.GetString("U4_PresenterCollectionView_Display1OfIntelAlrovelSolutionSelected", resourceCulture);
            }
        }
        
        public static string U4_PresenterCollectionView_Display2OfIntelAlrovelSolution {
            get {
                return ResourceManager.GetString("U4_PresenterCollectionView_Display2OfIntelAlrovelSolution", resourceCulture);
            }
        }
        
        public static string U4_PresenterCollectionView_Display2OfIntelAlrovelSolutionSelected {
            get {
                return ResourceManager.GetString("U4_PresenterCollectionView_Display2OfIntelAlrovelSolutionSelected", resourceCulture);
            }
        }
        
        public static string U4_PresenterCollectionView_Display3OfIntelAlrovelSolution {
            get {
                return ResourceManager.GetString("U4_PresenterCollectionView_Display3OfIntelAlrovelSolution", resourceCulture);
            }
        }
        
        public static string U4_PresenterCollectionView_Display3OfIntelAlrovelSolutionSelected {
            get {
                return ResourceManager.GetString("U4_PresenterCollectionView_Display3OfIntelAlrovelSolutionSelected", resourceCulture);
            }
        }
        
        public static string U4_PresenterCollectionView_Display4OfIntelAlrovelSolution {
            get {
                return ResourceManager.GetString("U4_PresenterCollectionView_Display4OfIntelAlrovelSolution", resourceCulture);
            }
        }
        
        public static string U4_PresenterCollectionView_Display4OfIntelAlrovelSolutionSelected {
            get {
                return ResourceManager.GetString("U4_PresenterCollectionView_Display4OfIntelAlrovelSolutionSelected", resourceCulture);
            }
        }
        
        public static string U4_PresenterCollectionView_Display5OfIntelAlrovelSolution {
            get {
                return ResourceManager.GetString("U4_PresenterCollectionView_Display5OfIntelAlrovelSolution", resourceCulture);
            }
        }
        
        public static string U4_PresenterCollectionView_Display5OfIntelAlrovelSolutionSelected {
            get {
                return ResourceManager.GetString("U4_PresenterCollectionView_Display5OfIntelAlrovelSolutionSelected", resourceCulture);
            }
        }
        
        public static string U4_PresenterCollectionView_Display6OfIntelAlrovelSolution {
            get {
                return ResourceManager.GetString("U4_PresenterCollectionView_Display6OfIntelAlrovelSolution", resourceCulture);
            }
        }
        
        public static string U4_PresenterCollectionView_Display6OfIntelAlrovelSolutionSelected {
            get {
                return ResourceManager.GetString("U4_PresenterCollectionView_Display6OfIntelAlrovelSolutionSelected", resourceCulture);
            }
        }
        
        public static string U4_PresenterCollectionView_Display7OfIntelAlrovelSolution {
            get {
                return ResourceManager.GetString("U4_PresenterCollectionView_Display7OfIntelAlrovelSolution", resourceCulture);
            }
        }
        
        public static string U4_PresenterCollectionView_Display7OfIntelAlrovelSolutionSelected {
            get {
                return ResourceManager.GetString("U4_PresenterCollectionView_Display7OfIntelAlrovelSolutionSelected", resourceCulture);
            }
        }
        
        public static string U4_PresenterCollectionView_Display8OfIntelAlrovelSolution {
            get {
                return ResourceManager.GetString("U4_PresenterCollectionView_Display8OfIntelAlrovelSolution", resourceCulture);
            }
        }
        
        public static string U4_PresenterCollectionView_Display8OfIntelAlrovelSolutionSelected {
            get {
                return ResourceManager.GetString("U4_PresenterCollectionView_Display8OfIntelAlrovelSolutionSelected", resourceCulture);
            }
        }
        
        public static string U4_PresenterWindow_ApplicationTab {
            get {
                return ResourceManager.GetString("U4_PresenterWindow_ApplicationTab", resourceCulture);
            }
        }
        
        public static string U4_PresenterWindow_ApplicationTabDepressed {
            get {
                return ResourceManager.GetString("U4_PresenterWindow_ApplicationTabDepressed", resourceCulture);
            }
        }
        
        public static string U4_PresenterWindow_ScreenTab {
            get {
                return ResourceManager.GetString("U4_PresenterWindow_ScreenTab", resourceCulture);
            }
        }
        
        public static string U4_PresenterWindow_ScreenTabDepressed {
            get {
                return ResourceManager.GetString("U4_PresenterWindow_ScreenTabDepressed", resourceCulture);
            }
        }
        
        public static string U4_Presenting_Annotate {
            get {
                return ResourceManager.GetString("U4_Presenting_Annotate", resourceCulture);
            }
        }
        
        public static string U4_Presenting_ClearAnnotation {
            get {
                return ResourceManager.GetString("U4_Presenting_ClearAnnotation", resourceCulture);
            }
        }
        
        public static string U4_Presenting_FadeAnnotation {
            get {
                return ResourceManager.GetString("U4_Presenting_FadeAnnotation", resourceCulture);
            }
        }
        
        public static string U4_Presenting_ParticipantAnnotation {
            get {
                return ResourceManager.GetString("U4_Presenting_ParticipantAnnotation", resourceCulture);
            }
        }
        
        public static string U4_Presenting_StopPresenting {
            get {
                return ResourceManager.GetString("U4_Presenting_StopPresenting", resourceCulture);
            }
        }
        
        public static string U4_PrivacyStatement_Accept {
            get {
                return ResourceManager.GetString("U4_PrivacyStatement_Accept", resourceCulture);
            }
        }
        
        public static string U4_PrivacyStatement_Description {
            get {
                return ResourceManager.GetString("U4_PrivacyStatement_Description", resourceCulture);
            }
        }
        
        public static string U4_PrivacyStatement_No {
            get {
                return ResourceManager.GetString("U4_PrivacyStatement_No", resourceCulture);
            }
        }
        
        public static string U4_PrivacyStatement_Title {
            get {
                return ResourceManager.GetString("U4_PrivacyStatement_Title", resourceCulture);
            }
        }
        
        public static string U4_PrivacyStatement_U4_PrivacyStatement_Url {
            get {
                return ResourceManager.GetString("U4_PrivacyStatement_U4_PrivacyStatement_Url", resourceCulture);
            }
        }
        
        public static string U4_PrivacyStatement_Yes {
            get {
                return ResourceManager.GetString("U4_PrivacyStatement_Yes", resourceCulture);
            }
        }
        
        public static string U4_ScheduledMeeting_AddRoomDisplay {
            get {
                return ResourceManager.GetString("U4_ScheduledMeeting_AddRoomDisplay", resourceCulture);
            }
        }
        
        public static string U4_ScheduledMeeting_AddRoomDisplay2 {
            get {
                return ResourceManager.GetString("U4_ScheduledMeeting_AddRoomDisplay2", resourceCulture);
            }
        }
        
        public static string U4_ScheduledMeeting_DeniedAccessMeetingLocked {
            get {
                return ResourceManager.GetString("U4_ScheduledMeeting_DeniedAccessMeetingLocked", resourceCulture);
            }
        }
        
        public static string U4_ScheduledMeeting_Disconnect {
            get {
                return ResourceManager.GetString("U4_ScheduledMeeting_Disconnect", resourceCulture);
            }
        }
        
        public static string U4_ScheduledMeeting_HostfromYourDevice {
            get {
                return ResourceManager.GetString("U4_ScheduledMeeting_HostfromYourDevice", resourceCulture);
            }
        }
        
        public static string U4_ScheduledMeeting_HostSession {
            get {
                return ResourceManager.GetString("U4_ScheduledMeeting_HostSession", resourceCulture);
            }
        }
        
        public static string U4_ScheduledMeeting_OrgDoesNotExistScheduledMeeting {
            get {
                return ResourceManager.GetString("U4_ScheduledMeeting_OrgDoesNotExistScheduledMeeting", resourceCulture);
            }
        }
        
        public static string U4_ScheduledMeeting_PeerToPeerMessage {
            get {
                return ResourceManager.GetString("U4_ScheduledMeeting_PeerToPeerMessage", resourceCulture);
            }
        }
        
        public static string U4_ScheduledMeeting_PINPadClear {
            get {
                return ResourceManager.GetString("U4_ScheduledMeeting_PINPadClear", resourceCulture);
            }
        }
        
        public static string U4_ScheduledMeeting_ScheduleMeetingAddRoomMessage {
            get {
                return ResourceManager.GetString("U4_ScheduledMeeting_ScheduleMeetingAddRoomMessage", resourceCulture);
            }
        }
        
        public static string U4_ScheduledMeeting_ScheduleMeetingWaitMessage {
            get {
                return ResourceManager.GetString("U4_ScheduledMeeting_ScheduleMeetingWaitMessage", resourceCulture);
            }
        }
        
        public static string U4_ScheduledMeeting_TheMEETINGIDProvidedIsCurrentlyUsedByTwoUNITEHUBsPleaseSelectTheCorrectHUBYouWantToJoin {
            get {
                return ResourceManager.GetString("U4_ScheduledMeeting_TheMEETINGIDProvidedIsCurrentlyUsedByTwoUNITEHUBsPleaseSelectTheCorrectHUBYouWantToJoin", resourceCulture);
            }
        }
        
        public static string U4_ScreenShare_Annotation {
            get {
                return ResourceManager.GetString("U4_ScreenShare_Annotation", resourceCulture);
            }
        }
        
        public static string U4_ScreenShare_FadeAnnotation {
            get {
                return ResourceManager.GetString("U4_ScreenShare_FadeAnnotation", resourceCulture);
            }
        }
        
        public static string U4_ScreenShare_FullScreen {
            get {
                return ResourceManager.GetString("U4_ScreenShare_FullScreen", resourceCulture);
            }
        }
        
        public static string U4_ScreenShare_Mute {
            get {
                return ResourceManager.GetString("U4_ScreenShare_Mute", resourceCulture);
            }
        }
        
        public static string U4_ScreenShare_PageIndicatorGraphic {
            get {
                return ResourceManager.GetString("U4_ScreenShare_PageIndicatorGraphic", resourceCulture);
            }
        }
        
        public static string U4_ScreenShare_ScreenControl {
            get {
                return ResourceManager.GetString("U4_ScreenShare_ScreenControl", resourceCulture);
            }
        }
        
        public static string U4_SDK_Accept {
            get {
                return ResourceManager.GetString("U4_SDK_Accept", resourceCulture);
            }
        }
        
        public static string U4_SDK_Cancel {
            get {
                return ResourceManager.GetString("U4_SDK_Cancel", resourceCulture);
            }
        }
        
        public static string U4_SDK_Download_Complete {
            get {
                return ResourceManager.GetString("U4_SDK_Download_Complete", resourceCulture);
            }
        }
        
        public static string U4_SDK_Save_File_Description {
            get {
                return ResourceManager.GetString("U4_SDK_Save_File_Description", resourceCulture);
            }
        }
        
        public static string U4_SDK_Saving_Error_Description {
            get {
                return ResourceManager.GetString("U4_SDK_Saving_Error_Description", resourceCulture);
            }
        }
        
        public static string U4_SDK_Saving_Error_Title {
            get {
                return ResourceManager.GetString("U4_SDK_Saving_Error_Title", resourceCulture);
            }
        }
        
        public static string U4_Session_U4_HubSessionMessage_UserCount {
            get {
                return ResourceManager.GetString("U4_Session_U4_HubSessionMessage_UserCount", resourceCulture);
            }
        }
        
        public static string U4_Session_UnableToStartHostedSession {
            get {
                return ResourceManager.GetString("U4_Session_UnableToStartHostedSession", resourceCulture);
            }
        }
        
        public static string U4_Settings_About {
            get {
                return ResourceManager.GetString("U4_Settings_About", resourceCulture);
            }
        }
        
        public static string U4_Settings_AddOrganization {
            get {
                return ResourceManager.GetString("U4_Settings_AddOrganization", resourceCulture);
            }
        }
        
        public static string U4_Settings_AllowBackgroundAppSharing {
            get {
                return ResourceManager.GetString("U4_Settings_AllowBackgroundAppSharing", resourceCulture);
            }
        }
        
        public static string U4_Settings_Allowonlytrustedcertificates {
            get {
                return ResourceManager.GetString("U4_Settings_Allowonlytrustedcertificates", resourceCulture);
            }
        }
        
        public static string U4_Settings_Automatic {
            get {
                return ResourceManager.GetString("U4_Settings_Automatic", resourceCulture);
            }
        }
        
        public static string U4_Settings_AutomaticServerDiscovery {
            get {
                return ResourceManager.GetString("U4_Settings_AutomaticServerDiscovery", resourceCulture);
            }
        }
        
        public static string U4_Settings_BeforeYouCanUtilizeTheIntelAlrovelAppYouMustEnterAProvisioningUrl {
            get {
                return ResourceManager.GetString("U4_Settings_BeforeYouCanUtilizeTheIntelAlrovelAppYouMustEnterAProvisioningUrl", resourceCulture);
            }
        }
        
        public static string U4_Settings_ClearModeratorToken {
            get {
                return ResourceManager.GetString("U4_Settings_ClearModeratorToken", resourceCulture);
            }
        }
        
        public static string U4_Settings_ClearUserToken {
            get {
                return ResourceManager.GetString("U4_Settings_ClearUserToken", resourceCulture);
            }
        }
        
        public static string U4_Settings_Close {
            get {
                return ResourceManager.GetString("U4_Settings_Close", resourceCulture);
            }
        }
        
        public static string U4_Settings_Configuration {
            get {
                return ResourceManager.GetString("U4_Settings_Configuration", resourceCulture);
            }
        }
        
        public static string U4_Settings_Continue {
            get {
                return ResourceManager.GetString("U4_Settings_Continue", resourceCulture);
            }
        }
        
        public static string U4_Settings_Enabledebuglog {
            get {
                return ResourceManager.GetString("U4_Settings_Enabledebuglog", resourceCulture);
            }
        }
        
        public static string U4_Settings_EnterpriseServer {
            get {
                return ResourceManager.GetString("U4_Settings_EnterpriseServer", resourceCulture);
            }
        }
        
        public static string U4_Settings_EnterpriseServerPublicKey {
            get {
                return ResourceManager.GetString("U4_Settings_EnterpriseServerPublicKey", resourceCulture);
            }
        }
        
        public static string U4_Settings_EnterYourIntelAlrovelAppAutoPairingUrl {
            get {
                return ResourceManager.GetString("U4_Settings_EnterYourIntelAlrovelAppAutoPairingUrl", resourceCulture);
            }
        }
        
        public static string U4_Settings_IntelPrivacyNotice {
            get {
                return ResourceManager.GetString("U4_Settings_IntelPrivacyNotice", resourceCulture);
            }
        }
        
        public static string U4_Settings_Legacy {
            get {
                return ResourceManager.GetString("U4_Settings_Legacy", resourceCulture);
            }
        }
        
        public static string U4_Settings_Manual {
            get {
                return ResourceManager.GetString("U4_Settings_Manual", resourceCulture);
            }
        }
        
        public static string U4_Settings_OrgID {
            get {
                return ResourceManager.GetString("U4_Settings_OrgID", resourceCulture);
            }
        }
        
        public static string U4_Settings_OrgNameLabel {
            get {
                return ResourceManager.GetString("U4_Settings_OrgNameLabel", resourceCulture);
            }
        }
        
        public static string U4_Settings_OTPPlaceholderURL {
            get {
                return ResourceManager.GetString("U4_Settings_OTPPlaceholderURL", resourceCulture);
            }
        }
        
        public static string U4_Settings_PrivacyLabel {
            get {
                return ResourceManager.GetString("U4_Settings_PrivacyLabel", resourceCulture);
            }
        }
        
        public static string U4_Settings_Profile {
            get {
                return ResourceManager.GetString("U4_Settings_Profile", resourceCulture);
            }
        }
        
        public static string U4_Settings_RegisterPlaceholderURL {
            get {
                return ResourceManager.GetString("U4_Settings_RegisterPlaceholderURL", resourceCulture);
            }
        }
        
        public static string U4_Settings_RestoretoDefaults {
            get {
                return ResourceManager.GetString("U4_Settings_RestoretoDefaults", resourceCulture);
            }
        }
        
        public static string U4_Settings_SaveSettings {
            get {
                return ResourceManager.GetString("U4_Settings_SaveSettings", resourceCulture);
            }
        }
        
        public static string U4_Settings_Separateviewingwindow {
            get {
                return ResourceManager.GetString("U4_Settings_Separateviewingwindow", resourceCulture);
            }
        }
        
        public static string U4_Settings_ServerConfiguration {
            get {
                return ResourceManager.GetString("U4_Settings_ServerConfiguration", resourceCulture);
            }
        }
        
        public static string U4_Settings_Settings {
            get {
                return ResourceManager.GetString("U4_Settings_Settings", resourceCulture);
            }
        }
        
        public static string U4_Settings_Showpresentationborder {
            get {
                return ResourceManager.GetString("U4_Settings_Showpresentationborder", resourceCulture);
            }
        }
        
        public static string U4_Settings_SupportLink {
            get {
                return ResourceManager.GetString("U4_Settings_SupportLink", resourceCulture);
            }
        }
        
        public static string U4_settings_UnPairThisDevice {
            get {
                return ResourceManager.GetString("U4_settings_UnPairThisDevice", resourceCulture);
            }
        }
        
        public static string U4_Settings_UpdatePhoto {
            get {
                return ResourceManager.GetString("U4_Settings_UpdatePhoto", resourceCulture);
            }
        }
        
        public static string U4_Settings_UseAnAutoPairingURL {
            get {
                return ResourceManager.GetString("U4_Settings_UseAnAutoPairingURL", resourceCulture);
            }
        }
        
        public static string U4_Settings_UseAnEmailAddress {
            get {
                return ResourceManager.GetString("U4_Settings_UseAnEmailAddress", resourceCulture);
            }
        }
        
        public static string U4_Settings_UserInitials {
            get {
                return ResourceManager.GetString("U4_Settings_UserInitials", resourceCulture);
            }
        }
        
        public static string U4_Settings_UserName {
            get {
                return ResourceManager.GetString("U4_Settings_UserName", resourceCulture);
            }
        }
        
        public static string U4_SettingsWindow_AVMode {
            get {
                return ResourceManager.GetString("U4_SettingsWindow_AVMode", resourceCulture);
            }
        }
        
        public static string U4_SettingsWindow_ConfigurationTab {
            get {
                return ResourceManager.GetString("U4_SettingsWindow_ConfigurationTab", resourceCulture);
            }
        }
        
        public static string U4_SettingsWindow_ConfigurationTabDepressed {
            get {
                return ResourceManager.GetString("U4_SettingsWindow_ConfigurationTabDepressed", resourceCulture);
            }
        }
        
        public static string U4_SettingsWindow_InstallAudioComponents {
            get {
                return ResourceManager.GetString("U4_SettingsWindow_InstallAudioComponents", resourceCulture);
            }
        }
        
        public static string U4_SettingsWindow_ProfileTab {
            get {
                return ResourceManager.GetString("U4_SettingsWindow_ProfileTab", resourceCulture);
            }
        }
        
        public static string U4_SettingsWindow_ProfileTabDepressed {
            get {
                return ResourceManager.GetString("U4_SettingsWindow_ProfileTabDepressed", resourceCulture);
            }
        }
        
        public static string U4_SettingsWindow_UninstallAudioComponents {
            get {
                return ResourceManager.GetString("U4_SettingsWindow_UninstallAudioComponents", resourceCulture);
            }
        }
        
        public static string U4_Setup_ConfiguringHub {
            get {
                return ResourceManager.GetString("U4_Setup_ConfiguringHub", resourceCulture);
            }
        }
        
        public static string U4_Setup_ServerError {
            get {
                return ResourceManager.GetString("U4_Setup_ServerError", resourceCulture);
            }
        }
        
        public static string U4_Setup_SetupError {
            get {
                return ResourceManager.GetString("U4_Setup_SetupError", resourceCulture);
            }
        }
        
        public static string U4_Setup_UnableToLaunchTheDownloadedVersionPleaseContactYourItDepartment {
            get {
                return ResourceManager.GetString("U4_Setup_UnableToLaunchTheDownloadedVersionPleaseContactYourItDepartment", resourceCulture);
            }
        }
        
        public static string U4_ShowOkPopUp_DeniedAccessMeetingLocked {
            get {
                return ResourceManager.GetString("U4_ShowOkPopUp_DeniedAccessMeetingLocked", resourceCulture);
            }
        }
        
        public static string U4_ShowOkPopUp_Disconnected {
            get {
                return ResourceManager.GetString("U4_ShowOkPopUp_Disconnected", resourceCulture);
            }
        }
        
        public static string U4_ShowOkPopUp_MissingPairingSha256 {
            get {
                return ResourceManager.GetString("U4_ShowOkPopUp_MissingPairingSha256", resourceCulture);
            }
        }
        
        public static string U4_ShowOkPopUp_MissingPairingToken {
            get {
                return ResourceManager.GetString("U4_ShowOkPopUp_MissingPairingToken", resourceCulture);
            }
        }
        
        public static string U4_ShowOkPopUp_ModeratorRoleRequested {
            get {
                return ResourceManager.GetString("U4_ShowOkPopUp_ModeratorRoleRequested", resourceCulture);
            }
        }
        
        public static string U4_ShowOkPopUp_PreRequirementsMissing {
            get {
                return ResourceManager.GetString("U4_ShowOkPopUp_PreRequirementsMissing", resourceCulture);
            }
        }
        
        public static string U4_ShowOkPopUp_PreRequirementsMissingHub {
            get {
                return ResourceManager.GetString("U4_ShowOkPopUp_PreRequirementsMissingHub", resourceCulture);
            }
        }
        
        public static string U4_ShowOkPopUp_TheNecessaryPropertiesToExecuteTheApplicationCorrectlyAreMissingPleaseContact {
            get {
                return ResourceManager.GetString("U4_ShowOkPopUp_TheNecessaryPropertiesToExecuteTheApplicationCorrectlyAreMissingPleaseContact", resourceCulture);
            }
        }
        
        public static string U4_ShowOkPopUp_TheOrganizationIdentifierWasNotRecognized {
            get {
                return ResourceManager.GetString("U4_ShowOkPopUp_TheOrganizationIdentifierWasNotRecognized", resourceCulture);
            }
        }
        
        public static string U4_ShowOkPopUp_ThePairingTokenIsUnauthorized {
            get {
                return ResourceManager.GetString("U4_ShowOkPopUp_ThePairingTokenIsUnauthorized", resourceCulture);
            }
        }
        
        public static string U4_ShowOkPopUp_ThePinYouEnteredCouldNotBeFoundPleaseTryAgain {
            get {
                return ResourceManager.GetString("U4_ShowOkPopUp_ThePinYouEnteredCouldNotBeFoundPleaseTryAgain", resourceCulture);
            }
        }
        
        public static string U4_ShowOkPopUp_TheSessionHasBeenTerminatedAndRestartedByAnotherUser {
            get {
                return ResourceManager.GetString("U4_ShowOkPopUp_TheSessionHasBeenTerminatedAndRestartedByAnotherUser", resourceCulture);
            }
        }
        
        public static string U4_ShowOkPopUp_TheSessionHasBeenTerminatedByAnotherUser {
            get {
                return ResourceManager.GetString("U4_ShowOkPopUp_TheSessionHasBeenTerminatedByAnotherUser", resourceCulture);
            }
        }
        
        public static string U4_ShowOkPopUp_UnableToCommunicateWithServerMissingHeaderParameters {
            get {
                return ResourceManager.GetString("U4_ShowOkPopUp_UnableToCommunicateWithServerMissingHeaderParameters", resourceCulture);
            }
        }
        
        public static string U4_ShowOkPopUp_UnableToFindThePairingTokenInTheDevice {
            get {
                return ResourceManager.GetString("U4_ShowOkPopUp_UnableToFindThePairingTokenInTheDevice", resourceCulture);
            }
        }
        
        public static string U4_ShowOkPopUp_UnableToGetProfilePleaseContactYourITDepartment {
            get {
                return ResourceManager.GetString("U4_ShowOkPopUp_UnableToGetProfilePleaseContactYourITDepartment", resourceCulture);
            }
        }
        
        public static string U4_ShowOkPopUp_UnauthorizedPairingToken {
            get {
                return ResourceManager.GetString("U4_ShowOkPopUp_UnauthorizedPairingToken", resourceCulture);
            }
        }
        
        public static string U4_ShowOkPopUp_UnrecognizedOrgId {
            get {
                return ResourceManager.GetString("U4_ShowOkPopUp_UnrecognizedOrgId", resourceCulture);
            }
        }
        
        public static string U4_ShowOkPopUp_YouHaveBeenDisconnectedByAnotherUser {
            get {
                return ResourceManager.GetString("U4_ShowOkPopUp_YouHaveBeenDisconnectedByAnotherUser", resourceCulture);
            }
        }
        
        public static string U4_ShowTwoActionPopUp_ResetSession {
            get {
                return ResourceManager.GetString("U4_ShowTwoActionPopUp_ResetSession", resourceCulture);
            }
        }
        
        public static string U4_ShowTwoActionPopUp_RoomInUse {
            get {
                return ResourceManager.GetString("U4_ShowTwoActionPopUp_RoomInUse", resourceCulture);
            }
        }
        
        public static string U4_ShowTwoActionPopUp_TheRoomYouAreAttemptingToJoinIsBeingUsedByAnotherSession {
            get {
                return ResourceManager.GetString("U4_ShowTwoActionPopUp_TheRoomYouAreAttemptingToJoinIsBeingUsedByAnotherSession", resourceCulture);
            }
        }
        
        public static string U4_ShowTwoActionPopUp_TheSessionIsLockedDoYouWantToResetIt {
            get {
                return ResourceManager.GetString("U4_ShowTwoActionPopUp_TheSessionIsLockedDoYouWantToResetIt", resourceCulture);
            }
        }
        
        public static string U4_SilentModeLocalNotification_IntelAlrovelIsDownloadingInSilentMode {
            get {
                return ResourceManager.GetString("U4_SilentModeLocalNotification_IntelAlrovelIsDownloadingInSilentMode", resourceCulture);
            }
        }
        
        public static string U4_SilentModeLocalNotification_TheLocalVersionIsCorrupted {
            get {
                return ResourceManager.GetString("U4_SilentModeLocalNotification_TheLocalVersionIsCorrupted", resourceCulture);
            }
        }
        
        public static string U4_SilentModeWindow_YouHaveANewVersionAvailable {
            get {
                return ResourceManager.GetString("U4_SilentModeWindow_YouHaveANewVersionAvailable", resourceCulture);
            }
        }
        
        public static string U4_TeacherFeature_FailedToPreview {
            get {
                return ResourceManager.GetString("U4_TeacherFeature_FailedToPreview", resourceCulture);
            }
        }
        
        public static string U4_TeacherFeature_PreviewClientFeaturePreviewing {
            get {
                return ResourceManager.GetString("U4_TeacherFeature_PreviewClientFeaturePreviewing", resourceCulture);
            }
        }
        
        public static string U4_TeacherFeature_PreviewedUserLeftSession {
            get {
                return ResourceManager.GetString("U4_TeacherFeature_PreviewedUserLeftSession", resourceCulture);
            }
        }
        
        public static string U4_TeacherFeature_ProcessingPreview {
            get {
                return ResourceManager.GetString("U4_TeacherFeature_ProcessingPreview", resourceCulture);
            }
        }
        
        public static string U4_TeacherFeature_StartPresentFailed {
            get {
                return ResourceManager.GetString("U4_TeacherFeature_StartPresentFailed", resourceCulture);
            }
        }
        
        public static string U4_TeacherFeature_StopPresentFailed {
            get {
                return ResourceManager.GetString("U4_TeacherFeature_StopPresentFailed", resourceCulture);
            }
        }
        
        public static string U4_TeacherFeature_UnableToPreviewContentOf {
            get {
                return ResourceManager.GetString("U4_TeacherFeature_UnableToPreviewContentOf", resourceCulture);
            }
        }
        
        public static string U4_ToastMessage_AUserHasBeenDisconnectedByAnotherUser {
            get {
                return ResourceManager.GetString("U4_ToastMessage_AUserHasBeenDisconnectedByAnotherUser", resourceCulture);
            }
        }
        
        public static string U4_ToastMessage_SessionUnlockedTitle {
            get {
                return ResourceManager.GetString("U4_ToastMessage_SessionUnlockedTitle", resourceCulture);
            }
        }
        
        public static string U4_ToastMessage_TheSessionHasBeenTerminatedBy {
            get {
                return ResourceManager.GetString("U4_ToastMessage_TheSessionHasBeenTerminatedBy", resourceCulture);
            }
        }
        
        public static string U4_ToastMessage_UserCount {
            get {
                return ResourceManager.GetString("U4_ToastMessage_UserCount", resourceCulture);
            }
        }
        
        public static string U4_URL_IntelAlrovelPINNotParsable {
            get {
                return ResourceManager.GetString("U4_URL_IntelAlrovelPINNotParsable", resourceCulture);
            }
        }
        
        public static string U4_URL_IntelAlrovelURLNotParsable {
            get {
                return ResourceManager.GetString("U4_URL_IntelAlrovelURLNotParsable", resourceCulture);
            }
        }
        
        public static string U4_VersionSelection_DuplicatePIN {
            get {
                return ResourceManager.GetString("U4_VersionSelection_DuplicatePIN", resourceCulture);
            }
        }
        
        public static string U4_VproCheck_IntelAlrovelVproErrorMessage {
            get {
                return ResourceManager.GetString("U4_VproCheck_IntelAlrovelVproErrorMessage", resourceCulture);
            }
        }
        
        public static string U4_VproCheck_IntelAlrovelVproErrorTitle {
            get {
                return ResourceManager.GetString("U4_VproCheck_IntelAlrovelVproErrorTitle", resourceCulture);
            }
        }
    }
}
