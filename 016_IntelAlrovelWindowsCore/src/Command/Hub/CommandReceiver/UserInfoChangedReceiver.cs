/*
 * Accepts a UserInfoChanged from a client and relays it after syncing the hub's copy. A change is
 * applied only when its UserInfo.Id equals the message SourceId, so users can update just their
 * own record. The stored user, not the received object, is broadcast back through the router.
 */
using System.Linq;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Hub;

namespace Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver
{
    class UserInfoChangedReceiver : BaseCommandReceiver
    {
        public override void ProcessCommand(Common.Command.Message messageReceived)
        {
            HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Trace, GetType().Name, $"Processing UserInfoChanged message received.");
            var response = CommandSerializer.Deserialize<UserInfoChanged>(messageReceived.Data);

            if (response?.UserInfo == null)
                return;

            // A change that describes another user is rejected without a log.
            if (response.UserInfo.Id != messageReceived.SourceId)
                return;

            //Session context does not contain the new content
            //We need to write manually the properties we want to sync between users
            UserInfo user = HubCoreRuntimeContext.Instance.SessionContext.Users.FirstOrDefault(x => x.Id == response.UserInfo.Id);
            if (user == null)
                return;

            // Only these three fields are taken from the incoming record; every other field keeps
            // the hub's value.
            user.Name = response.UserInfo.Name;
			user.Initials = response.UserInfo.Initials;
			user.Avatar = response.UserInfo.Avatar;

            HubCoreRuntimeContext.Instance.SessionContext.UpdateUser(user);

            UserInfoChanged cmd = new UserInfoChanged(CommandSerializer) { UserInfo = user };
            Message command = cmd.ToMessage();
            HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(command);
        }
    }
}
