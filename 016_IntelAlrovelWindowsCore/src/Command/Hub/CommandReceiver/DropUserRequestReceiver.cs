/*
 * Handles a hub request either to drop one user or to end the whole session, once the sender
 * passes the DropUser feature check. The request's ReasonId picks the path. The drop path checks
 * the target id, finds the user in the session context, tells that client it is being dropped,
 * waits, then disconnects it and announces its removal. The end-session path needs the broadcast
 * id; it unlocks a locked session through the command manager, then sends each user an end-session
 * request and disconnects it. Results go back to the sender as a DropUserResponse addressed to
 * messageReceived.SourceId, and both paths show a toast on the hub display.
 */
namespace Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver
{
    using System;
    using System.Linq;
    using System.Threading;

    using Intel.Alrovel.Common.Command;
    using Intel.Alrovel.Common.Core;
    using Intel.Alrovel.Common.Logging;
    using Intel.Alrovel.UiControls.Lang;
    using Intel.Alrovel.Utilities.Extension;
    using Intel.Alrovel.Windows.Core.Command.Core.Commands;
    using Intel.Alrovel.Windows.Core.Context.Hub;

    /// <summary>
    /// Defines how to receive DropUserRequest commands.
    /// </summary>
    internal class DropUserRequestReceiver : BaseCommandReceiver
    {
        public override void ProcessCommand(Message messageReceived)
        {
            HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, "Processing DropUserRequest message received.");

            var requestDrop = CommandSerializer.Deserialize<DropUserRequest>(messageReceived.Data);

            // Authorization is checked against the sender's id, whatever the ReasonId. A refused
            // sender gets InternalError, the same status a failed disconnect produces below, so
            // the two cases look the same to the requester.
            if (!HubCoreRuntimeContext.Instance.ModerationManager.IsFeatureAuthorized(messageReceived.SourceId, Common.Moderation.Features.DropUser))
            {
                var responsePromote = new DropUserResponse(CommandSerializer)
                    {
                        StatusId = DropUserResponseStatus.InternalError
                    };
                var envelope = responsePromote.ToMessage();
                envelope.TargetId = messageReceived.SourceId;
                HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(envelope);
                return;
            }

            // DropUser and EndSession each go to their own method. ResetSession and unknown values
            // send no response to the sender; only unknown values are logged, at Info level.
            switch (requestDrop.ReasonId)
            {
                case DropUserRequestReason.DropUser:
                    {
                        HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, $"DropUserRequest.ReasonId equals {requestDrop.ReasonId}. " + "ProcessDropUserRequest.");
                        this.ProcessDropUserRequest(messageReceived, requestDrop);
                        break;
                    }

                case DropUserRequestReason.EndSession:
                    {
                        this.ProcessEndSessionRequest(messageReceived, requestDrop);
                        HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, $"DropUserRequest.ReasonId equals {requestDrop.ReasonId}. " + "ProcessEndSessionRequest.");
                        break;
                    }

                case DropUserRequestReason.ResetSession:
                    break;

