using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Windows.Core.Command;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Command.CommandReceiver
{
    /// <summary>
    /// Provides functionality for the P2PHeartBeatCommandRequest to be received
    /// </summary>
    internal class P2PHeartBeatCommandRequestReceiver : BaseCommandReceiver
    {
        /// <summary>
        /// Processes the HeartBeat command
        /// </summary>
        /// <param name="messageReceived">HeartBeat command to process</param>
        public override void ProcessCommand(Message messageReceived)
        {
            var heartBeatRequest = CommandSerializer.Deserialize<HeartBeatRequest>(messageReceived.Data);

            var heartBeatResponse = new HeartBeatResponse(CommandSerializer)
            {
                TimestampUtc = heartBeatRequest.TimestampUtc
            };

            var message = heartBeatResponse.ToMessage();
            message.TargetId = messageReceived.SourceId;
            PeerToPeerManager.Instance.MessageRouter.TryEnqueueMessage(message);
        }
    }
}
