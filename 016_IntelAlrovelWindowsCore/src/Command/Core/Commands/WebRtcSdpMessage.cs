/*
 * Wraps an SDP offer or answer string in a command that builds an urgent message tagged as WebRTC
 * command JSON, using the serializer passed to its constructor.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;

namespace Intel.Alrovel.Windows.Core.Command.Core.Commands
{
    public class WebRtcsdpMessage : CommandBase
    {
        /// <summary>
        /// The constructor does not set this, so callers assign it before calling ToMessage.
        /// </summary>
        public string SdpOfferAnswer;

        public WebRtcsdpMessage(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }
        public override Message ToMessage()
        {
            // One fixed GUID fills the source, target and both module ids. The payload is
            // serialized when this method runs, so it reflects the current SdpOfferAnswer.
            Message msg = new Message()
            {
                Priority = Common.Command.MessagePriority.Urgent,
                SourceId = Guid.Parse("6E74DE91-1458-4793-9110-50DD087E6FCF"),
                Data = CommandSerializer.Serialize(this),
                DataType = DataType.WebRtcCommandJson,
                SourceModuleId = Guid.Parse("6E74DE91-1458-4793-9110-50DD087E6FCF"),
                TargetId = Guid.Parse("6E74DE91-1458-4793-9110-50DD087E6FCF"),
                TargetModuleId = Guid.Parse("6E74DE91-1458-4793-9110-50DD087E6FCF")
            };

            return msg;
        }
        public override string PrintObject()
        {
            // Only the runtime type name is returned, so the SDP text does not appear.
            return this.GetType().Name;
        }
    }
}
