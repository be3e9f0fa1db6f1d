/*
 * Describes a request for a desktop-frame preview, naming the requesting user, the target user and
 * a preview request type. ToMessage wraps the whole command, serialized by the injected
 * ICommandSerializer, in a normal-priority message broadcast from and to the core id. PrintObject
 * renders the three properties as multi-line text.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;

namespace Intel.Alrovel.Windows.Core.Command.Core.Commands
{
    public class DesktopFrameRequestCommand : CommandBase
    {
        public DesktopFrameRequestCommand(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        public PreviewRequestType PreviewRequestType { get; set; }

        public Guid RequesterUserId { get; set; }
        
        public Guid TargetUserId { get; set; }

        public override Message ToMessage()
        {
            Message message = new Message();

            message.Priority = MessagePriority.Normal;
            message.SourceId = MessageConstants.CoreId;
            // The receiver has to deserialize Data with a matching serializer, and DataType
            // carries the CommandName value that identifies this command type.
            message.Data = CommandSerializer.Serialize(this);
            message.DataType = (int)CommandName.DesktopFrameRequest;
            message.SourceModuleId = MessageConstants.CoreId;
            message.TargetId = MessageConstants.TargetBroadcastId;
            message.TargetModuleId = MessageConstants.CoreId;

            return message;
        }

        public override string PrintObject()
        {
            string str = this.GetType().Name + ":" + 
                $"{Environment.NewLine}{nameof(PreviewRequestType)}: {PreviewRequestType}"+
                $"{Environment.NewLine}{nameof(RequesterUserId)}: {RequesterUserId}" +
                $"{Environment.NewLine}{nameof(TargetUserId)}: {TargetUserId}";
            return str;
        }
    }
}
