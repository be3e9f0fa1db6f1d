/*
 * Decodes a UserRemoved notice, raises CommandReceived, and removes the user from the session
 * context.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Command.Core;

namespace Intel.Alrovel.Windows.Core.Command.Client.CommandReceiver
{
    class UserRemovedReceiver : BaseCommandReceiver
    {
        public override event EventHandler<CommandBase> CommandReceived;

        public override void ProcessCommand(Message messageReceived)
        {
            var commandName = "UserRemoved";

            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, "Processing " + commandName + " message received.");

            var userRemoved = CommandSerializer.Deserialize<UserRemoved>(messageReceived.Data);

            // An empty Guid is treated as no user, so such notices are dropped before both the
            // event and the removal.
            if (userRemoved == null || userRemoved.UserId == Guid.Empty)
                return;

            CommandReceived?.Invoke(commandName, userRemoved);

            // Removal happens after subscribers have run, so they can still find the user in the
            // session context.
            ClientCoreRuntimeContext.Instance.SessionContext.RemoveUser(userRemoved.UserId);
            var userRemovedCommand = new UserRemoved(CommandSerializer)
            {
                UserId = userRemoved.UserId
            };
        }
    }
}
