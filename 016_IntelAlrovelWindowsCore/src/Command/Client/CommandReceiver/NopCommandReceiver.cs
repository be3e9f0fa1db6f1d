/*
 * Deserializes a NopCommand and raises this receiver's CommandReceived event with it, using the
 * string "NopCommand" as the sender. A null result is dropped without raising the event.
 */
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;
using System;
using Message = Intel.Alrovel.Common.Command.Message;

namespace Intel.Alrovel.Windows.Core.Command.Client.CommandReceiver
{
    class NopCommandReceiver : BaseCommandReceiver
    {
        /// <summary>
        /// Raised once for each successfully deserialized NopCommand.
        /// </summary>
        public override event EventHandler<CommandBase> CommandReceived;

        public override void ProcessCommand(Message messageReceived)
        {
            string sender = nameof(NopCommand);
            var nopCommand = CommandSerializer.Deserialize<NopCommand>(messageReceived.Data);

            if (nopCommand == null)
                return;

            CommandReceived?.Invoke(sender,nopCommand);
        }

    }

}
