/*
 * Relays a client's answer to a desktop-sharing request back to the user who asked for it. The
 * response is forwarded only when its TargetUserId equals the message's real SourceId, so a client
 * can answer only for itself. Matching target and requester ids are logged as an error but still
 * forwarded.
 */
namespace Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver
{
    using Intel.Alrovel.Common.Command;
    using Intel.Alrovel.Common.Logging;
    using Intel.Alrovel.Windows.Core.Command.Core.Commands;
    using Intel.Alrovel.Windows.Core.Context.Hub;

    /// <summary>
    /// Defines how to receive StartDesktopSharingResponseCommand commands.
    /// </summary>
    public class StartDesktopSharingResponseCommandReceiver : BaseCommandReceiver
    {
        public override void ProcessCommand(Message messageReceived)
        {
            var response = CommandSerializer.Deserialize<StartDesktopSharingResponseCommand>(messageReceived.Data);

            if (response.TargetUserId != messageReceived.SourceId)
            {
                HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, GetType().Name, $"At ProcessCommand, the {nameof(response.TargetUserId)} value: {response.TargetUserId} does not match the message source: {messageReceived.SourceId}. Message will not be forwarded.");
                return;
            }

            if (response.TargetUserId == response.RequesterUserId)
            {
                HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, GetType().Name, $"At ProcessCommand, the {nameof(response.TargetUserId)} and {nameof(response.RequesterUserId)} are the same, value: {response.TargetUserId}" + $" Expected: The Id's have to be different." + System.Environment.NewLine + "Hub will still forward message to Moderator (requester of command) .");
            }

            HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, $"At ProcessCommand, received {response}.");

            // The received message object itself is re-addressed to the requester and re-queued,
            // with its Data unchanged.
            messageReceived.TargetId = response.RequesterUserId;
            HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(messageReceived);
        }
    }
}
