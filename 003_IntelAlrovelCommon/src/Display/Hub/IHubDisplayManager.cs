using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Common.Extensions;

namespace Intel.Alrovel.Common.Display.Hub
{
    /// <summary>
    /// Hub-side manager of the physical displays and of the display views that modules fill with
    /// UI.
    /// </summary>
    public interface IHubDisplayManager
    {
        event EventHandler DisconnectAllEndSession;
        event EventHandler<Collection<PhysicalDisplay>> DisplaysChanged;
        event EventHandler<DisplayView> ViewAllocated;
        event EventHandler<Guid> ViewDeallocated;
        event EventHandler<DisplayView> ViewUpdated;
        event EventHandler<PhysicalDisplay> PartialBackgroundActive;
        event EventHandler<PhysicalDisplay> PartialBackgroundInactive;

        Collection<PhysicalDisplay> AvailableDisplays { get; }
        /// <summary>
        /// Upper limit for toast visibility; the visibilityTime comments give 3 to 15 seconds as
        /// the accepted range.
        /// </summary>
        int ToastMessageMaxVisibilityTime { get; }
        /// <summary>
        /// Holds the displays that are currently between PartialBackgroundActive and
        /// PartialBackgroundInactive.
        /// </summary>
        Collection<Guid> DisplayIdsWithActivePartialBackground { get; }


        void ShowHubScreen(Guid physicalDisplayId);  // show Hub screen on the display for presenting a client screen.
        /// <summary>
        /// With showAuthView true, the hub goes back to authentication instead of showing the
        /// background.
        /// </summary>
        void HideHubScreen(Guid physicalDisplayId, bool showAuthView);               // Hide Hub screen from the display; CoreHub will automatically show background again or stop authentication (depends on mentioned this).      	 	   		


        #region annotation
        /// <summary>
        /// Activates the annotation window on a screen.
        /// </summary>
        /// <param name="active">True for turning the window on, false for hiding it.</param>
        /// <returns>True if the annotation window was activated, false otherwise.</returns>
        bool ActivateLocalAnnotationWindow(bool active, Guid displayViewId);

        /// <summary>
        /// Change the color of the created annotation windon on a screen.
        /// </summary>
        /// <param name="color">The new color for the local annotation window.</param>
        /// <returns>True if the color needed to be changed.</returns>
        bool ChangeColorForLocalAnnotationWindow(int color, Guid displayViewId);

        /// <summary>
        /// Start or stop the fade out of the annotation window.
        /// </summary>
        /// <param name="fadeOut">True to start the fade out of the annotation window, false to stop it.</param>
        /// <returns>True if the fade must start, false if the fade must be stopped or if the window is hidden.</returns>
        bool ChangeFadeOutForLocalAnnotationWindow(bool fadeOut, Guid displayViewId);

        /// <summary>
        /// Changes if remote annotations are allowed in the current Display.
        /// </summary>
        /// <param name="displayId">The ID of the display to change.</param>
        /// <param name="allowAnnotations">True if remote annotations are allowed, false otherwise.</param>
        /// <returns>True if the property was changed, false otherwise.</returns>
        bool UpdateAllowRemoteAnnotations(Guid displayId, bool allowAnnotations);
        #endregion

        /// <summary>
        /// The token comes from GenerateTakeOverToken; false means the take-over was refused.
        /// </summary>
        bool TakeOver(Guid displayViewId, Guid takeOverToken);
        /// <summary>
        /// The token is valid only when this returns true.
        /// </summary>
        bool GenerateTakeOverToken(out TakeOverToken takeOverToken);

        /// <summary>
        /// Try to show a toast on core hub.
        /// </summary>
        /// <param name="text">Message of the toast</param>
        /// <param name="visibilityTime">Number of seconds that the toast will remains visible. 3 and 15 are the minimum and maximum values.</param>
        /// <param name="image">image for the toast. This image has to be in the file system. If there is no image, null can be set.</param>
        /// <returns>True when the request for showing a new toast has succeeded.</returns>
        bool TryShowToastMessage(string text, int visibilityTime, BitmapImage image);

        /// <summary>
        /// Try to show a toast on core hub.
        /// </summary>
        /// <param name="text">Message of the toast</param>
        /// <param name="visibilityTime">Number of seconds that the toast will remains visible. 3 and 15 are the minimum and maximum values.</param>
        /// <returns>True when the request for showing a new toast has succeeded.</returns>
        bool TryShowToastMessage(string text, int visibilityTime);

