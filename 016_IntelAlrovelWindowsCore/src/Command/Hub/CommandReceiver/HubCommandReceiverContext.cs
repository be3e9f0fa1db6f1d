/*
 * Routes every core message the hub receives to the receiver registered for its data type. A
 * static constructor runs once: it sets the serializer shared by all receivers, creates one
 * message-reassembly helper and fills a single receiver table. It picks a reduced peer-to-peer set
 * when the client's peer-to-peer start UI is showing, and the full hub set otherwise.
 * ProcessCommand looks up the message's data type. When nothing matches, it clears the incomplete
 * and complete chunk flags and retries, so chunked desktop frame responses still reach the
 * receiver that feeds the reassembly helper.
 */
using System;
using System.Collections.Generic;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Windows.Core.PeerToPeer.Command.CommandReceiver;
using Intel.Alrovel.Windows.Core.SingletonHider;
using BaseCommandReceiver = Intel.Alrovel.Windows.Core.Command.BaseCommandReceiver;
using Message = Intel.Alrovel.Common.Command.Message;
using MessageConstants = Intel.Alrovel.Common.Command.MessageConstants;
using HubCoreRuntimeContext = Intel.Alrovel.Windows.Core.Context.Hub.HubCoreRuntimeContext;
using HeartBeatCommandRequestReceiver = Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver.HeartBeatCommandRequestReceiver;
using DropUserRequestReceiver = Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver.DropUserRequestReceiver;
using RequestLockReceiver = Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver.RequestLockReceiver;
using RequestUnlockReceiver = Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver.RequestUnlockReceiver;
using RequestPromoteMeToModeratorReceiver = Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver.RequestPromoteMeToModeratorReceiver;
using RequestPromoteUserToRoleReceiver = Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver.RequestPromoteUserToRoleReceiver;
using SessionContextRequestReceiver = Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver.SessionContextRequestReceiver;
using UserInfoChangeRequestReceiver = Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver.UserInfoChangeRequestReceiver;
using ModuleConfigurationRequestReceiver = Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver.ModuleConfigurationRequestReceiver;
using TakeOverTokenRequestReceiver = Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver.TakeOverTokenRequestReceiver;
using ConfigurationRequestReceiver = Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver.ConfigurationRequestReceiver;
using ExecuteCommandRequestReceiver = Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver.ExecuteCommandRequestReceiver;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.MessageBreaker;

