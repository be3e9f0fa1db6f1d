/*
 * Heartbeat reply with the same single timestamp field as HeartBeatRequest. ToMessage wraps it in
 * a low-priority core message tagged HeartBeatResponse, and PrintObject shows the timestamp.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Message = Intel.Alrovel.Common.Command.Message;

namespace Intel.Alrovel.Windows.Core.Command.Core.Commands
{
    public class HeartBeatResponse : CommandBase
    {
        /// <summary>
        /// The value is set by whoever builds the response; nothing in this class ties it to a
        /// request's timestamp.
        /// </summary>
        public long TimestampUtc { get; set; }

        public HeartBeatResponse(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        public override Message ToMessage()
        {
            Message message = new Message();

            message.Priority = MessagePriority.Low;
            message.SourceId = MessageConstants.CoreId;
            message.Data = CommandSerializer.Serialize(this);
            message.DataType = (int)MessageIdentificationKeyCore.HeartBeatResponse;
            message.SourceModuleId = MessageConstants.CoreId;
            message.TargetId = MessageConstants.TargetBroadcastId;
            message.TargetModuleId = MessageConstants.CoreId;

            return message;
        }

        public override string PrintObject()
        {
            // The label reuses the FileTimeUtc wording of the request, and no conversion is
            // applied to the raw number.
            string print = this.GetType().Name + Environment.NewLine +
                           $"Timestamp (FileTimeUtc): {TimestampUtc}";

            return print;
        }
    }
}