        #region display management
        /// <summary>
        /// Allocates a UI element in one of the display views on the Hub Display Manager
        /// </summary>
        /// <param name="uiElement">The UI element to allocate. It can be a WPF Control of native Window</param>
        /// <param name="hubAllocationInfo">Placement information for allocating UI element</param>
        /// <param name="allocateCallback">callback action</param>
        /// <param name="getScreenShotDelegate">delegate to get the screenshot of allocated UiElement. Can be null if not available</param>
        /// <param name="createAnnotationWindow">flag to decide whether to create an annotation window or not.</param>
        /// <param name="allowRemoteAnnotations">flag to decide whether to allow remote annnotations or not.</param>
        void AllocateUiInHubDisplayAsync(FrameworkElement uiElement, HubAllocationInfo hubAllocationInfo, Action<HubAllocationResult> allocateCallback, GetScreenShot getScreenShotDelegate = null, bool createAnnotationWindow = false, bool allowRemoteAnnotations = false);
        /// <summary>
        /// Native HWND overload, with the same screenshot and annotation options as the WPF
        /// overload.
        /// </summary>
        void AllocateUiInHubDisplayAsync(MarshalNativeHandleContract uiElement, HubAllocationInfo hubAllocationInfo, Action<HubAllocationResult> allocateCallback, GetScreenShot getScreenShotDelegate = null, bool createAnnotationWindow = false, bool allowRemoteAnnotations = false);
        /// <summary>
        /// Image overload, which has no screenshot or annotation options; later content changes go
        /// through UpdateUiImage.
        /// </summary>
        void AllocateUiInHubDisplayAsync(AlrovelImage image, HubAllocationInfo hubAllocationInfo, Action<HubAllocationResult> allocateCallback);
        /// <summary>
        /// Replaces the image of a view that was already allocated with a AlrovelImage, rather than
        /// allocating a new one.
        /// </summary>
        void UpdateUiImage(AlrovelImage imgae, DisplayView displayView, Action<HubAllocationResult> allocateCallBack);

        /// <summary>
        /// Deallocates a display view from the Hub view in the Hub Display Manager
        /// </summary>
        /// <param name="allocatedDisplayView">The allocated display view to be deallocated</param>
        /// <param name="deallocateCallback">callback action</param>
        void DeallocateUiFromHubDisplayAsync(DisplayView allocatedDisplayView, Action<HubAllocationResult> deallocateCallback);

        /// <summary>
        /// Brings an allocated view to the front, together with an optional ribbon view.
        /// </summary>
        bool ShowAllocatedUi(DisplayView displayView, DisplayView ribbon = null);
        #endregion

        /// <summary>
        /// opens the menu on a specific display.
        /// </summary>
        /// <param name="physicalDisplayId">The id of the physical display.</param>
        /// <param name="menuView">The name of the view to be opened.</param>
        void OpenMenu(Guid physicalDisplayId, HubDisplayMenuView menuView);

        /// <summary>
        /// Closes the menu of the display.
        /// </summary>
        void CloseMenu(Guid physicalDisplayId);

        /// <summary>
        /// Deallocates all the displayviews allocated by the module.
        /// Is used when the background module is faulty.
        /// </summary>
        bool TryDeallocateUisOfModule(Guid moduleOwnerId);
        /// <summary>
        /// Named entry point for deallocating a module's views after a failure.
        /// </summary>
        bool TryDeallocateUisFromFaultyModule(Guid ownerId);

        /// <summary>
        /// The error flag set to true makes any call to this misspelled name fail at compile time,
        /// so callers must use the replacement.
        /// </summary>
        [Obsolete("Replaced with TryDeallocateUisFromFaultyModule", true)]
        bool TryDeallocateUisFromFualtyModule(Guid ownerId);

        /// <summary>
        /// The overloads below filter the same set by view type, by physical display, or by both.
        /// </summary>
        Collection<DisplayView> GetAllDisplayViews();
        DisplayView GetDisplayView(Guid displayViewId);
        /// <summary>
        /// Returns the image bytes produced by the GetScreenShot delegate given at allocation; that
        /// delegate may be null.
        /// </summary>
        byte[] GetDisplayViewScreenShot(Guid displayViewId);
        Collection<DisplayView> GetAllDisplayViews(HubDisplayViewType type);
        Collection<DisplayView> GetAllDisplayViews(Guid physicalDisplay);
        Collection<DisplayView> GetAllDisplayViews(Guid physicalDisplay, HubDisplayViewType type);

        bool ResetDisplays();

        /// <summary>
        /// Draws the requested stroke on to the display
        /// </summary>
        /// <param name="displayViewId">ID of the Display where the stroke should be drawn</param>
        /// <param name="stroke">Stroke that should be drawn</param>
        /// <param name="requesterId">ID of the Client Display that has requested to draw annotation</param>
        void DrawAnnotation(Guid displayViewId, Stroke stroke, Guid requesterId);

        /// <summary>
        /// Register the presentation window to modify window properties used with proper compositing techniques.
        /// </summary>
        /// <param name="windowHandle">The window handle of the window we need to modify window attributes.</param>
        /// <param name="displayId">The display id of the display we are rendering to.</param>
        bool RegisterPresentationWindow(IntPtr windowHandle, Guid displayId);
    }
}
