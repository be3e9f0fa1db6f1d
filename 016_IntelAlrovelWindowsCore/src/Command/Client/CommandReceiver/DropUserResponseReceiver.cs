/*
 * Processes the answer to a drop-user or end-session request by decoding it, raising
 * CommandReceived and logging the outcome. Only the log level and text depend on the status; no
 * client state is changed here. A null decode result is dropped before the event.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Command.Core;

namespace Intel.Alrovel.Windows.Core.Command.Client.CommandReceiver
{
    class DropUserResponseReceiver : BaseCommandReceiver
    {
        public override event EventHandler<CommandBase> CommandReceived;

        public override void ProcessCommand(Message messageReceived)
        {
            var commandName = "DropUserResponse";

            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, "Processing " + commandName + " message received.");

            var dropUserResponse = CommandSerializer.Deserialize<DropUserResponse>(messageReceived.Data);

            if (dropUserResponse == null)
                return;

            // The event is raised for every decoded response, whatever its status, and before the
            // status is logged.
            CommandReceived?.Invoke(commandName, dropUserResponse);

            // Success logs at Debug, the two invalid-id cases and UserIdNotFound log at Warn, and
            // InternalError logs at Error. A status outside these five cases matches nothing and
            // produces no log line.
            switch (dropUserResponse.StatusId)
            {
                case DropUserResponseStatus.Success:
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, $"Your request to remove a user was successful. StatusId: {dropUserResponse.StatusId}");
                    break;

                case DropUserResponseStatus.DropUserInvalidUserId:
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warn, GetType().Name, $"Your request to remove a user has an invalid UserId. StatusId: {dropUserResponse.StatusId}");
                    break;

                case DropUserResponseStatus.EndSessionInvalidUserId:
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warn, GetType().Name, $"Your request to End Session has an invalid UserId. StatusId: {dropUserResponse.StatusId}");
                    break;

                case DropUserResponseStatus.InternalError:
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, GetType().Name, $"The hub is not able to receive drop (user or session) requests. StatusId: {dropUserResponse.StatusId}");
                    break;

                case DropUserResponseStatus.UserIdNotFound:
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warn, GetType().Name, $"The user you are trying to drop was not found by the Hub. StatusId: {dropUserResponse.StatusId}");
                    break;
            }
        }
    }
}
