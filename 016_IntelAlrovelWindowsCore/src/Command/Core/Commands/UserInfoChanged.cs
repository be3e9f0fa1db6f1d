/*
 * Notification that a user's details changed, carrying the updated UserInfo. ToMessage builds a
 * low-priority core message tagged UserInfoChanged, and PrintObject lists selected user fields.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Core;
using Message = Intel.Alrovel.Common.Command.Message;

namespace Intel.Alrovel.Windows.Core.Command.Core.Commands
{
    public class UserInfoChanged : CommandBase
    {
        /// <summary>
        /// This may be null; in that case the printed text is just the type name.
        /// </summary>
        public UserInfo UserInfo { get; set; }
        public UserInfoChanged(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        public override Message ToMessage()
        {
            Message item = new Message
            {
                Priority = MessagePriority.Low,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = (int)MessageIdentificationKeyCore.UserInfoChanged,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return item;
        }

        public override string PrintObject()
        {
            string print = this.GetType().Name;

            if (UserInfo != null)
            {
                // Unlike UserAdded, this text includes Email and reads ModeratorRole directly from
                // UserInfo instead of through Role. Initials and version are left out.
                print += Environment.NewLine + "UserInfo Name: " + UserInfo.Name +
                         Environment.NewLine + "UserInfo Email: " + UserInfo.Email +
                         $"{Environment.NewLine}UserInfo ModeratorRole: {UserInfo.ModeratorRole}" +
                         $"{Environment.NewLine}UserInfo Id: {UserInfo.Id}";
            }

            return print;
        }
    }
}
