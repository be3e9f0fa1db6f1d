/*
 * Holds an authorization token with its type, a reset-session flag, a reconnect id and a meeting
 * id. ToMessage serializes the whole object with the injected serializer into a low-priority
 * message tagged AuthorizationRequest. That message uses the core id as source id, source module
 * and target module, and the broadcast id as target. PrintObject gives log text.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Message = Intel.Alrovel.Common.Command.Message;

namespace Intel.Alrovel.Windows.Core.Command.Connection.Commands
{
    public class AuthorizationRequest : CommandBase
    {
        public AuthorizationRequest(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        public string AuthorizationToken { get; set; }
        public AuthorizationTokenType AuthorizationTokenType { get; set; }
        public bool ResetSession { get; set; }
        public Guid ReconnectId { get; set; }
        public string MeetingId { get; set; }

        public override Message ToMessage()
        {
            Message message = new Message();

            message.Priority = MessagePriority.Low;
            message.SourceId = MessageConstants.CoreId;
            // The token is part of the serialized payload; only PrintObject masks it.
            message.Data = CommandSerializer.Serialize(this);
            message.DataType = (int)MessageIdentificationKeyCore.AuthorizationRequest;
            message.SourceModuleId = MessageConstants.CoreId;
            message.TargetId = MessageConstants.TargetBroadcastId;
            message.TargetModuleId = MessageConstants.CoreId;

            return message;
        }

        public override string PrintObject()
        {
            // A set token prints as ***, and a null or empty token prints as nothing. ReconnectId
            // and MeetingId are not printed at all.
            string print = this.GetType().Name + Environment.NewLine +
                   "AuthorizationToken: " + (string.IsNullOrEmpty(AuthorizationToken) ? string.Empty : "***") + Environment.NewLine +
                   $"AuthorizationTokenType: {AuthorizationTokenType}{Environment.NewLine}" +
                   $"ResetSession: {ResetSession}{Environment.NewLine}";

            return print;
        }
    }
}
