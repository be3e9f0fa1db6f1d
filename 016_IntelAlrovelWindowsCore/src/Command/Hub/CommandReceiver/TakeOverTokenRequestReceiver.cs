/*
 * Hands out a presentation take-over token on the hub. A sender not authorized for the
 * TakeOverPresentation feature gets an immediate response with Success false and no token, and the
 * method stops there. Otherwise the display manager generates a token, and its success flag and
 * token are returned to the sender. The CommandReceived event is then raised.
 */
using System;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Moderation;
using Intel.Alrovel.Common.Command;

namespace Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver
{
    class TakeOverTokenRequestReceiver : BaseCommandReceiver
    {
        public override event EventHandler<CommandBase> CommandReceived;
        public override void ProcessCommand(Common.Command.Message messageReceived)
        {
            TakeOverTokenRequest takeOverTokenRequest = CommandSerializer.Deserialize<TakeOverTokenRequest>(messageReceived.Data);
            TakeOverToken token = null;

            TakeOverTokenResponse takeOverTokenResponse = new TakeOverTokenResponse(CommandSerializer);

            if (!HubCoreRuntimeContext.Instance.ModerationManager.IsFeatureAuthorized(messageReceived.SourceId, Features.TakeOverPresentation))
            {
                takeOverTokenResponse.Success = false;
                takeOverTokenResponse.Token = null;
                Message locked = takeOverTokenResponse.ToMessage();
                locked.TargetId = messageReceived.SourceId;
                // The response is sent through MessageSender directly rather than queued on the
                // message router.
                HubCoreRuntimeContext.Instance.MessageSender.TrySendMessage(locked);
                return;
            }

            takeOverTokenResponse.Success = HubCoreRuntimeContext.Instance.DisplayManager.GenerateTakeOverToken(out token);
            takeOverTokenResponse.Token = token;
            Message unlocked = takeOverTokenResponse.ToMessage();
            unlocked.TargetId = messageReceived.SourceId;
            HubCoreRuntimeContext.Instance.MessageSender.TrySendMessage(unlocked);

            string className = nameof(Client.CommandReceiver.TakeOverTokenResponseReceiver);
            // Raised only on the authorized path and after the reply is sent, whether or not token
            // generation succeeded. The sender argument is a type name string, not this receiver.
            CommandReceived?.Invoke(className, takeOverTokenRequest);
        }
    }
}
