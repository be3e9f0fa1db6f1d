/*
 * Request to drop a user, identified by UserId and given a DropUserRequestReason. It serializes
 * into a low-priority core message tagged DropUserRequest, and PrintObject prints both fields.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Message = Intel.Alrovel.Common.Command.Message;

namespace Intel.Alrovel.Windows.Core.Command.Core.Commands
{
    public class DropUserRequest : CommandBase
    {
        public Guid UserId { get; set; }
        public DropUserRequestReason ReasonId { get; set; }

        public DropUserRequest(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        public override Message ToMessage()
        {
            Message message = new Message();

            message.Priority = MessagePriority.Low;
            message.SourceId = MessageConstants.CoreId;
            // The payload is whatever the injected serializer produces for this object; UserId and
            // ReasonId are the only properties declared here.
            message.Data = CommandSerializer.Serialize(this);
            message.DataType = (int)MessageIdentificationKeyCore.DropUserRequest;
            message.SourceModuleId = MessageConstants.CoreId;
            message.TargetId = MessageConstants.TargetBroadcastId;
            message.TargetModuleId = MessageConstants.CoreId;

            return message;
        }

        public override string PrintObject()
        {
            // nameof keeps the labels matched to the property names after a rename. ReasonId
            // prints as its enum member name, or as its number if the value is not defined.
            string print = this.GetType().Name + Environment.NewLine +
                   $"{(nameof(UserId))}: {UserId}{Environment.NewLine}" +
                   $"{(nameof(ReasonId))}: {ReasonId}{Environment.NewLine}";

            return print;
        }
    }
}
