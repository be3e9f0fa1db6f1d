/*
 * Applies a user's own profile change on the hub and announces it. The user record is chosen by
 * the message SourceId, so a request can only alter its sender's entry. Name, Initials and Avatar
 * are copied in, the session context is updated, and a UserInfoChanged carrying the updated record
 * is queued on the router.
 */
using System.Linq;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Hub;

namespace Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver
{
    class UserInfoChangeRequestReceiver : BaseCommandReceiver
    {
        public override void ProcessCommand(Common.Command.Message messageReceived)
        {
            HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Trace, GetType().Name, $"Processing UserInfoChanged message received.");
            var command = CommandSerializer.Deserialize<UserInfoChangeRequest>(messageReceived.Data);
            // A request that fails to deserialize, or that comes from an unknown sender, is
            // dropped with no reply and no log.
            if (command == null)
                return;

            UserInfo userInfo = HubCoreRuntimeContext.Instance.SessionContext.Users.FirstOrDefault(x => x.Id == messageReceived.SourceId);
            if (userInfo == null)
                return;

            userInfo.Name = command.Name;
            userInfo.Initials = command.Initials;
			userInfo.Avatar = command.Avatar;

            HubCoreRuntimeContext.Instance.SessionContext.UpdateUser(userInfo);

            UserInfoChanged cmd = new UserInfoChanged(CommandSerializer) { UserInfo = userInfo };
            Message response = cmd.ToMessage();
            HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(response);
        }
    }
}
