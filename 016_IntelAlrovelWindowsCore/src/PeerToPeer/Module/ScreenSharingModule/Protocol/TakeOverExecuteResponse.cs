/*
 * Holds a command id and payload and wraps their serialized form in a critical-priority message
 * whose source, source module and target module are all the core id, addressed to the broadcast
 * target.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule.Protocol
{
    public class TakeOverExecuteResponse : CommandBase
    {
        /// <summary>
        /// CommandId is not set here, so it stays Guid.Empty until a caller assigns it.
        /// </summary>
        public TakeOverExecuteResponse(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        public System.Guid CommandId { get; set; }
        public string Payload { get; set; }

        public override Message ToMessage()
        {
            var message = new Message
            {
                Priority = MessagePriority.Critical,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = 24,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };

            return message;
        }

        public override string PrintObject()
        {
            // Prints the type name only.
            var printedClass = GetType().Name + Environment.NewLine;

            return printedClass;
        }
    }
}
