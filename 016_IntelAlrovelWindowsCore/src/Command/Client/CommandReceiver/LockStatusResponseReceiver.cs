/*
 * Decodes a lock-status response, raises CommandReceived, and then copies its status into the
 * session context.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Command.Core;

namespace Intel.Alrovel.Windows.Core.Command.Client.CommandReceiver
{
    class LockStatusResponseReceiver : BaseCommandReceiver
    {
        public override event EventHandler<CommandBase> CommandReceived;

        public override void ProcessCommand(Message messageReceived)
        {
            var commandName = "LockStatusResponse";

            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, "Processing " + commandName + " message received.");

            var lockStatusResponse = CommandSerializer.Deserialize<LockStatusResponse>(messageReceived.Data);
            // A null decode result stops processing before the event, so subscribers never receive
            // null.
            if (lockStatusResponse == null)
                return;

            CommandReceived?.Invoke(commandName, lockStatusResponse);

            // Writes only when the status differs, so a repeated response with the same status
            // leaves the session property untouched.
            if (ClientCoreRuntimeContext.Instance.SessionContext.LockStatus != lockStatusResponse.LockStatusId)
            {
                ClientCoreRuntimeContext.Instance.SessionContext.LockStatus = lockStatusResponse.LockStatusId;
            }
        }
    }
}
