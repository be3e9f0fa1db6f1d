/*
 * Adds WPF-specific members to the common client display manager: a UI type, a CanExecute handler
 * for hot keys, screen selector controls and preview controls. Its On* handlers take (sender,
 * argument) pairs, so they can be attached to connection, user list, moderation, command, lock,
 * lid and preview events.
 */
using System;
using System.Windows.Input;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Display.Client;

namespace Intel.Alrovel.Windows.Core.Display.Client
{
    public interface IClientCoreDisplayManager : IClientDisplayManager
    {
        Type ClientDisplayUiType { get; }
        /// <summary>
        /// Has the CanExecuteRoutedEventHandler delegate type, so it can be passed to a WPF
        /// CommandBinding to decide whether a routed command may run.
        /// </summary>
        CanExecuteRoutedEventHandler HotKeysCanExecuteHandler { get; }
        void UpdatePreviewButtons(UserInfo myUserInfo);
        void SetSlideUpModeForScreenSelector(bool slideUp);
        void HideScreenSelectorView();
        /// <summary>
        /// The nullable return type lets the lookup report that no view type was found.
        /// </summary>
        ClientDisplayViewType? GetDisplayViewTypeByDisplayViewId(Guid displayViewId);
        bool ShowPreviewParticipantUi(UserInfo userInfo);
        bool HidePreviewParticipantUi(UserInfo userInfo);
        /// <summary>
        /// Takes the preview frame as a raw byte array; this interface does not fix its encoding.
        /// </summary>
        void SetPreviewFrame(byte[] frame);
        void SetPreviewWaitingForUserMessage(string previewWaitingForUserMessage);
        void SetPreviewDeniedMessage(string previewDeniedMessage);
        void SetPreviewDefaultErrorMessage(string previewDefaultErrorMessage);
        void OnConnectionReady(object sender, UserInfo userInfo);
        void OnConnectionLost(object sender, UserInfo userInfo);
        void OnUserAdded(object sender, UserInfo userInfo);
        void OnMyUserInfoUpdated(object sender, UserInfo userInfo);
        void OnUserRemoved(object sender, UserInfo userInfo);
        void OnUserUpdated(object sender, UserInfo userInfo);
        void OnNewUsersList(object sender, EventArgs eventArgs);
        void OnModerationModeUpdated(object sender, ModerationMode args);
        void OnCoreCommandReceived(object sender, CommandBase coreReceived);
        void OnLockSession(object sender, EventArgs e);
        void OnUnlockSession(object sender, EventArgs e);
        void OnOpenLid(object sender, EventArgs eventArgs);
        void OnPreviewStatusUpdated(object sender, SessionPreviewStatus sessionPreviewStatus);
    }
}