namespace Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver
{
   /// <summary>
   /// Hub Command Receiver.
   /// </summary>
   class HubCommandReceiverContext
   {
      /// <summary>
      /// Runs once, before the class is first used. If anything here throws, every later access to
      /// the class throws TypeInitializationException for the rest of the process.
      /// </summary>
      static HubCommandReceiverContext()
      {
         // Set first because every receiver created below reads this static serializer when it
         // processes a command.
         BaseCommandReceiver.CommandSerializer = HubCoreRuntimeContext.Instance.CommandSerializer;
         // Keyed by core message identifier; each identifier maps to one receiver instance that
         // lives for the whole process.
         CommandReceivers = new Dictionary<MessageConstants.CoreMessagesIdentifier, BaseCommandReceiver>();
         // Created before the table so this one helper instance can be shared with the desktop
         // frame response receiver below, which subscribes to its completed messages.
         MessageBreakerListener = new MessageBreakerHelper( 65535 );

         // Check if this module is created for Peer to Peer in order to add the P2P receivers
         bool isP2POn = ClientCoreRuntimeContext.Instance.PeerToPeerManager != null && ClientCoreRuntimeContext.Instance.PeerToPeerManager.IsPeerToPeerStartUiBeingShown;

         // The choice is made only once and the table is never rebuilt, so a later change in the
         // peer-to-peer state does not change which receivers are used.
         if( isP2POn )
         {
            AddP2PReceivers();
         }
         else
         {
            // Each identifier is added once; Dictionary.Add throws on a duplicate key, which would
            // make the static constructor fail.
            CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.HeartBeat, new HeartBeatCommandRequestReceiver() );
            CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.DropUserRequest, new DropUserRequestReceiver() );
            CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.LockRequest, new RequestLockReceiver() );
            CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.UnlockRequest, new RequestUnlockReceiver() );
            CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.PromoteMeToModeratorRequest, new RequestPromoteMeToModeratorReceiver() );
            CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.PromoteUserToRoleRequest, new RequestPromoteUserToRoleReceiver() );
            CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.SessionContextRequest, new SessionContextRequestReceiver() );
            CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.UserInfoChangeRequest, new UserInfoChangeRequestReceiver() );
            CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.ModuleConfigurationRequest, new ModuleConfigurationRequestReceiver() );
            CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.TakeOverTokenRequest, new TakeOverTokenRequestReceiver() );
            CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.ConfigurationRequest, new ConfigurationRequestReceiver() );
            CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.ExecuteRequest, new ExecuteCommandRequestReceiver() );
            // This receiver gets its hub services through a new context wrapper instance instead
            // of the singleton.
            CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.ModuleConfigurationByModuleIdRequest, new ModuleConfigurationByModuleIdRequestReceiver( new HubCoreRuntimeContextSingletonHider() ) );
            CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.DesktopFrameRequest, new DesktopFrameRequestCommandReceiver() );
            // Shares the reassembly helper, so chunks fed in through this receiver come back to
            // its own handler as one completed message.
            CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.DesktopFrameResponse, new DesktopFrameResponseCommandReceiver( MessageBreakerListener ) );
            CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.StartDesktopSharingRequest, new StartDesktopSharingRequestCommandReceiver() );
            CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.StartDesktopSharingResponse, new StartDesktopSharingResponseCommandReceiver() );
            CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.StopDesktopSharingRequest, new StopDesktopSharingRequestCommandReceiver() );
            CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.StopDesktopSharingResponse, new StopDesktopSharingResponseCommandReceiver() );
         }
      }

      /// <summary>
      /// Add P2P Command Receiver.
      /// </summary>
      private static void AddP2PReceivers()
      {
         // The peer-to-peer set has no receivers for promote, desktop frame, desktop sharing or
         // module-by-id requests. In that mode those message types end up logged as unknown.
         CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.HeartBeat, new P2PHeartBeatCommandRequestReceiver() );
         CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.DropUserRequest, new P2PDropUserRequestReceiver() );
         CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.SessionContextRequest, new P2PSessionContextRequestReceiver() );
         CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.UserInfoChangeRequest, new P2PUserInfoChangeRequestReceiver() );
         CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.ModuleConfigurationRequest, new P2PModuleConfigurationRequestReceiver() );
         CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.TakeOverTokenRequest, new P2PTakeOverTokenRequestReceiver() );
         CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.ConfigurationRequest, new P2PConfigurationRequestReceiver() );
         CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.ExecuteRequest, new P2PExecuteCommandRequestReceiver() );
         CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.LockRequest, new P2PRequestLockReceiver() );
         CommandReceivers.Add( MessageConstants.CoreMessagesIdentifier.UnlockRequest, new P2PRequestUnlockReceiver() );
      }

      /// <summary>
      /// Process a command received by checking the list of receiver.
      /// </summary>
      /// <param name="messageReceived">The message received.</param>
      public static void ProcessCommand( Message messageReceived )
      {
         try
         {

            // A null message is only traced and dropped; it never reaches a receiver.
            if( messageReceived == null )
            {
               HubCoreRuntimeContext.Instance.LogManager.LogMessage( LogLevel.Trace, nameof( HubCommandReceiverContext ), $"At {nameof( ProcessCommand )}, cannot process a null {nameof( messageReceived )}" );
               return;
            }

            // Check if there is a command receiver associated with this message
            MessageConstants.CoreMessagesIdentifier commandType = ( MessageConstants.CoreMessagesIdentifier )messageReceived.DataType;
            // An exact match on the data type is tried first, so a plain unchunked message goes
            // straight to its receiver.
            if( CommandReceivers.ContainsKey( commandType ) )
            {
               // The same receiver instance serves every message of its type for the life of the
               // process.
               CommandReceivers[ commandType ].ProcessCommand( messageReceived );
            }
            else
            {
               // A chunked message carries extra flag bits in its data type, and clearing both
               // flags recovers the base identifier. For example, if DesktopFrameResponse is D and
               // the incomplete flag is F, a chunk with data type D | F becomes D after the mask.
               // It is then handed to the desktop frame response receiver, which reassembles it.
               int incompleteMessage = messageReceived.DataType & ~MessageBreakerListener.IncompleteMessageFlag & ~MessageBreakerListener.CompleteMessageFlag;
               MessageConstants.CoreMessagesIdentifier receiverToBeUsed = ( MessageConstants.CoreMessagesIdentifier ) incompleteMessage;
               if( CommandReceivers.ContainsKey( receiverToBeUsed ) )
               {
                  CommandReceivers[ receiverToBeUsed ].ProcessCommand( messageReceived );
               }
               else
               {
                  // Unhandled types are only logged at Debug level, and the sender is not told.
                  HubCoreRuntimeContext.Instance.LogManager.LogMessage( LogLevel.Debug, typeof( HubCommandReceiverContext ).Name, $"Unknown command type received: {messageReceived.DataType}" );
               }
            }
         }
         catch( Exception e )
         {
            // Exceptions from any receiver, including deserialization and JSON errors, end here
            // and are logged with the message text, so they do not propagate to the caller.
            string extraMessage = "Error while processing a command received.";
            //If we have a messageReceived include it the extraMessage
            if( messageReceived != null )
            {
               extraMessage += $" Message Received: {messageReceived}";
            }
            HubCoreRuntimeContext.Instance.LogManager.LogException( nameof( HubCommandReceiverContext ), extraMessage, e );
         }
      }

      /// <summary> Gets the command receivers dictionary. </summary>
      /// <value> Dictionary. </value>
      static Dictionary<MessageConstants.CoreMessagesIdentifier, BaseCommandReceiver> CommandReceivers { get; }

      /// <summary>
      /// Gets the message broker listener used to help reassemble chunks of message broken in MAX_MSG SIZE.
      /// </summary>
      /// <value> The message Breaker Listener. </value>
      static MessageBreakerHelper MessageBreakerListener { get; }
   }
}
