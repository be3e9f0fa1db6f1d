/*
 * Handles a start-desktop-sharing request. It logs receipt at trace level, deserializes the
 * payload into StartDesktopSharingRequestCommand, and passes the command to the preview target
 * client's ProcessStartPresentationRequest.
 */
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;
using Message = Intel.Alrovel.Common.Command.Message;

namespace Intel.Alrovel.Windows.Core.Command.Client.CommandReceiver
{
    class StartDesktopSharingRequestCommandReceiver : BaseCommandReceiver
    {
        public override void ProcessCommand(Message messageReceived)
        {
            // The trace entry is written before deserialization, so it appears even when the
            // payload yields null.
            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(
                LogLevel.Trace,
                this.GetType().Name,
                "Processing StartDesktopSharingRequestCommand message received.");

            StartDesktopSharingRequestCommand startDesktopSharingRequestCommand =
                CommandSerializer.Deserialize<StartDesktopSharingRequestCommand>(messageReceived.Data);

            // A null command ends processing without any log entry.
            if (startDesktopSharingRequestCommand == null)
                return;

            ClientCoreRuntimeContext.Instance.ClientCorePreviewTargetClient.ProcessStartPresentationRequest(startDesktopSharingRequestCommand);
        }
    }
}
