using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Hub;
using System.Linq;

namespace Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver
{
   /// <summary>
   /// Class for receiving the ModuleConfigurationRequest.
   /// This message allows to request the list of supported modules for a users.
   /// </summary>
   class ModuleConfigurationRequestReceiver : BaseCommandReceiver
   {
      /// <summary>
      /// Handler for ModuleConfigurationRequest.
      /// </summary>
      /// <param name="messageReceived">The command received.</param>
      public override void ProcessCommand( Message messageReceived )
      {
         // The request body is deserialized but none of its fields are read. The reply depends
         // only on the sender's identity.
         ModuleConfigurationRequest request = CommandSerializer.Deserialize<ModuleConfigurationRequest>( messageReceived.Data );

         // Send the response
         ModuleConfigurationResponse response = new ModuleConfigurationResponse( CommandSerializer );
         var source = HubCoreRuntimeContext.Instance.SessionContext.Users.FirstOrDefault( x => x.Id == messageReceived.SourceId );

         if( source == null )
         {
            HubCoreRuntimeContext.Instance.LogManager.LogMessage( Common.Logging.LogLevel.Warning, GetType().Name, $"Ignoring request: Unable to find user with Id {messageReceived.SourceId}" );
            return;
         }
         // The modules come from FeatureModuleManager for the sender found above.
         response.Modules = HubCoreRuntimeContext.Instance.FeatureModuleManager.GetUserSupportedModules( source );

         // Send the response message
         Message responseMessage = response.ToMessage();
         responseMessage.TargetId = messageReceived.SourceId;
         HubCoreRuntimeContext.Instance.MessageSender.TrySendMessage( responseMessage );
      }
   }
}
