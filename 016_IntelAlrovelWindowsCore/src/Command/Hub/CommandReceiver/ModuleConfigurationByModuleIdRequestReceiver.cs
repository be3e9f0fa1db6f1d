/*
 * Replies to a user's request for the configuration of one feature module. It decodes the
 * requested module id and looks the sender up among the session's users. It then asks the hub
 * feature module manager for that module as supported for that user, and sends the result back to
 * the sender alone. All hub services come through the injected context wrapper rather than the
 * singleton.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using System.Linq;
using Intel.Alrovel.Windows.Core.SingletonHider;

namespace Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver
{
   /// <summary>
   /// Class for receiving the ModuleConfigurationByModuleIdRequest.
   /// This message allows to request the configuration of a
   /// spcific module for a user.
   /// </summary>
   public class ModuleConfigurationByModuleIdRequestReceiver : BaseCommandReceiver
   {
      /// <summary>IHubCoreRuntimeContextSingletonHider.</summary>
      private readonly IHubCoreRuntimeContextSingletonHider _hubCoreRuntimeContext;

      /// <summary>
      /// Parametrized constructor.
      /// </summary>
      public ModuleConfigurationByModuleIdRequestReceiver( IHubCoreRuntimeContextSingletonHider hubCoreRuntimeContextSingletonHider )
      {
         // A null context is rejected at construction, so later ProcessCommand calls need no null
         // check on it.
         _hubCoreRuntimeContext = hubCoreRuntimeContextSingletonHider ?? throw new ArgumentNullException( nameof( hubCoreRuntimeContextSingletonHider ) );
      }

      /// <summary>
      /// Handler for ModuleConfigurationByModuleIdRequest.
      /// </summary>
      /// <param name="messageReceived">The command received.</param>
      public override void ProcessCommand( Message messageReceived )
      {
         ModuleConfigurationByModuleIdRequest deserializedMessage = CommandSerializer.Deserialize<ModuleConfigurationByModuleIdRequest>( messageReceived.Data );

         if( deserializedMessage == null )
         {
            // This exception propagates to the caller, where the hub dispatcher catches and logs
            // it.
            throw new ArgumentException( $"Received empty {nameof( ModuleConfigurationByModuleIdRequest )}. Invalid value." );
         }

         // Only senders already in the session's user list are served; an unknown SourceId is
         // logged as a warning and the request is dropped.
         var source = _hubCoreRuntimeContext.SessionContext.Users.FirstOrDefault( x => x.Id == messageReceived.SourceId );

         if( source == null )
         {
            _hubCoreRuntimeContext.LogManager.LogMessage( Common.Logging.LogLevel.Warning, GetType().Name, $"Ignoring request: Unable to find user with Id {messageReceived.SourceId}" );
            return;
         }

         // Send the response
         ModuleConfigurationByModuleIdResponse response = new ModuleConfigurationByModuleIdResponse( CommandSerializer );
         response.Module = _hubCoreRuntimeContext.HubFeatureModuleManager.GetUserSupportedModule( source, deserializedMessage.ModuleId );

         // A null module means the module is not available to this user; the requester then gets
         // no reply at all, only a warning in the log.
         if( response.Module == null )
         {
            _hubCoreRuntimeContext.LogManager.LogMessage( Common.Logging.LogLevel.Warning, GetType().Name, $"Module requested {deserializedMessage.ModuleId} not supported for the user user {source.Name}. No response will be sent back." );
            return;
         }

         // Send the response message
         Message responseMessage = response.ToMessage();
         responseMessage.TargetId = messageReceived.SourceId;
         _hubCoreRuntimeContext.MessageSender.TrySendMessage( responseMessage );
      }
   }
}
