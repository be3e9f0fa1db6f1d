/*
 * Builds a take-over execute command carrying a command id and a string payload, and wraps its
 * serialized form in a high-priority message sent from the screen sharing module id to the core
 * module on the local host target.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule.Protocol
{
    public class TakeOverExecuteRequest : CommandBase
    {
        public TakeOverExecuteRequest(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
            // Each new instance gets this same fixed CommandId; the setter can replace it before
            // ToMessage is called.
            CommandId = Guid.Parse("7B211B14-2348-4A18-87CA-2870D19D4861");
        }

        public System.Guid CommandId { get; set; }
        public string Payload { get; set; }

        public override Message ToMessage()
        {
            var constGuid = Guid.Parse("6E74DE91-1458-4793-9110-50DD087E6FCF");
            var message = new Message
            {
                Priority = MessagePriority.High,
                SourceId = constGuid,
                Data = CommandSerializer.Serialize(this),
                DataType = 252,
                SourceModuleId = constGuid,
                TargetId = MessageConstants.TargetLocalhostId,
                TargetModuleId = MessageConstants.CoreId
            };

            return message;
        }

        public override string PrintObject()
        {
            // Only the type name and a newline are printed, not CommandId or Payload.
            var printedClass = GetType().Name + Environment.NewLine;

            return printedClass;
        }
    }
}
