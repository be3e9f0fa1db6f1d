/*
 * Contract for a display picker that shows sharing content, either image bytes or a UI element,
 * and reports the choice through a SharingSelectorEventDelegate callback. The bool result says
 * whether the dialog was shown. It also keeps the hub's displays, signals when the UI closes, and
 * exchanges take-over tokens through RequestTakeOverToken and UpdateTakeOverToken.
 */
using Intel.Alrovel.Common.Display;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System;

namespace Intel.Alrovel.UiControls.Client.Display
{
    public interface IHubScreenSelector
    {
        bool IsUiInUse { get; }

        bool TryShowSharingDialogForImage(SharingSelectorEventDelegate callback, bool multiDisplaySupported, string title, string description, 
            byte[] imageBytes, bool slideUp = false, List<Guid> displaysToPresent = null);

        bool TryShowSharingDialogForUserControl(SharingSelectorEventDelegate callback, bool multiDisplaySupported, string title, string description, 
            UIElement uIControl, bool slideUp = false, List<Guid> displaysToPresent = null);

        bool IsMultiDisplaySupported { get; set; }

        Collection<PhysicalDisplay> HubDisplays { get; set; }

        event EventHandler UiClosed;

        event System.EventHandler RequestTakeOverToken;

        void OnConnectionLost();

        void UpdateTakeOverToken(bool success, TakeOverToken token);
    }
}
