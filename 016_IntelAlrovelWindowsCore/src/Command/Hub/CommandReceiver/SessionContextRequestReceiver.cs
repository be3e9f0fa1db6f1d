/*
 * Answers a session context request with a snapshot of the hub's session: its hubs, its users and
 * three session settings. The settings travel as string key/value pairs, built from SessionKey
 * names and the current values' ToString text. The reply is queued on the message router and
 * addressed only to the sender.
 */
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Hub;

namespace Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver
{
    class SessionContextRequestReceiver : BaseCommandReceiver
    {
        public override void ProcessCommand(Common.Command.Message messageReceived)
        {
            HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Trace, GetType().Name, $"Processing SessionContextRequest message received.");
            var response = CommandSerializer.Deserialize<SessionContextRequest>(messageReceived.Data);

            SessionContextResponse cmd = new SessionContextResponse(CommandSerializer)
            {Hubs = HubCoreRuntimeContext.Instance.SessionContext.Hubs, Users = HubCoreRuntimeContext.Instance.SessionContext.Users };
            // Each value is stored as text, so a receiver has to parse LockStatus, ModerationMode
            // and SessionPreviewStatus back from their string form.
            KeyValuePair lockKey = new KeyValuePair(SessionKey.Locked.ToString(),HubCoreRuntimeContext.Instance.SessionContext.LockStatus.ToString());
            KeyValuePair moderationModeKey = new KeyValuePair(SessionKey.Moderation.ToString(), HubCoreRuntimeContext.Instance.SessionContext.ModerationMode.ToString());
            KeyValuePair sessionPreviewStatusKey = new KeyValuePair(SessionKey.SessionPreviewStatus.ToString(), HubCoreRuntimeContext.Instance.SessionContext.SessionPreviewStatus.ToString());
            cmd.SessionKeys.Add(lockKey);
            cmd.SessionKeys.Add(moderationModeKey);
            cmd.SessionKeys.Add(sessionPreviewStatusKey);
            Message command = cmd.ToMessage();
            // This overrides whatever target ToMessage set, so the reply goes back to the
            // requesting endpoint.
            command.TargetId = messageReceived.SourceId;

            HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(command);
        }
    }
}
