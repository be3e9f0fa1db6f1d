/*
 * Answers a module configuration lookup with a ModuleFullInfo. ToMessage serializes the whole
 * response, including the nested module object, into a normal-priority broadcast message from and
 * to the core id, tagged with its command name.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Module.Common;

namespace Intel.Alrovel.Windows.Core.Command.Core.Commands
{
    public class ModuleConfigurationByModuleIdResponse : CommandBase
    {
        // Constructors
        public ModuleConfigurationByModuleIdResponse(ICommandSerializer commandSerializer)
            : base(commandSerializer)
        {
        }

        // Properties
        public ModuleFullInfo Module { get; set; }

        // Functions
        public override Message ToMessage()
        {
            Message message = new Message();

            message.Priority = MessagePriority.Normal;
            message.SourceId = MessageConstants.CoreId;
            message.Data = this.CommandSerializer.Serialize(this);
            message.DataType = (int)CommandName.ModuleConfigurationByModuleIdResponse;
            message.SourceModuleId = MessageConstants.CoreId;
            message.TargetId = MessageConstants.TargetBroadcastId;
            message.TargetModuleId = MessageConstants.CoreId;

            return message;
        }

        public override string PrintObject()
        {
            string str = this.GetType().Name + Environment.NewLine;
            // Module is rendered through its own ToString, so a null module prints as an empty
            // value.
            str += $"{nameof(Module)}: {Module}{Environment.NewLine}";
            return str;
        }
    }
}
