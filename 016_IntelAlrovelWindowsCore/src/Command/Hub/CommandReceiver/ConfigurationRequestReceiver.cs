using System;
using System.Collections.ObjectModel;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Hub;

namespace Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver
{
   /// <summary>
   /// Receiver for ConfigurationRequest.
   /// Also notifies every user when the displays change.
   /// </summary>
   class ConfigurationRequestReceiver : BaseCommandReceiver
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public ConfigurationRequestReceiver()
      {
         // The subscription is made in the constructor and never removed, so this receiver stays
         // referenced by DisplayManager.
         HubCoreRuntimeContext.Instance.DisplayManager.DisplaysChanged += DisplayManager_DisplaysChanged;
      }

      /// <summary>
      /// Handle the ConfigurationRequest.
      /// </summary>
      /// <param name="messageReceived">The message received.</param>
      public override void ProcessCommand( Message messageReceived )
      {
         SendConfigurationResponse( messageReceived.SourceId );
      }

      /// <summary>
      /// Handler called when the displays changed.
      /// </summary>
      /// <param name="sender">The source of the notification.</param>
      /// <param name="e">The new displays.</param>
      private void DisplayManager_DisplaysChanged( object sender, Collection<Common.Display.PhysicalDisplay> e )
      {
         // Every connected user is sent the new configuration. If no users are in the session,
         // nothing is sent.
         foreach( UserInfo user in HubCoreRuntimeContext.Instance.SessionContext.Users )
         {
            SendConfigurationResponse( user.Id );
         }
      }

      /// <summary>
      /// Send the configuration to a user.
      /// </summary>
      /// <param name="targetUserId">The user to send the configuration to.</param>
      private void SendConfigurationResponse( Guid targetUserId )
      {
         ConfigurationResponse response = new ConfigurationResponse( CommandSerializer );
         response.AvailableDisplays = HubCoreRuntimeContext.Instance.DisplayManager.AvailableDisplays;
         // The current router message size is included, so that clients can size what they send.
         response.MessageSize = HubCoreRuntimeContext.Instance.MessageRouter.CurrentMessageSize;

         // Send the response message
         Message responseMessage = response.ToMessage();
         responseMessage.TargetId = targetUserId;
         HubCoreRuntimeContext.Instance.MessageSender.TrySendMessage( responseMessage );
      }
   }
}
