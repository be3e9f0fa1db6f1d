/*
 * Reply to an authorization request. It carries the authentication status, a username, host name
 * and version, unique, reconnect and session ids, a meeting id, and the moderation mode. ToMessage
 * serializes the object into a low-priority core message tagged AuthorizationResponse, and
 * PrintObject renders a multi-line log text.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Core;
using Message = Intel.Alrovel.Common.Command.Message;

namespace Intel.Alrovel.Windows.Core.Command.Connection.Commands
{
    public class AuthorizationResponse : CommandBase
    {
        public AuthorizationResponse(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        public Windows.Core.Connection.AuthenticationStatus AuthenticationStatus { get; set; }
     
        public String Username { get; set; }
        public String HostName { get; set; }
        public String Version { get; set; }
        public Guid UniqueId { get; set; }
        public Guid ReconnectId { get; set; }
        public string MeetingId { get; set; }
        public ModerationMode ModeratedMode { get; set; }
        public Guid SessionId { get; set; }

        /// <summary>
        /// The header matches the other core commands: low priority, the core id as source and
        /// target module, and the broadcast target id. Only DataType tells this command apart from
        /// the others.
        /// </summary>
        public override Message ToMessage()
        {
            Message message = new Message();

            message.Priority = MessagePriority.Low;
            message.SourceId = MessageConstants.CoreId;
            message.Data = CommandSerializer.Serialize(this);
            message.DataType = (int)MessageIdentificationKeyCore.AuthorizationResponse;
            message.SourceModuleId = MessageConstants.CoreId;
            message.TargetId = MessageConstants.TargetBroadcastId;
            message.TargetModuleId = MessageConstants.CoreId;

            return message;
        }

        public override string PrintObject()
        {
            // ReconnectId is not printed. Null strings print as empty because string concatenation
            // treats null as an empty string.
            string print = this.GetType().Name + Environment.NewLine +
                           $"AuthenticationStatus: {AuthenticationStatus}{Environment.NewLine}" +
                           "Username: " + Username + Environment.NewLine +
                           "HostName: " + HostName + Environment.NewLine +
                           "Version: " + Version + Environment.NewLine +
                           $"UniqueId: {UniqueId}{Environment.NewLine}" +
                           "MeetingId: " + MeetingId + Environment.NewLine +
                           $"ModeratedMode: {ModeratedMode}{Environment.NewLine}" +
                           $"SessionId: {SessionId}{Environment.NewLine}";

            return print;
        }
    }
}
