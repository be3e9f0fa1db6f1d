/*
 * Decodes a UserInfoChanged notice and, when it carries user info, raises CommandReceived and then
 * updates that user in the session context.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Command.Core;

namespace Intel.Alrovel.Windows.Core.Command.Client.CommandReceiver
{
    class UserInfoChangedReceiver : BaseCommandReceiver
    {
        public override event EventHandler<CommandBase> CommandReceived;

        public override void ProcessCommand(Message messageReceived)
        {
            var commandName = "UserInfoChanged";

            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, "Processing " + commandName + " message received.");

            var userInfoChanged = CommandSerializer.Deserialize<UserInfoChanged>(messageReceived.Data);
            // The null-conditional check drops both a null notice and one without UserInfo, so
            // UpdateUser never receives null from here.
            if (userInfoChanged?.UserInfo == null)
                return;

            CommandReceived?.Invoke(commandName, userInfoChanged);

            ClientCoreRuntimeContext.Instance.SessionContext.UpdateUser(userInfoChanged.UserInfo);
        }
    }
}
