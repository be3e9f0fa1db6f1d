/*
 * Handles a request that disconnects this client. It decodes the request, raises CommandReceived,
 * then picks a localized notification text from the reason and shows it as a toast. A message that
 * decodes to null is dropped without raising the event or notifying.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Notification;
using Intel.Alrovel.UiControls.Lang;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Command.Core;

namespace Intel.Alrovel.Windows.Core.Command.Client.CommandReceiver
{
    class DropUserRequestReceiver : BaseCommandReceiver
    {
        public override event EventHandler<Common.Command.CommandBase> CommandReceived;

        public override void ProcessCommand(Common.Command.Message messageReceived)
        {
            var commandName = "DropUserRequest";

            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, "Processing " + commandName + " message received.");

            var dropUserRequest = CommandSerializer.Deserialize<DropUserRequest>(messageReceived.Data);

            if (dropUserRequest == null)
                return;

            // Subscribers run before the toast is requested.
            CommandReceived?.Invoke(commandName, dropUserRequest);

            string contentMessage;

            // EndSession and ResetSession share the same text. Any other reason, including values
            // with no named case, falls to the networking-issue message.
            switch (dropUserRequest.ReasonId)
            {
                case DropUserRequestReason.DropUser:
                    contentMessage = StringResources.U4_LocalNotification_YouWereDiscconeectedByAnotherParticipant;
                    break;
                
                case DropUserRequestReason.EndSession:
                    contentMessage = StringResources.U4_LocalNotification_TheSessionHasEndedAndAllParticipantsHaveBeenDisconnected;
                    break;
                
                case DropUserRequestReason.ResetSession:
                    contentMessage = StringResources.U4_LocalNotification_TheSessionHasEndedAndAllParticipantsHaveBeenDisconnected;
                    break;
                
                default:
                    contentMessage = StringResources.U4_LocalNotification_YouWereDisconnectedDueToMetworkingIssues;
                    break;
            }

            ShowNotification(contentMessage);
        }

        /// <summary>
        /// Builds a toast with the fixed app-name title and the given body; the result of
        /// TryShowNotification is not inspected.
        /// </summary>
        private void ShowNotification(string body)
        {
            ClientCoreRuntimeContext.Instance.NotificationManager.TryShowNotification(new ToastRequest()
            {
                Title = StringResources.U4_LocalNotification_IntelAlrovelApp,
                Body = body
            });
        }
    }
}
