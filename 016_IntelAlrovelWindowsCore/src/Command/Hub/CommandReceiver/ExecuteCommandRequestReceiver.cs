/*
 * Answers one specific execute request. When the requested command id matches a fixed id, it
 * generates a display take-over token and packs it into a JSON response, along with a ViewId
 * echoed from the request's JSON payload if one is present. The response goes back to the module
 * that asked, and requests with any other command id get no reply.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Newtonsoft.Json.Linq;

namespace Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver
{
   /// <summary>
   /// Receiver for ExecuteCommandRequest.
   /// </summary>
   class ExecuteCommandRequestReceiver : BaseCommandReceiver
   {
      /// <summary>
      /// Handle the ExecuteRequest.
      /// </summary>
      /// <param name="messageReceived">The message received.</param>
      public override void ProcessCommand( Message messageReceived )
      {
         ExecuteRequest request = CommandSerializer.Deserialize<ExecuteRequest>( messageReceived.Data );

         // Any other CommandId falls through without a response or a log entry.
         if( request.CommandId == Guid.Parse( "7B211B14-2348-4A18-87CA-2870D19D4861" ) )
         {
            // Prepare the response. We use our own serializer :)
            ExecuteResponse response = new ExecuteResponse( CommandSerializer );
            response.CommandId = request.CommandId;

            // Get a token
            Common.Display.TakeOverToken token;
            HubCoreRuntimeContext.Instance.DisplayManager.GenerateTakeOverToken( out token );

            // Set the response payload.
            dynamic jobject = new JObject();
            jobject.TakeOverToken = JToken.FromObject( token );

            // Process data payload
            if( !string.IsNullOrEmpty( request.Payload ) )
            {
               // Parse throws on malformed JSON; the exception propagates out of this method and
               // is caught and logged by the hub dispatcher.
               JObject requestParameters = JObject.Parse( request.Payload );

               if( requestParameters[ "ViewId" ] != null )
               {
                  // The value is copied as a string, so a numeric ViewId of 5 comes back as "5".
                  jobject.ViewId = requestParameters[ "ViewId" ].ToString();
               }
            }

            response.Payload = jobject.ToString();

            // Send it to the sender
            Message responseMessage = response.ToMessage();
            // The reply is routed by module id, so it goes to the requesting module rather than to
            // a user.
            responseMessage.TargetModuleId = messageReceived.SourceModuleId;
            HubCoreRuntimeContext.Instance.MessageSender.TrySendMessage( responseMessage );
         }
      }
   }
}
