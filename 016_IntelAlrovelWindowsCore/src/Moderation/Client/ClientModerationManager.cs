/*
 * Sends a client's request to become moderator to the core as a PromoteToModeratorRequest,
 * serialized with the runtime context's CommandSerializer and queued on its MessageRouter. The
 * request goes out only in the two moderated modes; under any other ModerationMode the call does
 * nothing.
 */
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Windows.Core.Moderation.Client
{
    public class ClientModerationManager : IClientModerationManager
    {
        /// <summary>
        /// Read from the singleton context on each use rather than cached.
        /// </summary>
        private ICommandSerializer CommandSerializer => ClientCoreRuntimeContext.Instance.CommandSerializer;

        public void RequestBecomeModerator(string email, string moderationToken)
        {
            var moderationMode = ClientCoreRuntimeContext.Instance.SessionContext.ModerationMode;
            switch (moderationMode)
            {
                case ModerationMode.AnyUserIsModerator:
                case ModerationMode.SpecialUserIsModerator:
                    var request = new PromoteToModeratorRequest(CommandSerializer);
                    request.Email = email;
                    request.ModerationToken = moderationToken;
                    SendCoreCommand(request);
                    break;
            }

        }

        private void SendCoreCommand(CommandBase command)
        {
            Message message = command.ToMessage();

            ClientCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(message);
        }
    }
}
