/*
 * Handles a takeover-token response message: it deserializes the payload, passes the success flag
 * and token to the display manager held by the shared client runtime context, then notifies
 * subscribers.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Windows.Core.Command.Core;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;

namespace Intel.Alrovel.Windows.Core.Command.Client.CommandReceiver
{
    /// <summary>
    /// Applies the token before raising the event. A null response is ignored and neither step
    /// happens.
    /// </summary>
    class TakeOverTokenResponseReceiver : BaseCommandReceiver
    {
        public override event EventHandler<CommandBase> CommandReceived;

        public override void ProcessCommand(Message messageReceived)
        {
            var takeOverTokenResponse = CommandSerializer.Deserialize<TakeOverTokenResponse>(messageReceived.Data);
            if (takeOverTokenResponse == null)
            {
                return;
            }

            var commandName = "TakeOverTokenResponse";

            // Subscribers therefore see the display manager already updated when the event fires.
            ClientCoreRuntimeContext.Instance.DisplayManager.UpdateTakeOverToken(takeOverTokenResponse.Success, takeOverTokenResponse.Token);

            // The sender argument is the command name string, not this receiver; with no
            // subscribers, nothing is raised.
            CommandReceived?.Invoke(commandName, takeOverTokenResponse);
        }
    }
}
