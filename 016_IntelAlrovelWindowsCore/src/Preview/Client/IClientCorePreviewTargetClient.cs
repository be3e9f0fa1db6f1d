/*
 * Declares the client whose desktop is previewed or presented. It takes frame, start-sharing and
 * stop-sharing request commands, exposes whether its user supports preview and is presenting, and
 * reacts to preview status changes and connection loss.
 */
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Display;
using Intel.Alrovel.Windows.Core.Module.Feature.Client;
using Intel.Alrovel.Windows.Core.Ui.Client;
using System;

namespace Intel.Alrovel.Windows.Core.Preview.Client
{
    /// <summary>
    /// Implemented by client's previewing manager.
    /// </summary>
    public interface IClientCorePreviewTargetClient
    {
        // properties
        Guid TargetUserId { get; }
        bool TargetUserSupportsPreview { get; }
        bool TargetUserIsPresenting { get; }
        IScreenCaptureHandler ScreenCaptureHandler { get; }
        ICommandSerializer CommandSerializer { get; }

        void ProcessPreviewRequest(DesktopFrameRequestCommand desktopFrameRequestCommand);
        void ProcessStartPresentationRequest(StartDesktopSharingRequestCommand startDesktopSharingRequestCommand);
        void ProcessStopPresentationRequest(StopDesktopSharingRequestCommand stopDesktopSharingRequestCommand);
        /// <summary>
        /// Has the EventHandler&lt;SessionPreviewStatus&gt; shape, so it can be subscribed directly
        /// to a preview status event.
        /// </summary>
        void OnPreviewStatusUpdated(object sender, SessionPreviewStatus previewStatus);
        void OnConnectionLost(object sender, UserInfo userInfo);
    }
}
