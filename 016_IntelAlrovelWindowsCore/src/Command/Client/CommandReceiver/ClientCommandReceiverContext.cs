/*
 * Dispatches each incoming Message to the receiver registered for its DataType, and republishes
 * every decoded command through the single static ReceiverProcessingCommand event. The static
 * constructor runs once, before ProcessCommand is first used. It hands the runtime's serializer to
 * BaseCommandReceiver, fills the receiver table and subscribes to each receiver's CommandReceived
 * event. ProcessCommand first tries an exact DataType match. If that fails, it retries with the
 * MessageBreakerHelper's incomplete and complete flag bits cleared, and otherwise logs the type as
 * unknown. Exceptions from dispatch are logged rather than rethrown, so one bad message does not
 * stop the caller.
 */
using System;
using System.Collections.Generic;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Command.Core;
using Intel.Alrovel.MessageBreaker;

namespace Intel.Alrovel.Windows.Core.Command.Client.CommandReceiver
{
    class ClientCommandReceiverContext
    {
        /// <summary>
        /// Raised once for each command that any registered receiver decodes, with the receiver's
        /// sender argument passed through unchanged; in the receivers shown here that sender is the
        /// command-name string.
        /// </summary>
        public static event EventHandler<CommandBase> ReceiverProcessingCommand;

        /// <summary>
        /// Holds one receiver per message identifier. Dictionary.Add throws on a duplicate key, so
        /// registering the same identifier twice would make the type initializer fail and leave
        /// this class unusable.
        /// </summary>
        private static Dictionary<Common.Command.MessageConstants.CoreMessagesIdentifier, BaseCommandReceiver> CommandReceivers { get; }
        private static MessageBreakerHelper MessageBreakerListener { get; }

        static ClientCommandReceiverContext()
        {
            // Set first because every receiver deserializes through this shared static serializer,
            // which must be in place before any message is dispatched.
            BaseCommandReceiver.CommandSerializer = ClientCoreRuntimeContext.Instance.CommandSerializer;

            CommandReceivers = new Dictionary<Common.Command.MessageConstants.CoreMessagesIdentifier, BaseCommandReceiver>();

            MessageBreakerListener = new MessageBreakerHelper(65535);
            
            CommandReceivers.Add(Common.Command.MessageConstants.CoreMessagesIdentifier.Nop, new NopCommandReceiver());
            CommandReceivers.Add(Common.Command.MessageConstants.CoreMessagesIdentifier.DropUserRequest, new DropUserRequestReceiver());
            CommandReceivers.Add(Common.Command.MessageConstants.CoreMessagesIdentifier.DropUserResponse, new DropUserResponseReceiver());
            CommandReceivers.Add(Common.Command.MessageConstants.CoreMessagesIdentifier.HeartBeatResponse, new HeartBeatCommandResponseReceiver());
            CommandReceivers.Add(Common.Command.MessageConstants.CoreMessagesIdentifier.LockSessionResponse, new LockStatusResponseReceiver());
            CommandReceivers.Add(Common.Command.MessageConstants.CoreMessagesIdentifier.PromoteMeToModeratorResponse, new PromoteToModeratorResponseReceiver());
            CommandReceivers.Add(Common.Command.MessageConstants.CoreMessagesIdentifier.PromoteUserToRoleResponse, new PromoteUserToRoleResponseReceiver());
            CommandReceivers.Add(Common.Command.MessageConstants.CoreMessagesIdentifier.SessionContextResponse, new SessionContextResponseReceiver());
            CommandReceivers.Add(Common.Command.MessageConstants.CoreMessagesIdentifier.UserAdded, new UserAddedReceiver());
            CommandReceivers.Add(Common.Command.MessageConstants.CoreMessagesIdentifier.UserInfoChanged, new UserInfoChangedReceiver());
            CommandReceivers.Add(Common.Command.MessageConstants.CoreMessagesIdentifier.UserRemoved, new UserRemovedReceiver());
            CommandReceivers.Add(Common.Command.MessageConstants.CoreMessagesIdentifier.ConfigurationResponse, new ConfigurationResponseReceiver());
            CommandReceivers.Add(Common.Command.MessageConstants.CoreMessagesIdentifier.ModuleConfigurationByMacResponse, new ModuleConfigurationResponseReceiver());
            CommandReceivers.Add(Common.Command.MessageConstants.CoreMessagesIdentifier.TakeOverTokenResponse, new TakeOverTokenResponseReceiver());
            CommandReceivers.Add(Common.Command.MessageConstants.CoreMessagesIdentifier.ModuleStatusChanged, new ModuleStatusChangedReceiver());
            CommandReceivers.Add(Common.Command.MessageConstants.CoreMessagesIdentifier.ModuleConfigurationByModuleIdResponse, new ModuleConfigurationByModuleIdResponseReceiver());
            CommandReceivers.Add(Common.Command.MessageConstants.CoreMessagesIdentifier.DesktopFrameRequest, new DesktopFrameRequestCommandReceiver());
            // This is the only receiver given the shared MessageBreakerHelper, whose flag values
            // ProcessCommand also uses for its fallback lookup.
            CommandReceivers.Add(Common.Command.MessageConstants.CoreMessagesIdentifier.DesktopFrameResponse, new DesktopFrameResponseCommandReceiver(MessageBreakerListener));
            CommandReceivers.Add(Common.Command.MessageConstants.CoreMessagesIdentifier.StartDesktopSharingRequest, new StartDesktopSharingRequestCommandReceiver());
            CommandReceivers.Add(Common.Command.MessageConstants.CoreMessagesIdentifier.StartDesktopSharingResponse, new StartDesktopSharingResponseCommandReceiver());
            CommandReceivers.Add(Common.Command.MessageConstants.CoreMessagesIdentifier.StopDesktopSharingRequest, new StopDesktopSharingRequestCommandReceiver());
            CommandReceivers.Add(Common.Command.MessageConstants.CoreMessagesIdentifier.StopDesktopSharingResponse, new StopDesktopSharingResponseCommandReceiver());

            // Subscription happens after every Add, so each receiver in the table is wired to the
            // shared handler exactly once; a receiver added outside this constructor would not be.
            foreach (var command in CommandReceivers)
            {
                command.Value.CommandReceived += BaseCommandReceiverOnCommandReceived;
            }
        }

