/*
 * Describes a user and machine for setup. It holds a name, avatar bytes, email, nonce, token,
 * operating system and its version, initials, host name, version, moderation token, and a list of
 * extra settings keyed by UserSetupKeys. ToMessage serializes it into a low-priority core message
 * tagged UserSetupRequest, and PrintObject produces log text.
 */
using System.Collections.Generic;
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Utilities.Extension;
using Message = Intel.Alrovel.Common.Command.Message;

namespace Intel.Alrovel.Windows.Core.Command.Connection.Commands
{
    public class UserSetupRequest : CommandBase
    {
        public UserSetupRequest(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
            // The avatar and settings list start empty rather than null, so PrintObject can call
            // PrintListWithLock without a null check unless a caller later assigns null.
            AvatarBytes = new byte[] {};
            UserKeyValuePairs = new List<KeyValuePair<UserSetupKeys, string>>();
        }

        public String Username { get; set; }
        public byte[] AvatarBytes { get; set; }
        public String Email { get; set; }
        public String Nonce { get; set; }
        public String Token { get; set; }
        public Os Os { get; set; }
        public String OsVersion { get; set; }
        public String Initials { get; set; }
        public String Hostname { get; set; }
        public String Version { get; set; }
        public String ModerationToken { get; set; }

        /// <summary>
        /// This is a list of pairs rather than a dictionary, so the same key may appear more than
        /// once and insertion order is kept.
        /// </summary>
        public List<KeyValuePair<UserSetupKeys, string>> UserKeyValuePairs { get; set; }

        public override Message ToMessage()
        {
            Message message = new Message();

            message.Priority = MessagePriority.Low;
            message.SourceId = MessageConstants.CoreId;
            // The nonce and both tokens travel in the serialized payload even though PrintObject
            // omits them.
            message.Data = CommandSerializer.Serialize(this);
            message.DataType = (int)MessageIdentificationKeyCore.UserSetupRequest;
            message.SourceModuleId = MessageConstants.CoreId;
            message.TargetId = MessageConstants.TargetBroadcastId;
            message.TargetModuleId = MessageConstants.CoreId;

            return message;
        }

        public override string PrintObject()
        {
            // Nonce, Token and ModerationToken are left out. AvatarBytes is interpolated directly,
            // which prints the array type name, System.Byte[], rather than its contents.
            string print = this.GetType().Name + Environment.NewLine +
                   "Username: " + Username + Environment.NewLine +
                   $"AvatarBytes: {AvatarBytes}{Environment.NewLine}" +
                   "Email: " + Email + Environment.NewLine +
                   $"Os: {Os}{Environment.NewLine}" +
                   "OsVersion: " + OsVersion + Environment.NewLine +
                   "Initials: " + Initials + Environment.NewLine +
                   "Hostname: " + Hostname + Environment.NewLine +
                   "Version: " + Version + Environment.NewLine +
                   "UserKeyValuePairs: " + UserKeyValuePairs.PrintListWithLock();

            return print;
        }
    }
}
