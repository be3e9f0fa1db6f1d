/*
 * Notification that a user was added, carrying that user's UserInfo. It serializes into a
 * low-priority core message tagged UserAdded, with the header filled by an object initializer.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Core;
using Message = Intel.Alrovel.Common.Command.Message;

namespace Intel.Alrovel.Windows.Core.Command.Core.Commands
{
    public class UserAdded : CommandBase
    {
        /// <summary>
        /// This may be null; PrintObject checks for that before reading any field.
        /// </summary>
        public UserInfo UserInfo { get; set; }
        public UserAdded(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        public override Message ToMessage()
        {
            Message item = new Message
            {
                Priority = MessagePriority.Low,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = (int)MessageIdentificationKeyCore.UserAdded,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return item;
        }

        public override string PrintObject()
        {
            string print = this.GetType().Name;

            // Without UserInfo, only the type name is printed.
            if (UserInfo != null)
            {
                // Role is read with ?., so a user with no role prints an empty moderator role
                // instead of throwing. Name and Initials print empty when null. Email is not
                // printed.
                print += $"{Environment.NewLine}UserInfo Id: {UserInfo.Id}" +
                         Environment.NewLine + "UserInfo Name: " + UserInfo.Name +
                         Environment.NewLine + "UserInfo Initials: " + UserInfo.Initials +
                         $"{Environment.NewLine}UserInfo Version: {UserInfo.AlrovelVersion}" +
                         $"{Environment.NewLine}UserInfo ModeratorRole: {UserInfo.Role?.ModerationRole}";
            }

            return print;
        }
    }
}
