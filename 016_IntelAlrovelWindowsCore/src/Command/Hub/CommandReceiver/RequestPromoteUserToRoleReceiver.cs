/*
 * Passes a request to give a target user a role to ModerationManager.PromoteUserToRole, together
 * with the sender's id. It copies the RoleResult's success flag and status into a
 * PromoteUserToRoleResponse.
 */
namespace Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver
{
    using Intel.Alrovel.Common.Command;
    using Intel.Alrovel.Common.Logging;
    using Intel.Alrovel.Windows.Core.Command.Core.Commands;
    using Intel.Alrovel.Windows.Core.Context.Hub;

    /// <summary>
    /// Defines how to receive RequestPromoteUserToRole commands.
    /// </summary>
    internal class RequestPromoteUserToRoleReceiver : BaseCommandReceiver
    {
        public override void ProcessCommand(Message messageReceived)
        {
            HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, "Processing RequestPromoteUserToRole message received.");

            var requestPromote = CommandSerializer.Deserialize<PromoteUserToRoleRequest>(messageReceived.Data);

            Moderation.RoleResult result = HubCoreRuntimeContext.Instance.ModerationManager.PromoteUserToRole(messageReceived.SourceId, requestPromote.TargetUser, requestPromote.TargetRole);

            var responsePromote = new PromoteUserToRoleResponse(CommandSerializer)
                {
                    Success = result.Success,
                    Status = result.Status,
                };
            // No TargetId is set on this response, unlike the self-promotion receiver, which
            // addresses the sender.
            var envelope = responsePromote.ToMessage();
            HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(envelope);
        }
    }
}