        /// <summary>
        /// Forwards a receiver's CommandReceived to ReceiverProcessingCommand. Anything a
        /// subscriber throws is caught and logged here, so the exception does not travel back into
        /// the receiver that raised the event.
        /// </summary>
        private static void BaseCommandReceiverOnCommandReceived(object sender, CommandBase commandBase)
        {
            try
            {                
                ReceiverProcessingCommand?.Invoke(sender, commandBase);
            }
            catch (Exception e)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(nameof(ClientCommandReceiverContext), "At BaseCommandReceiverOnCommandReceived", e);
            }
            
        }

        public static void ProcessCommand(Common.Command.Message messageReceived)
        {
            try
            {
                // A null message is logged at Trace level and ignored before DataType is read.
                if (messageReceived == null)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Trace, nameof(ClientCommandReceiverContext), "At ProcessCommand, cannot process a null messageReceived");
                    return;
                }

                // The cast accepts any integer, including values with no enum member; such values
                // simply miss the lookup below.
                var commandType = (Common.Command.MessageConstants.CoreMessagesIdentifier)messageReceived.DataType;

                if (CommandReceivers.ContainsKey(commandType))
                {
                    CommandReceivers[commandType].ProcessCommand(messageReceived);
                }
                else
                {
                    // Fallback for split messages: clearing both flag bits leaves the base
                    // identifier. A DataType equal to a registered identifier with either flag bit
                    // set therefore still reaches that identifier's receiver. If neither the raw
                    // nor the masked value is registered, the raw type is logged at Debug level.
                    var messageBreakerFlag = messageReceived.DataType & ~MessageBreakerListener.IncompleteMessageFlag & ~MessageBreakerListener.CompleteMessageFlag;
                    var messageBreakerCommandType = (Common.Command.MessageConstants.CoreMessagesIdentifier)messageBreakerFlag;

                    if (CommandReceivers.ContainsKey(messageBreakerCommandType))
                    {
                        CommandReceivers[messageBreakerCommandType].ProcessCommand(messageReceived);
                    }
                    else
                    {
                        ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, typeof(ClientCommandReceiverContext).Name, $"Unknown command type received: {messageReceived.DataType}");
                    }
                }
            }
            catch (Exception e)
            {
                // The message text is appended when available so the log shows which message
                // failed; the null check keeps the catch block itself from throwing.
                var exceptionMessage = "Error while processing a command received.";
                if (messageReceived != null)
                    exceptionMessage += $" Message Received: {messageReceived}";

                ClientCoreRuntimeContext.Instance.LogManager.LogException(nameof(ClientCommandReceiverContext), exceptionMessage, e);
            }
        }
    }
}
