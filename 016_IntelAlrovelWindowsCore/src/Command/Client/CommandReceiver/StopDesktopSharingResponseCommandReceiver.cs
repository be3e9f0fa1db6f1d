/*
 * Handles the reply to a stop-desktop-sharing request. It logs receipt, deserializes
 * StopDesktopSharingResponseCommand, and hands it to the preview requester's
 * ProcessStopPresentationResponse.
 */
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;
using Message = Intel.Alrovel.Common.Command.Message;

namespace Intel.Alrovel.Windows.Core.Command.Client.CommandReceiver
{
    class StopDesktopSharingResponseCommandReceiver : BaseCommandReceiver
    {
        public override void ProcessCommand(Message messageReceived)
        {
            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(
                LogLevel.Trace,
                this.GetType().Name,
                "Processing StopDesktopSharingResponseCommand message received.");

            // As with the start response, replies go to the preview requester and not to the
            // preview target client.
            StopDesktopSharingResponseCommand stopDesktopSharingResponseCommand =
                CommandSerializer.Deserialize<StopDesktopSharingResponseCommand>(messageReceived.Data);

            // A null result ends processing after the trace entry.
            if (stopDesktopSharingResponseCommand == null)
                return;

            ClientCoreRuntimeContext.Instance.ClientCorePreviewRequester.ProcessStopPresentationResponse(stopDesktopSharingResponseCommand);
        }
    }
}
