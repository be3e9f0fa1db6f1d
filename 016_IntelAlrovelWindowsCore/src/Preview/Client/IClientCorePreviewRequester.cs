/*
 * Declares the client side that asks to preview or present another user's desktop. Each request is
 * started with a target UserInfo, and the matching frame, start-sharing or stop-sharing response
 * command comes back to its Process method. The other handlers react to connection loss, user list
 * changes, updates to the local user's own info and hub display updates.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using Intel.Alrovel.Common;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Utilities.Extension;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Connection.Client;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Module.Feature.Client;
using Intel.Alrovel.Windows.Core.Ui.Client;

namespace Intel.Alrovel.Windows.Core.Preview.Client
{
    /// <summary>
    /// Implemented by client's previewing manager.
    /// </summary>
    public interface IClientCorePreviewRequester
    {
        // properties
        Guid RequesterUserId { get; }
        ModerationRole RequesterUserRole { get; }
        PreviewingStateModel PreviewingStateModel { get; }
        /// <summary>
        /// OnPreviewRequestTimerElapsed has the EventHandler shape, so it can be subscribed
        /// directly to this timer's elapsed event.
        /// </summary>
        ITimerHelper PreviewRequestTimer { get; }
        ICommandSerializer CommandSerializer { get; }
        IRegexHelper RegexHelper { get; }

        void StartPreviewRequest(UserInfo targetClient);
        void ProcessPreviewResponse(DesktopFrameResponseCommand desktopFrameResponseCommand);
        void OnPreviewRequestTimerElapsed(object sender, EventArgs e);
        void StopPreviewRequest(UserInfo targetClient);
        /// <summary>
        /// Presentation has its own start and stop pair, separate from preview, and each of the two
        /// has its own response handler.
        /// </summary>
        void StartPresentationRequest(UserInfo targetClient);
        void ProcessStartPresentationResponse(StartDesktopSharingResponseCommand startDesktopSharingResponseCommand);
        void StopPresentationRequest(UserInfo targetClient);
        void ProcessStopPresentationResponse(StopDesktopSharingResponseCommand stopDesktopSharingResponseCommand);
        void OnConnectionLost(object sender, UserInfo userInfo);
        void OnUserRemoved(object sender, UserInfo userInfo);
        void OnUserAdded(object sender, UserInfo userInfo);
        void OnUserUpdated(object sender, UserInfo userInfo);
        void OnMyUserInfoUpdate(object sender, UserInfo userInfo);
        void OnHubDisplaysUpdated(object sender, Collection<PhysicalDisplay> physicalDisplays);
    }
}
