/*
 * Decodes a heartbeat response, raises CommandReceived with it, and passes the same object to the
 * connection manager to refresh the network indicator; null results are dropped.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Command.Core;

namespace Intel.Alrovel.Windows.Core.Command.Client.CommandReceiver
{
    class HeartBeatCommandResponseReceiver : BaseCommandReceiver
    {
        public override event EventHandler<CommandBase> CommandReceived;

        public override void ProcessCommand(Message messageReceived)
        {
            var heartBeatResponse = CommandSerializer.Deserialize<HeartBeatResponse>(messageReceived.Data);
            if (heartBeatResponse == null)
                return;

            // Unlike most receivers here, no Debug line is logged before decoding.
            CommandReceived?.Invoke("HeartBeatResponse", heartBeatResponse);

            ClientCoreRuntimeContext.Instance.ConnectionManager.UpdateNetworkIndicator(heartBeatResponse);
        }
    }
}
