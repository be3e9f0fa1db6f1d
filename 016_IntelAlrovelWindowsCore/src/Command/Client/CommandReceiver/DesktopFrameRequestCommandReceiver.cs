/*
 * Handles an incoming desktop frame request by deserializing the payload into a
 * DesktopFrameRequestCommand and passing it to the preview target client. A null result ends
 * processing silently. Exceptions thrown during deserialization or handling are not caught here
 * and leave ProcessCommand.
 */
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;
using Message = Intel.Alrovel.Common.Command.Message;

namespace Intel.Alrovel.Windows.Core.Command.Client.CommandReceiver
{
    class DesktopFrameRequestCommandReceiver : BaseCommandReceiver
    {
        public override void ProcessCommand(Message messageReceived)
        {

            // Deserialize the DesktopFrameRequestCommand
            DesktopFrameRequestCommand desktopFrameRequestCommand =
                CommandSerializer.Deserialize<DesktopFrameRequestCommand>(messageReceived.Data);

            if (desktopFrameRequestCommand == null)
                return;

            ClientCoreRuntimeContext.Instance.ClientCorePreviewTargetClient.ProcessPreviewRequest(desktopFrameRequestCommand);
        }
    }
}
