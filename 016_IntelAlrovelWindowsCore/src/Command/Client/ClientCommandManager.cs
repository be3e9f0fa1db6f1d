/*
 * Routes incoming client messages. A message targeted at the core module or at the broadcast
 * module id goes to ClientCommandReceiverContext for command handling, and any other message is
 * handed to the feature module manager. On construction, the class subscribes to the receiver
 * context's static processing event and re-raises each processed command through its own
 * CoreCommandReceived event. When a connection becomes ready, it queues a session context request
 * on the shared message router. Routing errors are logged and not rethrown.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Client.CommandReceiver;
using Intel.Alrovel.Windows.Core.Context.Client;
using Message = Intel.Alrovel.Common.Command.Message;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;

namespace Intel.Alrovel.Windows.Core.Command.Client
{
    public class ClientCommandManager : IClientCommandManager
    {
        public event EventHandler<CommandBase> CoreCommandReceived;
        public ICommandSerializer CommandSerializer { get; }

        public ClientCommandManager()
        {
            // This is a static event, so each constructed instance adds its own subscription, and
            // the event keeps that instance reachable.
            ClientCommandReceiverContext.ReceiverProcessingCommand += ClientCommandReceiverContextOnReceiverProcessingCommand;
        }


        public void MessageReceived(Message messageReceived)
        {
            try
            {
                // A null message is dropped without logging.
                if (messageReceived == null)
                    return;

                // Only these two module ids reach the core receivers. For example, a message whose
                // TargetModuleId names any other module is forwarded to the feature module manager
                // and never processed as a core command.
                if (messageReceived.TargetModuleId != MessageConstants.CoreId &&
                    messageReceived.TargetModuleId != MessageConstants.TargetModuleBroadcastId)
                {
                    ClientCoreRuntimeContext.Instance.FeatureModuleManager.MessageReceived(messageReceived);
                    return;
                }

                ClientCommandReceiverContext.ProcessCommand(messageReceived);
            }
            catch (Exception e)
            {
                // Only the exception text is logged, without the stack trace, and the exception
                // does not propagate to the caller.
                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, GetType().Name,
                    e.Message);
            }
        }

        public void OnConnectionReady(object sender, UserInfo userInfo)
        {
            // The UserInfo argument is not used here; the event alone triggers the request.
            SendSessionContextRequest();
        }

        public void OnUserInfoChanged(object sender, UserInfo e)
        {
        }

        private void MessageReceivedThread(Object newMessage)
        {
            try
            {
                if (newMessage == null)
                    return;

                // Anything that is not a Message is ignored. After that check, routing is the same
                // as in MessageReceived.
                if (newMessage is Message message)
                {
                    if (message.TargetModuleId != MessageConstants.CoreId &&
                        message.TargetModuleId != MessageConstants.TargetModuleBroadcastId)
                    {
                        ClientCoreRuntimeContext.Instance.FeatureModuleManager.MessageReceived(message);
                        return;
                    }

                    ClientCommandReceiverContext.ProcessCommand(message);
                }
            }
            catch (Exception e)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, GetType().Name,
                    e.Message);
            }
        }

        private void SendSessionContextRequest()
        {
            // The request is built with the runtime context's serializer, not with this class's
            // CommandSerializer property.
            SessionContextRequest sessionContextRequest = new SessionContextRequest(ClientCoreRuntimeContext.Instance.CommandSerializer);
            Message message = sessionContextRequest.ToMessage();
            ClientCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(message);
        }

        private void ClientCommandReceiverContextOnReceiverProcessingCommand(object sender, CommandBase commandBase)
        {
            // The original sender is passed through unchanged, and nothing happens when there are
            // no subscribers.
            CoreCommandReceived?.Invoke(sender,commandBase);
        }
    }
}
