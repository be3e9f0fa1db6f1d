/*
 * Applies a UserInfoChangeRequest to the sending user's entry in the session context, then queues
 * a UserInfoChanged message carrying the updated user.
 */
using System.Linq;
using System.Diagnostics;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Windows.Core.Command;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Command.CommandReceiver
{
    /// <summary>
    /// Handles the UserInfoChangeRequest command
    /// </summary>
    internal class P2PUserInfoChangeRequestReceiver : BaseCommandReceiver
    {
        /// <summary>
        /// Processes the specified command
        /// </summary>
        /// <param name="messageReceived">Message containing command to be processed</param>
        public override void ProcessCommand(Message messageReceived)
        {
            PeerToPeerManager.Instance.LogManager.LogMessage(LogLevel.Trace, GetType().Name, "Processing UserInfoChanged message received.");

            var commandUserInfoChangeRequest = CommandSerializer.Deserialize<UserInfoChangeRequest>(messageReceived.Data);

            // A null deserialization result, or a SourceId that matches no session user, ends
            // processing silently with no reply to the sender.
            if (commandUserInfoChangeRequest == null) return;

            // The user to change is found from the message SourceId, not from any id in the
            // request, so the change always applies to the sender's own entry.
            var userWithSenderId = PeerToPeerManager.Instance.SessionContext.Users.FirstOrDefault(x => x.Id == messageReceived.SourceId);

            if (userWithSenderId == null) return;

            // Name, Initials and Avatar are all overwritten with the request's values, including
            // null or empty ones, before UpdateUser is told of the change.
            userWithSenderId.Name = commandUserInfoChangeRequest.Name;
            userWithSenderId.Initials = commandUserInfoChangeRequest.Initials;
            userWithSenderId.Avatar = commandUserInfoChangeRequest.Avatar;

            ((ICoreSessionContext)PeerToPeerManager.Instance.SessionContext).UpdateUser(userWithSenderId);

            var userInfoChanged = new UserInfoChanged(CommandSerializer)
            {
                UserInfo = userWithSenderId
            };

            Message user = userInfoChanged.ToMessage();

            PeerToPeerManager.Instance.MessageRouter.TryEnqueueMessage(user);
        }
    }
}
