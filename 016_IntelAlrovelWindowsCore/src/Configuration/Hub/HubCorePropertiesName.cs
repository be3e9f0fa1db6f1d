using Intel.Alrovel.Windows.Core.Command.Core.Commands;

namespace Intel.Alrovel.Windows.Core.Configuration.Hub
{
    /// <summary>
    /// Describes all the possible properties for the Hub Core being provided by the Client.
    /// </summary>
    public enum HubCorePropertiesName
    {
        /// <summary>
        /// Background color.
        /// </summary>
        BackgroundColor,

        /// <summary>
        /// Background image Url.
        /// </summary>
        BackgroundImageUrl,

        /// <summary>
        /// Background instructions.
        /// </summary>
        BackgroundInstructions,

        /// <summary>
        /// Background instructions color.
        /// </summary>
        BackgroundInstructionsColor,

        /// <summary>
        /// Background instructions title.
        /// </summary>
        BackgroundInstructionsTitle,

        /// <summary>
        /// Background instructions font.
        /// </summary>
        BackgroundInstructionsFont,

        /// <summary>
        /// True if the background image should be stretched; otherwise, 
        /// false.
        /// </summary>
        IsBackgroundImageStretched,

        /// <summary>
        /// True if the Hub background is visible; otherwise, false.
        /// </summary>
        IsBackgroundVisible,

        /// <summary>
        /// True if the Hub background clock is visible; otherwise, false.
        /// </summary>
        IsBackgroundClockVisible,

        /// <summary>
        /// Available displays for the Hub Ui.
        /// </summary>
        AvailableDisplays,

        /// <summary>
        /// Available touch displays for the Hub Ui.
        /// </summary>
        AvailableTouchDisplays,

        /// <summary>
        /// True if the HUB keyboard is locked in meeting mode; otherwise, false.
        /// </summary>
        IsKeyboardLocked,

        /// <summary>
        /// Determines if the device is a vPro hub presenter.
        /// </summary>
        IsHubPresenter,

        /// <summary>
        /// Determines if the pin is changed during a meeting.
        /// </summary>
        IsPinChangedDuringMeeting,

        /// <summary>
        /// True if the HUB pin is visible; otherwise, false.
        /// </summary>
        IsPinVisible,

        /// <summary>
        /// True if the HUB quick access bar is visible; otherwise, false.
        /// </summary>
        IsQuickAccessVisible,

        /// <summary>
        /// Max message size.
        /// </summary>
        MessageMaxSize,

        /// <summary>
        /// Allowed number of messages in the queue.
        /// </summary>
        MessageQueueRatio,

        /// <summary>
        /// Mode (whenever all or hosts only can remove users)
        /// </summary>
        ModerationMode,

        /// <summary>
        /// Pin color.
        /// </summary>
        PinColor,

        /// <summary>
        /// Pin size.
        /// </summary>
        PinSize,

        /// <summary>
        /// Pin transparency.
        /// </summary>
        PinTransparency,

        /// <summary>
        /// Listen port
        /// </summary>
        ListenPort,

        /// <summary>
        /// Toast message Max Visibility Time
        /// </summary>
        ToastMessageMaxVisibilityTime,

        /// <summary>
        /// Password to close App
        /// </summary>
        PasswordToCloseApp,

        /// <summary>
        /// Provides info if TLS 1.1 is enabled/disabled on Client
        /// </summary>
        IsTLS11Enabled,

        /// <summary>
        /// Provides info if TLS 1.2 is enabled/disabled on Client
        /// </summary>
        IsTLS12Enabled,

        /// <summary>
        /// Provides info if reporting is enabled/disabled
        /// </summary>
        IsReportingEnabled,

        /// <summary>
        /// SessionPreviewStatus
        /// </summary>
        SessionPreviewStatus
    }
}
