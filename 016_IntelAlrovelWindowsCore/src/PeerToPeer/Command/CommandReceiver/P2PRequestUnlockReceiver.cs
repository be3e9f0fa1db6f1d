/*
 * Sets the shared session LockStatus to Unlocked on a RequestUnlock and announces the change with
 * a LockStatusResponse queued on the message router.
 */
using System.Diagnostics;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Windows.Core.Command;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Command.CommandReceiver
{
    /// <summary>
    /// Handles the Request Unlock command
    /// </summary>
    internal class P2PRequestUnlockReceiver : BaseCommandReceiver
    {
        /// <summary>
        /// Processes the command once received over the Command Manager
        /// </summary>
        /// <param name="messageReceived">Message containing command to be processed</param>
        public override void ProcessCommand(Message messageReceived)
        {
            PeerToPeerManager.Instance.LogManager.LogMessage(LogLevel.Trace, GetType().Name, "Processing RequestUnlock message received.");

            var requestUnlock = CommandSerializer.Deserialize<RequestUnlock>(messageReceived.Data);

            // A request while already Unlocked returns without a reply; any other status is
            // switched to Unlocked and announced, so repeated unlock requests produce only one
            // status message.
            if (PeerToPeerManager.Instance.SessionContext.LockStatus == LockStatus.Unlocked)
            {
                return;
            }

            PeerToPeerManager.Instance.SessionContext.LockStatus = LockStatus.Unlocked;

            var responseUnlock = new LockStatusResponse(CommandSerializer)
            {
                LockStatusId = LockStatus.Unlocked
            };

            var message = responseUnlock.ToMessage();
            // The status message gets no TargetId here, so it is not addressed to the requesting
            // peer in particular.
            PeerToPeerManager.Instance.MessageRouter.TryEnqueueMessage(message);
        }
    }
}
