/*
 * Asks for the configuration of one module, identified by ModuleId. ToMessage serializes the whole
 * request with the injected serializer into a normal-priority message broadcast from and to the
 * core id, tagged with the ModuleConfigurationByModuleIdRequest command name. PrintObject lists
 * the type name and ModuleId on separate lines.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;

namespace Intel.Alrovel.Windows.Core.Command.Core.Commands
{
    public class ModuleConfigurationByModuleIdRequest : CommandBase
    {
        // Constructors
        public ModuleConfigurationByModuleIdRequest(ICommandSerializer commandSerializer)
            : base(commandSerializer)
        {
        }

        // Properties
        public Guid ModuleId { get; set; }

        // Functions
        public override Message ToMessage()
        {
            Message message = new Message();

            message.Priority = MessagePriority.Normal;
            message.SourceId = MessageConstants.CoreId;
            message.Data = this.CommandSerializer.Serialize(this);
            message.DataType = (int)CommandName.ModuleConfigurationByModuleIdRequest;
            message.SourceModuleId = MessageConstants.CoreId;
            message.TargetId = MessageConstants.TargetBroadcastId;
            message.TargetModuleId = MessageConstants.CoreId;

            return message;
        }

        public override string PrintObject()
        {
            // Unlike the desktop-sharing commands, this output has no colon after the type name
            // and ends with a trailing newline.
            string str = this.GetType().Name + Environment.NewLine;
            str += $"{nameof(ModuleId)}: {ModuleId}{Environment.NewLine}";
            return str;
        }
    }
}
