/*
 * Handles the reply to a start-desktop-sharing request. It logs receipt, deserializes
 * StartDesktopSharingResponseCommand, and gives it to the preview requester's
 * ProcessStartPresentationResponse.
 */
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;
using Message = Intel.Alrovel.Common.Command.Message;

namespace Intel.Alrovel.Windows.Core.Command.Client.CommandReceiver
{
    class StartDesktopSharingResponseCommandReceiver : BaseCommandReceiver
    {
        public override void ProcessCommand(Message messageReceived)
        {
            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(
                LogLevel.Trace,
                this.GetType().Name,
                "Processing StartDesktopSharingResponseCommand message received.");

            // Responses go to the preview requester, whereas the matching request receiver hands
            // its command to the preview target client.
            StartDesktopSharingResponseCommand startDesktopSharingResponseCommand =
                CommandSerializer.Deserialize<StartDesktopSharingResponseCommand>(messageReceived.Data);

            // Null payload results stop here, after the trace entry has already been written.
            if (startDesktopSharingResponseCommand == null)
                return;

            ClientCoreRuntimeContext.Instance.ClientCorePreviewRequester.ProcessStartPresentationResponse(startDesktopSharingResponseCommand);
        }
    }
}
