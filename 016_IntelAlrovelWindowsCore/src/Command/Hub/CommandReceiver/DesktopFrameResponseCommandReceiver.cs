using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.MessageBreaker;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Hub;
using System;

namespace Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver
{
   public class DesktopFrameResponseCommandReceiver : BaseCommandReceiver
   {

      /// <summary>
      /// This property lets us keep track of pieces of a frame response being put together .
      /// </summary>
      public IMessageBreakerListener MessageBreakerListener
      {
         get; set;
      }

      /// <summary>
      /// Class constructor.
      /// </summary>
      /// <param name="messageBreakerListener">Intel.Alrovel.MessageBreaker.IMessageBreakerListener.</param>
      public DesktopFrameResponseCommandReceiver( IMessageBreakerListener messageBreakerListener )
      {
         MessageBreakerListener = messageBreakerListener ?? throw new ArgumentNullException( nameof( messageBreakerListener ) );
         // The subscription lasts for the lifetime of the listener. No code here unsubscribes.
         MessageBreakerListener.CompleteMessage += MessageBreakerListenerOnCompleteMessage;
      }

      /// <summary>
      /// Handle the messages.
      /// </summary>
      /// <param name="messageReceived">The message received.</param>
      public override void ProcessCommand( Message messageReceived )
      {
         //Entry point for all incoming pieces of a message, it may or not be complete. Suspect all of them until they complete.
         MessageBreakerListener.IncomingNewMessage( messageReceived );
      }

      /// <summary>
      /// Delegate called when a complete message has been received.
      /// </summary>
      /// <param name="sender">object</param>
      /// <param name="messageReceived">The message received.</param>
      private void MessageBreakerListenerOnCompleteMessage( object sender, Message messageReceived )
      {
         try
         {
            DesktopFrameResponseCommand deserializedMessage;
            //Extract the contents of the byteArray as a DesktopFrameResponseCommand
            try
            {
               deserializedMessage = DesktopFrameResponseCommand.FormByteArray( messageReceived.Data, CommandSerializer );

               if( deserializedMessage.TargetUserId == deserializedMessage.RequesterUserId )
               {
                  HubCoreRuntimeContext.Instance.LogManager.LogMessage( LogLevel.Error,
                     GetType().Name,
                     $"At {nameof( MessageBreakerListenerOnCompleteMessage )}, the {nameof( deserializedMessage.TargetUserId )} and {nameof( deserializedMessage.RequesterUserId )} are the same, value: {deserializedMessage.TargetUserId}"
                      + " Expected: The Id's have to be different."
                        + Environment.NewLine + $"Hub will still forward message to Moderator (requester of command) .");
               }
            }
            catch( Exception e )
            {
               //If we received a message but could not convert it back to a DesktopFrameResponseCommand issue a warning message.
               HubCoreRuntimeContext.Instance.LogManager.LogException( GetType().Name, $"At {nameof( MessageBreakerListenerOnCompleteMessage )}, unable to parse DesktopFrameResponseCommand FormByteArray.", e );
               // A frame that cannot be parsed is dropped without being forwarded.
               return;
            }

            // The frame is sent back to whoever asked for it. This still happens when target and
            // requester are equal, which is only logged above.
            messageReceived.TargetId = deserializedMessage.RequesterUserId;

            // The message is split again when needed, because a reassembled frame can be larger
            // than one routed message.
            HubCoreRuntimeContext.Instance.MessageRouter.TryBreakAndEnqueueMessage( messageReceived, out bool _);
         }
         catch( Exception e )
         {
            // Uses the null-conditional operator, so a missing LogManager does not throw a second
            // exception out of this event handler.
            HubCoreRuntimeContext.Instance.LogManager?.LogException( GetType().Name, $"At {nameof( MessageBreakerListenerOnCompleteMessage )}", e );
         }
      }
   }
}
