/*
 * Works like the start request receiver: it deserializes the stop request and passes it, with the
 * original message, to HubCorePreviewManager.ProcessStopPresentRequestCommand, with no checks
 * here.
 */
namespace Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver
{
    using Intel.Alrovel.Common.Command;
    using Intel.Alrovel.Common.Logging;
    using Intel.Alrovel.Utilities.Extension;
    using Intel.Alrovel.Windows.Core.Command.Core.Commands;
    using Intel.Alrovel.Windows.Core.Context.Hub;

    /// <summary>
    /// Defines how to receive StopDesktopSharingRequest commands.
    /// </summary>
    public class StopDesktopSharingRequestCommandReceiver : BaseCommandReceiver
    {
        public override void ProcessCommand(Message messageReceived)
        {
            var messageStopPresentRequest = CommandSerializer.Deserialize<StopDesktopSharingRequestCommand>(messageReceived.Data);

            HubCoreRuntimeContext.Instance.HubCorePreviewManager.ProcessStopPresentRequestCommand(messageReceived, messageStopPresentRequest);
        }
    }
}
