/*
 * Reacts to an incoming DropUserRequest on the peer-to-peer side by decoding it and branching on
 * its reason: dropping one user, ending the session for all users, or ignoring a reset. Each
 * handled branch works through PeerToPeerManager.Instance: it reads users from its SessionContext,
 * queues outgoing messages on its MessageRouter and closes links through its ConnectionManager.
 * Replies go back to the SourceId of the incoming message as a DropUserResponse carrying a status.
 * For a single drop, the notice to the user is queued before the connection is closed, with a
 * pause in between so it can go out first.
 */
using System;
using System.Linq;
using System.Threading;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Windows.Core.Command;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Command.CommandReceiver
{
    /// <summary>
    /// Handles Drop User Request
    /// </summary>
    internal class P2PDropUserRequestReceiver : BaseCommandReceiver
    {
        /// <summary>
        /// Handles the Drop User Request from receiver command manager
        /// </summary>
        /// <param name="messageReceived">Drop User Request</param>
        public override void ProcessCommand(Message messageReceived)
        {
            PeerToPeerManager.Instance.LogManager.LogMessage(LogLevel.Trace, GetType().Name, "Processing DropUserRequest message received.");

            var requestDrop = CommandSerializer.Deserialize<DropUserRequest>(messageReceived.Data);

            // Only DropUser and EndSession produce a reply. ResetSession and unknown reasons
            // return without sending any response to the requester, and an unknown reason only
            // logs a warning.
            switch (requestDrop.ReasonId)
            {
                case DropUserRequestReason.DropUser:
                    PeerToPeerManager.Instance.LogManager.LogMessage(LogLevel.Trace, GetType().Name, $"DropUserRequest.ReasonId equals {requestDrop.ReasonId}. " +
                        $"ProcessDropUserRequest.");
                    ProcessDropUserRequest(messageReceived, requestDrop);
                    break;
                case DropUserRequestReason.EndSession:                   
                    ProcessEndSessionRequest(messageReceived, requestDrop);
                    PeerToPeerManager.Instance.LogManager.LogMessage(LogLevel.Trace, GetType().Name, $"DropUserRequest.ReasonId equals {requestDrop.ReasonId}. " +
                        $"ProcessEndSessionRequest.");
                    break;
                case DropUserRequestReason.ResetSession:
                    break;
                default:
                    PeerToPeerManager.Instance.LogManager.LogMessage(LogLevel.Warning, GetType().Name, $"Unknown ReasonId for DropUserRequest. ReasonId: {requestDrop.ReasonId}");
                    break;
            }
        }

        /// <summary>
        /// Process the DropUserRequest Message type
        /// </summary>
        /// <param name="requestDrop">Drop User Request</param>
        /// <param name="messageReceived">Message containing Drop User Request</param>
        private void ProcessDropUserRequest(Message messageReceived, DropUserRequest requestDrop)
        {
            DropUserResponse responseDrop;
            Message response;

            // A drop targets exactly one user, so the broadcast id and an empty Guid are both
            // refused before any lookup. For example, UserId equal to Guid.Empty is answered with
            // DropUserInvalidUserId.
            if(requestDrop.UserId == MessageConstants.TargetBroadcastId || requestDrop.UserId == Guid.Empty)
            {
                responseDrop = new DropUserResponse(CommandSerializer)
                {
                    StatusId = DropUserResponseStatus.DropUserInvalidUserId
                };

                response = responseDrop.ToMessage();
                response.TargetId = messageReceived.SourceId;
                PeerToPeerManager.Instance.MessageRouter.TryEnqueueMessage(response);
            }
            else
            {
                // The lookup matches on Id over the session's user list. The first match wins, and
                // no match yields null, which is answered with UserIdNotFound.
                var targetUser = PeerToPeerManager.Instance.SessionContext.Users.FirstOrDefault(x => x.Id == requestDrop.UserId);

                if (targetUser == null)
                {
                    responseDrop = new DropUserResponse(CommandSerializer)
                    {
                        StatusId = DropUserResponseStatus.UserIdNotFound
                    };

                    response = responseDrop.ToMessage();
                    response.TargetId = messageReceived.SourceId;
                    PeerToPeerManager.Instance.MessageRouter.TryEnqueueMessage(response);
                }
                else
                {
                    // The dropped user is told first with its own DropUserRequest of reason
                    // DropUser, addressed to that user's id rather than to the requester.
                    var requestDropUser = new DropUserRequest(CommandSerializer)
                    {
                        ReasonId = DropUserRequestReason.DropUser,
                        UserId = targetUser.Id
                    };

                    var messageDropUser = requestDropUser.ToMessage();
                    messageDropUser.TargetId = targetUser.Id;
                    PeerToPeerManager.Instance.MessageRouter.TryEnqueueMessage(messageDropUser);

                    //Allow messages to be sent
                    Thread.Sleep(1000);

                    // TryEnqueueMessage only queues, so the one-second pause before this call
                    // blocks this thread to give the router time to deliver the notice before the
                    // link is closed. The boolean from DisconnectUser picks Success or
                    // InternalError.
                    if (PeerToPeerManager.Instance.ConnectionManager.DisconnectUser(targetUser.Id))
                    {
                        responseDrop = new DropUserResponse(CommandSerializer)
                        {
                            StatusId = DropUserResponseStatus.Success
                        };
                    }
                    else
                    {
                        responseDrop = new DropUserResponse(CommandSerializer)
                        {
                            StatusId = DropUserResponseStatus.InternalError
                        };
                    }

                    // The requester receives the outcome whichever way the disconnect went.
                    response = responseDrop.ToMessage();
                    response.TargetId = messageReceived.SourceId;
                    PeerToPeerManager.Instance.MessageRouter.TryEnqueueMessage(response);

                    // A UserRemoved notice is queued only after a successful disconnect. No
                    // TargetId is assigned to it here, so it keeps whatever target the message has
                    // by default.
                    if(responseDrop.StatusId == DropUserResponseStatus.Success)
                    {
                        var userRemoved = new UserRemoved(CommandSerializer)
                        {
                            UserId = targetUser.Id
                        };
                        var userRemovedMessage = userRemoved.ToMessage();

                        PeerToPeerManager.Instance.MessageRouter.TryEnqueueMessage(userRemovedMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Process the DropUserRequest Message type for ending the session
        /// </summary>
        /// <param name="requestDrop">Drop User Request</param>
        /// <param name="messageReceived">Message containing Drop User Request</param>
        private void ProcessEndSessionRequest(Message messageReceived, DropUserRequest requestDrop)
        {
            DropUserResponse responseDrop;
            Message response;

            // Ending a session applies to everyone, so the rule is the reverse of a single drop:
            // only the broadcast id is accepted. Anything else, including Guid.Empty, gets
            // EndSessionInvalidUserId.
            if(requestDrop.UserId != MessageConstants.TargetBroadcastId)
            {
                responseDrop = new DropUserResponse(CommandSerializer)
                {
                    StatusId = DropUserResponseStatus.EndSessionInvalidUserId
                };

                response = responseDrop.ToMessage();
                response.TargetId = messageReceived.SourceId;
                PeerToPeerManager.Instance.MessageRouter.TryEnqueueMessage(response);
            }
            else
            {
                // The lock on the Users collection is held for the whole loop. ToList takes a
                // copy, so the loop does not enumerate the live collection, and null entries are
                // skipped.
                lock (PeerToPeerManager.Instance.SessionContext.Users)
                {
                    foreach (var user in PeerToPeerManager.Instance.SessionContext.Users.Where(x => x != null).ToList())
                    {
                        var requestDropUser = new DropUserRequest(CommandSerializer)
                        {
                            ReasonId = DropUserRequestReason.EndSession,
                            UserId = user.Id
                        };

                        var messageDropUser = requestDropUser.ToMessage();
                        messageDropUser.TargetId = user.Id;
                        PeerToPeerManager.Instance.MessageRouter.TryEnqueueMessage(messageDropUser);

                        // Unlike a single drop, there is no pause between queuing each notice and
                        // disconnecting, and the result of DisconnectUser is ignored.
                        PeerToPeerManager.Instance.ConnectionManager.DisconnectUser(user.Id);
                    }
                }

                // Success is reported once the loop ends, even when the user list was empty or
                // some disconnects failed.
                responseDrop = new DropUserResponse(CommandSerializer)
                {
                    StatusId = DropUserResponseStatus.Success
                };

                response = responseDrop.ToMessage();
                response.TargetId = messageReceived.SourceId;
                PeerToPeerManager.Instance.MessageRouter.TryEnqueueMessage(response);
            }
        }
    }
}
