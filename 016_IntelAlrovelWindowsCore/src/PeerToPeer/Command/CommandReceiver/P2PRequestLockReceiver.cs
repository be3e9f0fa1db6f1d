/*
 * Sets the shared session LockStatus to Locked on a RequestLock and announces the new status with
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
    /// Handles the Request Lock command
    /// </summary>
    internal class P2PRequestLockReceiver : BaseCommandReceiver
    {
        /// <summary>
        /// Processes the command once received over the Command Manager
        /// </summary>
        /// <param name="messageReceived">Message containing command to be processed</param>
        public override void ProcessCommand(Message messageReceived)
        {
            PeerToPeerManager.Instance.LogManager.LogMessage(LogLevel.Trace, GetType().Name, "Processing RequestLock message received.");

            var requestLock = CommandSerializer.Deserialize<RequestLock>(messageReceived.Data);

            // A request while already Locked is ignored with no reply, so repeated lock requests
            // announce the change only once.
            if (PeerToPeerManager.Instance.SessionContext.LockStatus == LockStatus.Locked)
            {
                return;
            }

            PeerToPeerManager.Instance.SessionContext.LockStatus = LockStatus.Locked;

            var responseLock = new LockStatusResponse(CommandSerializer)
            {
                LockStatusId = LockStatus.Locked
            };

            Message message = responseLock.ToMessage();
            // No TargetId is set on this status message, unlike replies meant for a single
            // requester; it is not addressed to the peer that asked for the lock.
            PeerToPeerManager.Instance.MessageRouter.TryEnqueueMessage(message);
        }
    }
}
