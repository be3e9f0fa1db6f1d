/*
 * Notification that a user was removed, identified only by a Guid. It serializes into a
 * low-priority core message tagged UserRemoved, and PrintObject prints the id.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Message = Intel.Alrovel.Common.Command.Message;

namespace Intel.Alrovel.Windows.Core.Command.Core.Commands
{
    public class UserRemoved : CommandBase
    {
        /// <summary>
        /// Only the id is carried, not a full UserInfo as in UserAdded.
        /// </summary>
        public Guid UserId { get; set; }
        public UserRemoved(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        public override Message ToMessage()
        {
            Message item = new Message
            {
                Priority = MessagePriority.Low,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = (int)MessageIdentificationKeyCore.UserRemoved,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return item;
        }

        public override string PrintObject()
        {
            string print = this.GetType().Name;

            // A Guid is a value type and never null, so the id is always printed; an unset id
            // prints as the default Guid.
            print += $"{Environment.NewLine}User Id: {UserId}";

            return print;
        }
    }
}
