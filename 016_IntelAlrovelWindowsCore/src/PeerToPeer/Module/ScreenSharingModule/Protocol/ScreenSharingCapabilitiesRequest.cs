using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule.Protocol
{
    /// <summary>
    ///     ScreenSharingCapabilitiesRequest class.
    /// </summary>
    /// <seealso cref="T:Intel.Alrovel.Common.Command.CommandBase" />
    public class ScreenSharingCapabilitiesRequest : CommandBase
    {
        /// <summary>
        ///     Initializes a new instance of the
        ///     Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule.Protocol.ScreenSharingCapabilitiesRequest class.
        /// </summary>
        /// <param name="commandSerializer">The command serializer.</param>
        public ScreenSharingCapabilitiesRequest(ICommandSerializer commandSerializer)
            : base(commandSerializer)
        {
        }

        /// <summary>
        ///     Creates a Message.
        /// </summary>
        /// <returns>
        ///     A Message.
        /// </returns>
        public override Message ToMessage()
        {
            var constGuid = Guid.Parse("6E74DE91-1458-4793-9110-50DD087E6FCF");
            var message = new Message
            {
                Priority = MessagePriority.High,
                SourceId = constGuid,
                Data = CommandSerializer.Serialize(this),
                DataType = (int)ModuleMessageConstants.ScreenSharingModuleMessagesIdentifier.ScreenSharingCapabilitiesRequest,
                SourceModuleId = constGuid,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = constGuid
            };

            return message;
        }

        /// <summary>
        ///     Method to print the object out in log files etc.
        /// </summary>
        /// <returns>
        ///     The object as a string.
        /// </returns>
        public override string PrintObject()
        {
            return GetType().Name;
        }
    }
}