                default:
                    {
                        HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Info, this.GetType().Name, $"Unknown ReasonId for DropUserRequest. ReasonId: {requestDrop.ReasonId}");
                        break;
                    }
            }
        }

        /// <summary>
        /// Processes the drop user request.
        /// </summary>
        /// <param name="messageReceived">
        /// The message received.
        /// </param>
        /// <param name="requestDrop">
        /// The request drop.
        /// </param>
        private void ProcessDropUserRequest(Message messageReceived, DropUserRequest requestDrop)
        {
            // This path drops exactly one user, so the broadcast id and Guid.Empty are both
            // refused with DropUserInvalidUserId before any lookup.
            if (requestDrop.UserId == MessageConstants.TargetBroadcastId || requestDrop.UserId == Guid.Empty)
            {
                var response = new DropUserResponse(CommandSerializer)
                    {
                        StatusId = DropUserResponseStatus.DropUserInvalidUserId
                    };
                var envelopeNegative = response.ToMessage();
                envelopeNegative.TargetId = messageReceived.SourceId;
                HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(envelopeNegative);
                return;
            }

            // The lookup uses only the session context's user list. FirstOrDefault returns null
            // when no user has the id, and the next check turns that into UserIdNotFound.
            UserInfo user = HubCoreRuntimeContext.Instance.SessionContext.Users.FirstOrDefault(x => x.Id == requestDrop.UserId);

            if (user == null)
            {
                var response = new DropUserResponse(CommandSerializer)
                    {
                        StatusId = DropUserResponseStatus.UserIdNotFound
                    };
                var envelopeNegative = response.ToMessage();
                envelopeNegative.TargetId = messageReceived.SourceId;
                HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(envelopeNegative);
                return;
            }

            // The drop request is re-sent to the target user's own client with its own id, so that
            // client hears of the drop before the server side cuts the connection.
            var requestUserDrop = new DropUserRequest(CommandSerializer)
                {
                    ReasonId = DropUserRequestReason.DropUser, UserId = user.Id
                };
            Message requestUserDropMessage = requestUserDrop.ToMessage();
            requestUserDropMessage.TargetId = user.Id;
            HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(requestUserDropMessage);

            // Add a delay between sending the drop request to the client and forcing the drop on the server side
            // to give the client time to process the request and have proper drop handling.
            Thread.Sleep(1000);

            // DisconnectUser's boolean picks the status: true gives Success and false gives
            // InternalError.
            bool disconnectUser = HubCoreRuntimeContext.Instance.ConnectionManager.DisconnectUser(user.Id);
            DropUserResponse result;
            if (disconnectUser)
            {
                result = new DropUserResponse(CommandSerializer)
                    {
                        StatusId = DropUserResponseStatus.Success
                    };
            }
            else
            {
                result = new DropUserResponse(CommandSerializer)
                    {
                        StatusId = DropUserResponseStatus.InternalError
                    };
            }

            // Despite its name, this envelope carries whichever status was chosen above. The toast
            // after it is shown in both cases.
            var envelopeOnSuccess = result.ToMessage();
            envelopeOnSuccess.TargetId = messageReceived.SourceId;
            HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(envelopeOnSuccess);
            HubCoreRuntimeContext.Instance.DisplayManager.TryShowToastMessage(StringResources.U4_ToastMessage_AUserHasBeenDisconnectedByAnotherUser, HubCoreRuntimeContext.Instance.DisplayManager.ToastMessageMaxVisibilityTime);
            // UserRemoved is sent only after a successful disconnect. Unlike the responses above,
            // no TargetId is set on its message.
            if (result.StatusId == DropUserResponseStatus.Success)
            {
                var userRemovedMsg = new UserRemoved(CommandSerializer) { UserId = user.Id };
                Message envelopeToAllUsers = userRemovedMsg.ToMessage();
                HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(envelopeToAllUsers);
            }
        }

        /// <summary>
        /// Processes the end session request.
        /// </summary>
        /// <param name="messageReceived">
        /// The message received.
        /// </param>
        /// <param name="requestDrop">
        /// The request drop.
        /// </param>
        private void ProcessEndSessionRequest(Message messageReceived, DropUserRequest requestDrop)
        {
            // Ending the session is signalled by the broadcast id as UserId. Any other id is
            // refused with EndSessionInvalidUserId, and nothing is unlocked or disconnected.
            if (requestDrop.UserId != (MessageConstants.TargetBroadcastId))
            {
                var response = new DropUserResponse(CommandSerializer)
                    {
                        StatusId = DropUserResponseStatus.EndSessionInvalidUserId
                    };
                var envelopeNegative = response.ToMessage();
                envelopeNegative.TargetId = messageReceived.SourceId;
                HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(envelopeNegative);
                return;
            }

            // The sender's name is read before the loop below, which may remove the sender from
            // Users. If the sender is not in the list, the name is empty and the toast falls back
            // to the generic title.
            UserInfo userInfo = HubCoreRuntimeContext.Instance.SessionContext.Users.FirstOrDefault(x => x.Id == messageReceived.SourceId);
            string userName = userInfo != null ? userInfo.Name : string.Empty;

            // Check if session is locked and unlock, if so. Since at this point the user trying to end the session is a Mod, 
            // the unlock will always be ok.
            if (HubCoreRuntimeContext.Instance.SessionContext.LockStatus == Common.Context.LockStatus.Locked)
            {
                // The unlock is built locally and fed straight into
                // CommandManager.MessageReceived, addressed to the localhost core module with
                // empty Data, instead of going out through the router. It runs before users are
                // disconnected.
                var unlockRequestMessage = new RequestUnlock(CommandSerializer).ToMessage();
                unlockRequestMessage.TargetId = MessageConstants.TargetLocalhostId;
                unlockRequestMessage.TargetModuleId = MessageConstants.CoreId;
                unlockRequestMessage.Data = new byte[0];
                HubCoreRuntimeContext.Instance.CommandManager.MessageReceived(unlockRequestMessage);
            }

            // The loop runs over a copy of the users taken under lock, so calling Users.Remove
            // inside it does not change the collection being enumerated.
            foreach (var user in HubCoreRuntimeContext.Instance.SessionContext.Users.CloneCollectionWithLock())
            {
                var requestEndSession = new DropUserRequest(CommandSerializer)
                    {
                        ReasonId = DropUserRequestReason.EndSession, UserId = user.Id
                    };
                Message sessionEndMessage = requestEndSession.ToMessage();
                sessionEndMessage.TargetId = user.Id;
                HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(sessionEndMessage);

                // Unlike the single-drop path, there is no delay between sending the end-session
                // request and disconnecting. A failed disconnect does not stop the loop; that user
                // is simply removed from the session context.
                bool disconnectUser = HubCoreRuntimeContext.Instance.ConnectionManager.DisconnectUser(user.Id);
                if (!disconnectUser)
                {
                    // users might not yet be connected Connection Manager list, try removing it from Session Context
                    HubCoreRuntimeContext.Instance.SessionContext.Users.Remove(user);
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warning, GetType().Name, "At ProcessEndSessionRequest, User was remove from session context, it is not longer connected since Connection manager did not find it");
                }
            }

            // Success is reported once the loop ends, whatever the individual disconnects
            // returned.
            var resp = new DropUserResponse(CommandSerializer) { StatusId = DropUserResponseStatus.Success };
            Message envelopeEndSessionOk = resp.ToMessage();
            envelopeEndSessionOk.TargetId = messageReceived.SourceId;
            HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(envelopeEndSessionOk);
            // For example, if the sender's name is found, the termination message is formatted
            // with that name. If the name is empty or whitespace, the generic "session has ended"
            // title is shown instead.
            userName = string.IsNullOrWhiteSpace(userName) ? StringResources.U4_DropUser_TheSessionHasEndedTitle : string.Format(StringResources.U4_ToastMessage_TheSessionHasBeenTerminatedBy, userName);
            HubCoreRuntimeContext.Instance.DisplayManager.TryShowToastMessage(userName, HubCoreRuntimeContext.Instance.DisplayManager.ToastMessageMaxVisibilityTime);
        }
    }
}
