using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Hub;

namespace Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver
{
   /// <summary>
   /// Receiver for HeartBeatRequest.
   /// </summary>
   class HeartBeatCommandRequestReceiver : BaseCommandReceiver
   {
      /// <summary>
      /// Handle the HeartBeatRequest.
      /// </summary>
      /// <param name="messageReceived">The message received.</param>
      public override void ProcessCommand( Message messageReceived )
      {
         HeartBeatRequest request = CommandSerializer.Deserialize<HeartBeatRequest>( messageReceived.Data );
         // The request's timestamp is echoed unchanged, which lets the sender measure the round
         // trip against its own clock.
         HeartBeatResponse response = new HeartBeatResponse( CommandSerializer ) { TimestampUtc = request.TimestampUtc };

         // Send the response back to the sender
         Message responseMessage = response.ToMessage();
         responseMessage.TargetId = messageReceived.SourceId;
         // The reply goes through the router's queue and not through MessageSender, unlike the
         // other responses.
         HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage( responseMessage );
      }
   }
}
