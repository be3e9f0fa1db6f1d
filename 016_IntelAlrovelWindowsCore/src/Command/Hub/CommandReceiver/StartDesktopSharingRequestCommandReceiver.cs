/*
 * Deserializes a start-desktop-sharing request and passes the original message and the parsed
 * command to HubCorePreviewManager.ProcessStartPresentRequestCommand. All further handling happens
 * there; nothing is checked in this receiver.
 */
namespace Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver
{
    using Intel.Alrovel.Common.Command;
    using Intel.Alrovel.Windows.Core.Command.Core.Commands;
    using Intel.Alrovel.Windows.Core.Context.Hub;

    /// <summary>
    ///     Defines how to receive StartDesktopSharingRequestCommand commands.
    /// </summary>
    public class StartDesktopSharingRequestCommandReceiver : BaseCommandReceiver
    {
        public override void ProcessCommand(Message messageReceived)
        {
            var messageStartPresentRequest = CommandSerializer.Deserialize<StartDesktopSharingRequestCommand>(messageReceived.Data);

            HubCoreRuntimeContext.Instance.HubCorePreviewManager.ProcessStartPresentRequestCommand(messageReceived, messageStartPresentRequest);
        }
    }
}
