/*
 * Lets a user ask to become a moderator by giving a moderation token and an email.
 * ModerationManager.PromoteMeToModerator makes the decision, always for the sender's own id. Its
 * RoleResult success flag and status are copied into a PromoteToModeratorResponse sent only to the
 * sender.
 */
namespace Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver
{
    using System;
    using System.Linq;

    using Intel.Alrovel.Common.Command;
    using Intel.Alrovel.Common.Core;
    using Intel.Alrovel.Common.Logging;
    using Intel.Alrovel.Windows.Core.Command.Core.Commands;
    using Intel.Alrovel.Windows.Core.Context.Hub;
    using Intel.Alrovel.Windows.Core.Moderation;

    /// <summary>
    /// Defines how to receive RequestPromoteMeToModerator commands.
    /// </summary>
    internal class RequestPromoteMeToModeratorReceiver : BaseCommandReceiver
    {
        public override void ProcessCommand(Message messageReceived)
        {
            HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, "Processing RequestPromoteMeToModerator message received.");

            var requestPromoteModerator = CommandSerializer.Deserialize<PromoteToModeratorRequest>(messageReceived.Data);
            var source = this.FindUser(messageReceived.SourceId);

            // The user being promoted is always messageReceived.SourceId, so this request cannot
            // name a different user.
            RoleResult result = HubCoreRuntimeContext.Instance.ModerationManager.PromoteMeToModerator(messageReceived.SourceId, requestPromoteModerator.ModerationToken, requestPromoteModerator.Email, out var userPromoted);

            var responsePromote = new PromoteToModeratorResponse(CommandSerializer)
                {
                    Success = result.Success,
                    Status = result.Status,
                };
            var envelope = responsePromote.ToMessage();
            envelope.TargetId = messageReceived.SourceId;
            HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(envelope);
        }

        /// <summary>
        /// Finds a user in the Data model.
        /// </summary>
        /// <param name="sourceId">
        /// The User Id to find.
        /// </param>
        /// <returns>
        /// User instance.
        /// </returns>
        private UserInfo FindUser(Guid sourceId)
        {
            // The search runs while holding a lock on the Users collection object itself. It
            // returns null when no user has the given id.
            lock (HubCoreRuntimeContext.Instance.SessionContext.Users)
            {
                return HubCoreRuntimeContext.Instance.SessionContext.Users.FirstOrDefault(userInfo => userInfo.Id.Equals(sourceId));
            }
        }
    }
}
