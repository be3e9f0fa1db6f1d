/*
 * Heartbeat request carrying one timestamp. It serializes into a low-priority core message tagged
 * HeartBeatRequest and prints the timestamp for logging.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Message = Intel.Alrovel.Common.Command.Message;

namespace Intel.Alrovel.Windows.Core.Command.Core.Commands
{
    public class HeartBeatRequest : CommandBase
    {
        /// <summary>
        /// This is a long. The printed label calls it a FileTimeUtc value, but this class neither
        /// sets nor checks it, so whoever builds the request fills it in.
        /// </summary>
        public long TimestampUtc { get; set; }

        public HeartBeatRequest(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        public override Message ToMessage()
        {
            Message message = new Message();

            message.Priority = MessagePriority.Low;
            message.SourceId = MessageConstants.CoreId;
            message.Data = CommandSerializer.Serialize(this);
            message.DataType = (int)MessageIdentificationKeyCore.HeartBeatRequest;
            message.SourceModuleId = MessageConstants.CoreId;
            message.TargetId = MessageConstants.TargetBroadcastId;
            message.TargetModuleId = MessageConstants.CoreId;

            return message;
        }

        public override string PrintObject()
        {
            // The text is two lines with no trailing newline, unlike the commands that end each
            // field with Environment.NewLine.
            string print = this.GetType().Name + Environment.NewLine +
                   $"Timestamp (FileTimeUtc): {TimestampUtc}";

            return print;
        }
    }
}
