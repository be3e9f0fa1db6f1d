/*
 * Answers a SessionContextRequest with a snapshot of the shared session context, addressed back to
 * the sender. The Hubs and Users collections are assigned directly from the context, and lock
 * status, moderation mode and preview status are added as string key/value pairs.
 */
using System.Diagnostics;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Windows.Core.Command;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Command.CommandReceiver
{
    /// <summary>
    /// Handles the SessionContextRequest command
    /// </summary>
    internal class P2PSessionContextRequestReceiver : BaseCommandReceiver
    {
        /// <summary>
        /// Processes to the specificed command once it is received
        /// </summary>
        /// <param name="messageReceived">Message containing command to be processed</param>
        public override void ProcessCommand(Message messageReceived)
        {
            PeerToPeerManager.Instance.LogManager.LogMessage(LogLevel.Trace, GetType().Name, "Processing SessionContextRequest message received.");

            // The request body is deserialized only for its type; nothing from it shapes the
            // reply.
            var requestSessionContext = CommandSerializer.Deserialize<SessionContextRequest>(messageReceived.Data);

            var responseSessionContext = new SessionContextResponse(CommandSerializer)
            {
                // used only on App side
                // server side has this session context property null
                Hubs = PeerToPeerManager.Instance.SessionContext.Hubs,
                Users = PeerToPeerManager.Instance.SessionContext.Users,
            };

            // Each setting is sent as a pair of strings, the SessionKey enum name and the value's
            // ToString text, so a Locked status gives the pair "LockStatus", "Locked".
            var lockStatus = new KeyValuePair(SessionKey.LockStatus.ToString(), PeerToPeerManager.Instance.SessionContext.LockStatus.ToString());
            var moderationMode = new KeyValuePair(SessionKey.ModerationMode.ToString(), PeerToPeerManager.Instance.SessionContext.ModerationMode.ToString());
            // Preview status is not on the session context's own type, so the context is cast to
            // ICoreSessionContext; the cast throws InvalidCastException if the context does not
            // implement that interface.
            var previewStatus = new KeyValuePair(SessionKey.PreviewStatus.ToString(), ((ICoreSessionContext)PeerToPeerManager.Instance.SessionContext).SessionPreviewStatus.ToString());

            responseSessionContext.SessionKeys.Add(lockStatus);
            responseSessionContext.SessionKeys.Add(moderationMode);
            responseSessionContext.SessionKeys.Add(previewStatus);

            var responseMessage = responseSessionContext.ToMessage();
            responseMessage.TargetId = messageReceived.SourceId;
            PeerToPeerManager.Instance.MessageRouter.TryEnqueueMessage(responseMessage);
        }
    }
}
