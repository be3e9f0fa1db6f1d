using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Hub;

namespace Intel.Alrovel.Windows.Core.Command.Hub
{
   /// <summary>
   /// Implementation of ICommandManager for the hub.
   /// </summary>
   public class HubCommandManager : MarshalByRefObjectBase, ICommandManager
   {
      #region Properties

      /// <summary>
      /// The serializer used to work with the commands.
      /// </summary>
      public ICommandSerializer CommandSerializer
      {
         get;
      }

      #endregion

      #region Constructors

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="commandSerializer">The serializer to use.</param>
      public HubCommandManager( ICommandSerializer commandSerializer )
      {
         CommandSerializer = commandSerializer;
      }

      #endregion

      #region Message Handlers

      /// <summary>
      /// Handler used to be notified that a message was received.
      /// </summary>
      /// <param name="messageReceived">The received message.</param>
      public void MessageReceived( Message messageReceived )
      {
         try
         {
            // A null message is dropped silently, with no log entry.
            if( messageReceived == null )
            {
               return;
            }

            // Process the message if it is a core message
            if( messageReceived.TargetModuleId == MessageConstants.CoreId )
            {
               // Only core-targeted messages are dispatched. Messages for any other module id are
               // logged as warnings and dropped.
               HubCommandReceiverContext.ProcessCommand( messageReceived );
            }
            else
            {
               HubCoreRuntimeContext.Instance.LogManager.LogMessage( LogLevel.Warning, nameof( HubCommandManager ), $"At MessageReceived: Expected {nameof( messageReceived.TargetModuleId )} {MessageConstants.CoreId} received {messageReceived.TargetModuleId}. Ignored message" );
            }
         }
         catch( Exception e )
         {
            // Only e.Message is logged, so the stack trace is lost here.
            HubCoreRuntimeContext.Instance.LogManager.LogMessage( LogLevel.Error, GetType().Name, e.Message );
         }
      }

      /// <summary>
      /// Callback used to notify when the user info of the hub changed.
      /// </summary>
      /// <param name="sender">The source of the notification.</param>
      /// <param name="userInfo">The new userinfo</param>
      public void OnUserInfoChanged( object sender, UserInfo userInfo )
      {
         UserInfoChanged userInfoChanged = new UserInfoChanged( CommandSerializer );
         userInfoChanged.UserInfo = userInfo;

         // Send the message, use TryEnqueue here since we want to erase if needed
         HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage( userInfoChanged.ToMessage() );
      }

      #endregion
   }
}
