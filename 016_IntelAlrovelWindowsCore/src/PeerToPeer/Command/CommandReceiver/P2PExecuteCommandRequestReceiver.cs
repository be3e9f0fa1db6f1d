/*
 * Answers an ExecuteRequest for one fixed CommandId by generating a take-over token and returning
 * it, together with an optional ViewId copied from the request payload, as a JSON ExecuteResponse;
 * requests with any other CommandId get no reply.
 */
using Intel.Alrovel.Windows.Core.Command;
using Newtonsoft.Json.Linq;
using System;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Command.CommandReceiver
{
    /// <summary>
    /// Provides functionality to execute request command
    /// </summary>
    internal class P2PExecuteCommandRequestReceiver : BaseCommandReceiver
    {
        /// <summary>
        /// Processes execute request command
        /// </summary>
        /// <param name="messageReceived">Message containing the execute request</param>
        public override void ProcessCommand(Common.Command.Message messageReceived)
        {
            dynamic parameter = null;

            var request = CommandSerializer.Deserialize<ExecuteRequest>(messageReceived.Data);
            // Only this CommandId is handled; for every other id the method returns without
            // sending anything.
            if (request.CommandId.Equals(Guid.Parse("7B211B14-2348-4A18-87CA-2870D19D4861")))
            {
                var response = new ExecuteResponse(CommandSerializer);
                response.CommandId = request.CommandId;

                //Generate take over token
                Common.Display.TakeOverToken takeOverToken;

                PeerToPeerManager.Instance.GenerateTakeOverToken(out takeOverToken);
                parameter = new JObject();
                parameter.TakeOverToken = Newtonsoft.Json.Linq.JToken.FromObject(takeOverToken);

                //Pass payload with viewId
                if (!string.IsNullOrEmpty(request.Payload))
                {
                    // The payload must parse as a JSON object; only its ViewId property is copied,
                    // as a string, so a payload of {"ViewId": 5} puts "5" in the response.
                    var payload = JObject.Parse(request.Payload);

                    if (payload["ViewId"] != null)
                    {
                        parameter.ViewId = payload["ViewId"].ToString();
                    }
                }

                response.Payload = parameter.ToString();

                Common.Command.Message message = response.ToMessage();
                // The reply is addressed by module rather than by user: TargetModuleId is set to
                // the sender's SourceModuleId, and it is sent directly through MessageSender
                // instead of being queued on the router.
                message.TargetModuleId = messageReceived.SourceModuleId;
                PeerToPeerManager.Instance.MessageSender.TrySendMessage(message);
            }
        }
    }
}
