using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Intel.Alrovel.Common.Extensions;  
using System.Runtime.CompilerServices;
using Intel.Alrovel.Common.Module.Common;

namespace Intel.Alrovel.Common.Display.Client
{
    /// <summary>
    /// Client-side counterpart of the hub display manager; it places module UI into display views
    /// that it owns.
    /// </summary>
    public interface IClientDisplayManager
    {
        event EventHandler DisplaysUpdated;
        event EventHandler<Collection<PhysicalDisplay>> HubDisplaysUpdated;
        event EventHandler<ClientDisplayView> DisplayViewAllocated;
        
        Collection<PhysicalDisplay> HubDisplays { get; set; }
        Collection<PhysicalDisplay> ClientDisplays { get; set; }
        /// <summary>
        /// Raises DisplaysUpdated or HubDisplaysUpdated for subscribers once the displays are
        /// refreshed.
        /// </summary>
        void UpdateDisplays();      // demands update of connected displays on client
        void SetIddxExtendedDisplayId(int extendedDisplayId);
        void UpdateTakeOverToken(bool success, TakeOverToken token);
        void SetDisplayViewVisible(Guid displayViewId, ClientDisplayViewType type);      //Shows a Display view 
        void HideDisplayView(Guid displayViewId, ClientDisplayViewType type);            //Hides a Display view

        #region display management
        /// <summary>
        /// Allocates a WPF Framework element in one of the display views owned from Client Display Manager
        /// </summary>
        /// <param name="uiElement">Wpf Framework element object to allocate</param>
        /// <param name="allocationInfo">Information about the pane to allocate</param>
        /// <param name="allocateCallback">Callback using ClientAllocationResult </param>
        void AllocateUiInClientDisplayAsync(FrameworkElement uiElement, ClientAllocationInfo allocationInfo, Action<ClientAllocationResult> allocateCallback);
        
        /// <summary>
        /// Allocates an HWND UI element (non WPF) in one of the display views owned from Client Display Manager 
        /// </summary>
        /// <param name="uiElement">An IntPtr object representing a native Window, AKA HWND</param>
        /// <param name="allocationInfo">Information about the pane to allocate</param>
        /// <param name="allocateCallback">Callback using ClientAllocationResult </param>
        void AllocateUiInClientDisplayAsync(MarshalNativeHandleContract uiElement, ClientAllocationInfo allocationInfo, Action<ClientAllocationResult> allocateCallback);

        /// <summary>
        /// Deallocates a display view to the Client Display Manager
        /// </summary>
        /// <param name="allocatedDisplayView">Display View to be deallocated</param>
        /// <param name="deallocateCallback">Callback containing the result of the operation</param>
        void DeallocateUiFromClientDisplayAsync(ClientDisplayView allocatedDisplayView, Action<ClientAllocationResult> deallocateCallback);
        
        /// <summary>
        /// Deallocates the UIs of an Owner from the Client Display Manager
        /// </summary>
        /// <param name="ownerId">The owner of the UIs to deallocate</param>
        /// <param name="deallocateCallback">The async call to deallocate calls this</param>
        void DeallocateUisOfAnOwnerAsync(Guid ownerId, Action<bool> deallocateCallback);

        #endregion
    
        /// <summary>
        /// Invoke-ables from Core.Client module. ModotedSharingModule
        /// </summary>
        
        bool TryShowSharingDialogForImage(SharingSelectorEventDelegate callback, bool multiDisplaySupported, string title, string description, byte[] imageBytes, bool slideUp = false, List<Guid> displaysToPresent = null);
        /// <summary>
        /// Returns false when the dialog could not be shown; the selection itself is reported later
        /// through the callback.
        /// </summary>
        bool TryShowSharingDialogForUserControl(SharingSelectorEventDelegate callback, bool multiDisplaySupported, string title, string description, UIElement uIControl, bool slideUp = false, List<Guid> displaysToPresent = null);
        /// <summary>
        /// Settable, so callers should read it just before passing multiDisplaySupported to the
        /// sharing dialogs.
        /// </summary>
        bool IsMultiDisplaySupported { get; set; }
        void ExpandRemoteViewSection(bool expand);

        /// <summary>
        /// Change the looks of the screen selector to 
        /// </summary>
        void DisablePhysicalDisplayInHubScreenSelector(int index,int numberOfPresentations,int maxOfPresentations );
    }
}
