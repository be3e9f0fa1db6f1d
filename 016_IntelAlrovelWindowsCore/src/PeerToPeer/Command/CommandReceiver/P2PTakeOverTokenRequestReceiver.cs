using System;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Windows.Core.Command;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Command.CommandReceiver
{
    /// <summary>
    /// Provide functionalities of command receiver for TakeOverTokenRequest command
    /// </summary>
    internal class P2PTakeOverTokenRequestReceiver : BaseCommandReceiver
    {
        /// <summary>
        /// Class constructor. It initializes a new instance of the P2PTakeOverTokenRequestReceiver class
        /// </summary>
        public P2PTakeOverTokenRequestReceiver() { }

        /// <summary>
        /// Occurs when a command was received
        /// </summary>
        public override event EventHandler<CommandBase> CommandReceived;

        /// <summary>
        /// Execute TakeOverTokenRequest command
        /// prepare and send response again to source Id
        /// </summary>
        /// <param name="messageReceived">Value required to send the response back</param>
        public override void ProcessCommand(Message messageReceived)
        {
            var request = CommandSerializer.Deserialize<TakeOverTokenRequest>(messageReceived.Data);
            var commandName = nameof(TakeOverTokenRequest);

            var response = new TakeOverTokenResponse(CommandSerializer);
            TakeOverToken takeOverToken;
            response.Success = PeerToPeerManager.Instance.GenerateTakeOverToken(out takeOverToken);
            response.Token = takeOverToken;

            var message = response.ToMessage();
            message.TargetId = messageReceived.SourceId;
            PeerToPeerManager.Instance.MessageRouter.TryEnqueueMessage(message);

            CommandReceived?.Invoke(commandName, request);
        }
    }
}
