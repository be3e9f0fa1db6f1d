/*
 * Declares the hub's preview manager. It takes each preview, start-present and stop-present
 * request command together with the Message it arrived in, and it handles session end.
 * TelemetryPreviews is a list of Guid pairs, so one key can appear more than once.
 */
using System;
using System.Collections.Generic;
using Intel.Alrovel.Common;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;

namespace Intel.Alrovel.Windows.Core.Preview.Hub
{
    /// <summary>
    /// Implemented by hub core's preview manager.
    /// </summary>
    public interface IHubCorePreviewManager
    {
        List<KeyValuePair<Guid, Guid>> TelemetryPreviews { get; }

        void ProcessPreviewRequestCommand(Message messageReceived,DesktopFrameRequestCommand requestCommand);
        void ProcessStartPresentRequestCommand(Message messageReceived, StartDesktopSharingRequestCommand requestCommand);
        void ProcessStopPresentRequestCommand(Message messageReceived, StopDesktopSharingRequestCommand requestCommand);
        void OnEndSession(object sender, EventArgs e);
    }
}
