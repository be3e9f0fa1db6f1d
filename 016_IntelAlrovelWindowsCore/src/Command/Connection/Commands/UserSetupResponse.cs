/*
 * Reply to a user setup request. It holds a success flag and a UserInfo, converts to a
 * low-priority core message tagged UserSetupResponse, and prints both fields for logging.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Core;
using Message = Intel.Alrovel.Common.Command.Message;

namespace Intel.Alrovel.Windows.Core.Command.Connection.Commands
{
    public class UserSetupResponse : CommandBase
    {
        public UserSetupResponse(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        public bool Success { get; set; }

       
        public UserInfo UserInfo { get; set; }

        public override Message ToMessage()
        {
            Message message = new Message();

            message.Priority = MessagePriority.Low;
            message.SourceId = MessageConstants.CoreId;
            // The whole object, including the nested UserInfo, is serialized with the serializer
            // given to the constructor.
            message.Data = CommandSerializer.Serialize(this);
            message.DataType = (int)MessageIdentificationKeyCore.UserSetupResponse;
            message.SourceModuleId = MessageConstants.CoreId;
            message.TargetId = MessageConstants.TargetBroadcastId;
            message.TargetModuleId = MessageConstants.CoreId;

            return message;
        }

        public override string PrintObject()
        {
            // UserInfo is interpolated, so its ToString output is printed, and a null UserInfo
            // prints as an empty value.
            string print = this.GetType().Name + Environment.NewLine +
                    $"Success: {Success}{Environment.NewLine}" +
                    $"UserInfo: {UserInfo}{Environment.NewLine}";
            return print;
        }
    }
}
