using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;

namespace Intel.Alrovel.Windows.Core.Command.Client.CommandReceiver
{
    /// <summary>
    /// Command receiver, used to receive cores commands and events.
    /// </summary>
    internal class UserAddedReceiver : BaseCommandReceiver
    {
        /// <summary>
        /// Raised when the command has been received.
        /// </summary>
        public override event EventHandler<CommandBase> CommandReceived;

        /// <summary>
        /// Handle command or event
        /// </summary>
        /// <param name="messageReceived">Message received</param>
        public override void ProcessCommand(Common.Command.Message messageReceived)
        {
            // The name is passed both to the log and as the event sender, so subscribers receive
            // the string "UserAdded" rather than this receiver.
            var commandName = "UserAdded";
            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Info, GetType().Name, $"Processing {commandName} message received.");

            // Data may fail to deserialize into a usable command; the next line guards the result.
            var command = CommandSerializer.Deserialize<UserAdded>(messageReceived.Data);

            // A missing command or user info ends processing quietly: no event is raised and the
            // session is left unchanged.
            if (command?.UserInfo == null) return;

            // Subscribers are notified before the user is added, so during the event the session
            // does not yet contain the new user.
            CommandReceived?.Invoke(commandName, command);
            ClientCoreRuntimeContext.Instance.SessionContext.AddUser(command.UserInfo);
        }
    }
}
