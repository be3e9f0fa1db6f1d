/*
 * Contract for a selector that shows a sharing dialog over hub displays, with either image bytes
 * or a WPF element as its content; the user's choice comes back through the delegate, while
 * closing and requests for a take-over token are raised as events.
 */
using Intel.Alrovel.Common.Display;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Intel.Alrovel.UiControls.Client.Display
{
    public interface IHubScreenSelector
    {
        bool IsUiInUse { get; }

        bool TryShowSharingDialogForImage(SharingSelectorEventDelegate callback, bool multiDisplaySupported, string title,
            string description, byte[] imageBytes, bool slideUp = false, List<Guid> displaysToPresent = null);

        bool TryShowSharingDialogForUserControl(SharingSelectorEventDelegate callback, bool multiDisplaySupported, string title,
             string description, UIElement uIControl, bool slideUp = false, List<Guid> displaysToPresent = null);
        bool IsMultiDisplaySupported { get; set; }

        Collection<PhysicalDisplay> HubDisplays { get; set; }


        event EventHandler UiClosed;

        event EventHandler RequestTakeOverToken;

        void OnConnectionLost();

        /// <summary>
        /// Takes a success flag together with the token, so the outcome of a token request can be
        /// passed along with it.
        /// </summary>
        void UpdateTakeOverToken(bool success, TakeOverToken token);
    }
}
