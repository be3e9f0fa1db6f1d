/*
 * Holds two receivers with the same shape. Each logs, decodes its response type, drops a null
 * result and raises CommandReceived with the command name as sender. Neither one changes client
 * state; any effect of a promotion comes from subscribers to the event.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Command.Core;

namespace Intel.Alrovel.Windows.Core.Command.Client.CommandReceiver
{
    /// <summary>
    /// Decodes PromoteToModeratorResponse, but uses PromoteMeToModeratorResponse as its log and
    /// sender name, matching the identifier it is registered under.
    /// </summary>
    class PromoteToModeratorResponseReceiver : BaseCommandReceiver
    {
        public override event EventHandler<CommandBase> CommandReceived;

        public override void ProcessCommand(Message messageReceived)
        {
            var commandName = "PromoteMeToModeratorResponse";

            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, "Processing " + commandName + " message received.");

            var promoteToModeratorResponse = CommandSerializer.Deserialize<PromoteToModeratorResponse>(messageReceived.Data);
            if (promoteToModeratorResponse == null)
                return;

            CommandReceived?.Invoke(commandName, promoteToModeratorResponse);            
        }
    }

    /// <summary>
    /// Same flow as above, for PromoteUserToRoleResponse, with the command name also used as
    /// sender.
    /// </summary>
    class PromoteUserToRoleResponseReceiver : BaseCommandReceiver
    {
        public override event EventHandler<CommandBase> CommandReceived;

        public override void ProcessCommand(Message messageReceived)
        {
            var commandName = "PromoteUserToRoleResponse";

            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, "Processing " + commandName + " message received.");

            var promoteUserToRoleResponse = CommandSerializer.Deserialize<PromoteUserToRoleResponse>(messageReceived.Data);
            if (promoteUserToRoleResponse == null)
                return;

            CommandReceived?.Invoke(commandName, promoteUserToRoleResponse);            
        }
    }
}
